/*
 * Starts the next match-three level from a menu. On level 2 the click is ignored until tutorial 8
 * has been shown. Levels 2 to 4 log an analytics event, for example "tutorial_lvl3_started" on
 * level 3. The handler then clears TimeStop and opens the play window for the player's next level
 * (opening its map point first if it has none yet), which goes on to the level. Start labels the
 * button Continue whenever SavedLevel is not -1.
 */
using UnityEngine;
using TMPro;


public class ButtonPlayNextLevel : BaseUIController
{
    [SerializeField]
    TextMeshProUGUI _text = null;
    public void ButtonPlayNextLevelOnClick()
    {
        if (GameManager.Instance.Player.CurrentLevelNumber == 2 && !GameManager.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_8))
        {
            return;
        }

        if (GameManager.Instance.Player.CurrentLevelNumber > 1 && GameManager.Instance.Player.CurrentLevelNumber < 5)
        {
            GameManager.Instance.Player.AddAnalyticsEvent("tutorial_lvl" + GameManager.Instance.Player.CurrentLevelNumber + "_started");
        }

        GameManager.Instance.Player.TimeStop = false;

        // The next level's point opens as the current one when it is first offered (the play window
        // reads it); the level's leaderboard adds it the same way while the level is played.
        string level = GameManager.Instance.Player.CurrentLevelNumber.ToString();
        if (!GameManager.Instance.Player.MapPointsData.ContainsKey(level))
        {
            MapPointData point = new MapPointData();
            point.Id = level;
            point.State = (int)GameConsts.MAP_LEVEL_STATE.CURRENT;
            GameManager.Instance.Player.MapPointsData.Add(level, point);
        }

        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.PLAY_WINDOW;
        e.Data["level"] = GameManager.Instance.Player.CurrentLevelNumber;
        e.Data["type"] = "normal";
        new MatchMapDataLoader(GameManager.Instance.Player.GetCurrentLevelName(), mapData =>
        {
            if (mapData.LevelType == LevelType.Challenge)
                e.Data["type"] = "challenge";
        });
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    // Start is called before the first frame update
    void Start()
    {
        if(GameManager.Instance.Player.SavedLevel!= -1)
        {
            _text.text = Localer.GetText("UI.Continue");
        }
        else
        {
            _text.text = Localer.GetText("PlayNextLevel");
        }
        
        
    }
}
