/*
 * What scene 0 (StartGameScene) runs: it starts the game's services, which nothing else starts,
 * and goes on to the main menu. It keeps its object (with the loader overlay and the consent
 * window under it) across scenes. The order follows what the code needs: the GameManager exists
 * before Initialize, the settings before Load, the data before remote tuning reads it.
 */
using System.Collections;
using UnityEngine;

public class GameStart : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator Start()
    {
        GameManager manager = Singleton<GameManager>.Instance;
        manager.Initialize();
        manager.GameFlow.SetCurrentScene(UIConsts.SCENE_ID.STARTSCENE);
        manager.Load();
        MusicManager.InitMusicManager();
        Localer.Init();
        gameObject.AddComponent<ZRemoteTuningVariables>();
        MelvedexAnalyticsWrapper.InitFirebaseAsync();

        // The consent window, when the ads service asks for it, is answered before the menu.
        MelvedexAdsManager ads = Singleton<MelvedexAdsManager>.Instance;
        ads.Init();
        yield return new WaitUntil(() => ads.GDPRAccepted || ads.GDPRShows);
        yield return new WaitUntil(() => ads.GDPRAccepted);

        manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
    }
}
