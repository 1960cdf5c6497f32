/*
 * Shared builders for the audio tests: managers with a chosen pool size, clips of a given length,
 * cues over given sounds, and a query for which pooled sources are playing. Pick drives a
 * SingleAudioSource so a test can see which clip a cue chose.
 */
using System.Linq;
using Ixrero.Audio;
using UnityEngine;

static class SoundKit
{
    public static AudioManager Manager(int sources)
    {
        // The object stays inactive while the component is added, so the pool size is set before
        // the manager initialises on activation.
        var go = new GameObject("Audio");
        go.SetActive(false);
        var m = go.AddComponent<AudioManager>();
        m.m_numAudioSources = sources;
        go.SetActive(true);
        return m;
    }

    public static SoundClip Clip(string name, float seconds = 10f, bool loop = false)
    {
        var s = ScriptableObject.CreateInstance<SoundClip>();
        s.name = name;
        // Samples are seconds × 1000 at 1000 Hz, so the clip lasts the given seconds; for example,
        // 0.5 gives 500 samples.
        s.m_audioClip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
        s.m_loop = loop;
        return s;
    }

    public static SoundCue Cue(SoundCue.PlaybackType type, params ISound[] sounds)
    {
        var c = ScriptableObject.CreateInstance<SoundCue>();
        c.m_playbackType = type;
        c.m_soundProperties.m_minRepeatTime = 0f;
        foreach (var s in sounds) { c.m_elements.Add(new SoundCue.SoundCueElement { m_sound = s }); }
        return c;
    }

    public static AudioSource[] Playing(AudioManager m) => m.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).ToArray();

    /// <summary>Stops the source, plays the cue through it and names the clip that plays (null if none).</summary>
    public static string Pick(SoundCue cue, SingleAudioSource p)
    {
        var s = p.GetAudioSource().m_source;
        // Stopping first means that isPlaying afterwards reflects only this cue's play.
        s.Stop();
        cue.Play(p, Vector3.zero);
        return s.isPlaying ? s.clip.name : null;
    }

    public static SingleAudioSource Single() => new GameObject("Single").AddComponent<SingleAudioSource>();
}
