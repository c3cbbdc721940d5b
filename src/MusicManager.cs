/*
 * The game's music and sound. InitMusicManager makes a persistent object "MusicManager" with four
 * AudioSources: two music sources that cross-fade between tracks, one for overlapping sounds and
 * one for a sound that plays alone. The volumes are kept from the first setter call on (the
 * settings apply a profile's volumes before the manager exists) and applied to the sources when
 * they are made. Clips are loaded by name: Resources Sounds/Music/<track> and Sounds/<sound>.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MusicManager
{
    private const string MAP_TRACK = "Track_map";
    private static readonly string[] MATCH3_TRACKS = { "Track_match3_1", "Track_match3_2", "Track_match3_3" };

    private static float _musicVolume = 1f;
    private static float _soundVolume = 1f;

    private static GameObject _root;
    private static AudioSource _music;
    private static AudioSource _musicOld;
    private static AudioSource _sound;
    private static AudioSource _singleSound;
    private static readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

    public static void InitMusicManager()
    {
        if (_root != null)
            return;

        _root = new GameObject("MusicManager");
        Object.DontDestroyOnLoad(_root);
        _music = CreateSource("Music1", true);
        _musicOld = CreateSource("Music2", true);
        _sound = CreateSource("Sound", false);
        _singleSound = CreateSource("SingleSound", false);

        _music.volume = _musicVolume;
        _sound.volume = _soundVolume;
        _singleSound.volume = _soundVolume;
    }

    private static AudioSource CreateSource(string name, bool loop)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(_root.transform, false);
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = loop;
        return source;
    }

    /// <summary>
    /// Fades the playing music to the volume over fadeTime seconds (at once for 0).
    /// </summary>
    public static void setMusicVolume(float vol, float fadeTime)
    {
        _musicVolume = vol;
        if (_root == null)
            return;

        AudioSource music = _music;
        LeanTween.cancel(music.gameObject);
        if (fadeTime <= 0f)
        {
            music.volume = vol;
            return;
        }
        LeanTween.value(music.gameObject, music.volume, vol, fadeTime)
            .setIgnoreTimeScale(true)
            .setOnUpdate((float v) => music.volume = v);
    }

    public static void setSoundVolume(float vol)
    {
        _soundVolume = vol;
        if (_root == null)
            return;

        _sound.volume = vol;
        _singleSound.volume = vol;
    }

    public static AudioClip getSoundClip(string name)
    {
        return LoadClip("Sounds/" + name);
    }

    private static AudioClip LoadClip(string path)
    {
        AudioClip clip;
        if (!_clips.TryGetValue(path, out clip) || clip == null)
        {
            clip = Resources.Load<AudioClip>(path);
            if (clip == null)
                Debug.LogWarning("MusicManager: no clip " + path);
            _clips[path] = clip;
        }
        return clip;
    }

    /// <summary>
    /// A sound that may overlap the others.
    /// </summary>
    public static void playSound(string name)
    {
        InitMusicManager();
        AudioClip clip = getSoundClip(name);
        if (clip != null)
            _sound.PlayOneShot(clip);
    }

    /// <summary>
    /// A sound that plays alone: while it is still playing, asking for it again does nothing, and
    /// another such sound replaces it.
    /// </summary>
    public static void playSingleSound(string name)
    {
        InitMusicManager();
        AudioClip clip = getSoundClip(name);
        if (clip == null || (_singleSound.isPlaying && _singleSound.clip == clip))
            return;
        _singleSound.clip = clip;
        _singleSound.Play();
    }

    /// <summary>
    /// Fades the playing track out over fadeOutTime while the new one fades in to the music volume
    /// over fadeInTime. A track that is already playing goes on.
    /// </summary>
    public static void playCrossfade(string track, float fadeOutTime, float fadeInTime)
    {
        InitMusicManager();
        AudioClip clip = LoadClip("Sounds/Music/" + track);
        if (clip == null || (_music.isPlaying && _music.clip == clip))
            return;

        AudioSource old = _music;
        _music = _musicOld;
        _musicOld = old;

        LeanTween.cancel(old.gameObject);
        if (old.isPlaying)
        {
            LeanTween.value(old.gameObject, old.volume, 0f, Mathf.Max(fadeOutTime, 0.01f))
                .setIgnoreTimeScale(true)
                .setOnUpdate((float v) => old.volume = v)
                .setOnComplete(() => old.Stop());
        }

        AudioSource music = _music;
        LeanTween.cancel(music.gameObject);
        music.clip = clip;
        music.volume = 0f;
        music.Play();
        LeanTween.value(music.gameObject, 0f, _musicVolume, Mathf.Max(fadeInTime, 0.01f))
            .setIgnoreTimeScale(true)
            .setOnUpdate((float v) => music.volume = v);
    }

    /// <summary>
    /// The match-3 tracks take turns: each level plays the one after the profile's last.
    /// </summary>
    public static void PlayMatch3Tracks()
    {
        UserData player = Singleton<GameManager>.Instance.Player;
        int last = player == null ? -1 : System.Array.IndexOf(MATCH3_TRACKS, player.LastMatch3Track);
        string track = MATCH3_TRACKS[(last + 1) % MATCH3_TRACKS.Length];
        if (player != null)
            player.LastMatch3Track = track;
        playCrossfade(track, 1f, 1f);
    }

    public static void PlayMapTrack()
    {
        playCrossfade(MAP_TRACK, 1f, 1f);
    }

    /// <summary>
    /// Stops the music.
    /// </summary>
    public static void stop()
    {
        if (_root == null)
            return;
        LeanTween.cancel(_music.gameObject);
        LeanTween.cancel(_musicOld.gameObject);
        _music.Stop();
        _musicOld.Stop();
    }
}
