/*
 * Plays one voice clip on start. It sets the source volume from the player's voice setting, loads
 * StreamingAssets/Dialogs/<_clipName>.ogg with WWW and plays it once.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public AudioSource _audioSource;
    public string _clipName;

    private AudioClip _loadedClip;

    private IEnumerator Start()
    {
        _audioSource.volume = Singleton<GameManager>.Instance.Player.VoiceVolume;

        yield return StartCoroutine(LoadAudioClip(_clipName));

        if (_loadedClip != null)
        {
            _audioSource.PlayOneShot(_loadedClip);
        }
    }

    private IEnumerator LoadAudioClip(string clipName)
    {
        _loadedClip = null;
        string path = Path.Combine(Application.streamingAssetsPath, "Dialogs", clipName + ".ogg");
        WWW www = new WWW(path);

        yield return www;
        // On any load error the clip stays null and nothing plays.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            _loadedClip = www.GetAudioClip();
        }
        www.Dispose();
    }
}
