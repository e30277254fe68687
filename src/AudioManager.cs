/*
 * Plays sounds through one component that is created on first use and kept across scene loads.
 * Every clip path other than background music gets its own AudioSource, loaded from Resources and
 * cached by path, so a later call for that path reuses and restarts the same source. Background
 * music has a separate source that always loops at bgMusicVolume. Stop calls only act on sources
 * that already exist.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds, one source per clip path, and the looping background music.
/// </summary>
public class AudioManager : MonoBehaviour
{
    static AudioManager m_Instance;

    public static AudioManager Instance
    {
        get
        {
            // Unity's null check also counts a destroyed manager as missing, so a fresh one is
            // made in that case.
            if (m_Instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                // Keeps the object and all its cached sources alive when scenes change.
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<AudioManager>();
            }
            return m_Instance;
        }
    }

    Dictionary<string, AudioSource> m_sources = new Dictionary<string, AudioSource>();
    AudioSource m_bgSource;
    float m_bgMusicVolume = 1f;

    public float bgMusicVolume
    {
        get
        {
            return m_bgMusicVolume;
        }
        set
        {
            m_bgMusicVolume = value;
            // Before any background source exists, the value is only stored; PlayBgMusic applies
            // it when it starts the music.
            if (m_bgSource != null)
                m_bgSource.volume = value;
        }
    }

    AudioSource GetSource(string path)
    {
        AudioSource source;
        if (!m_sources.TryGetValue(path, out source))
        {
            // Created once per path, so the latest call's volume and loop settings overwrite the
            // earlier ones on the shared source.
            source = gameObject.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(path);
            m_sources[path] = source;
        }
        return source;
    }

    /// <summary>
    /// With bgMusic the clip replaces the looping background music.
    /// </summary>
    public void PlayMusic(string path, float volume = 1f, bool loop = false, bool bgMusic = false)
    {
        if (bgMusic)
        {
            // Here the volume and loop arguments are ignored, because the background source always
            // loops at bgMusicVolume.
            PlayBgMusic(Resources.Load<AudioClip>(path));
            return;
        }
        AudioSource source = GetSource(path);
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        AudioSource source = GetSource(path);
        source.volume = volume;
        source.loop = false;
        source.PlayDelayed(delay);
    }

    public void StopSoundEffect(string path)
    {
        // Sound effects and plain music share the same per-path sources, so both stop calls use
        // the same lookup.
        StopMusicByPath(path);
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        // An unknown path does nothing and creates no source.
        if (m_sources.TryGetValue(path, out source))
            source.Stop();
    }

    public void PlayBgMusic(AudioClip clip)
    {
        // The source is made once and reused, so a new clip replaces the one that was playing.
        if (m_bgSource == null)
            m_bgSource = gameObject.AddComponent<AudioSource>();
        m_bgSource.clip = clip;
        m_bgSource.loop = true;
        m_bgSource.volume = m_bgMusicVolume;
        m_bgSource.Play();
    }

    public void StopBgMusic()
    {
        if (m_bgSource != null)
            m_bgSource.Stop();
    }
}
