/*
 * Tests AudioManager, SoundClip and SingleAudioSource through managers and clips built by
 * SoundKit, with StandInEngine stepping time. Clips hold 1000 samples per second, so a clip's
 * sample count divided by 1000 is its length in seconds. Each test reads the pooled AudioSource
 * children back to see what is playing, muted, paused or faded. The last test checks the editor
 * folder helper against a temporary project root.
 */
using System;
using System.IO;
using Ixrero.Audio;
using UnityEngine;
using Xunit;
using static SoundKit;

public class AudioManagerTests : SceneTest
{
    [Fact]
    public void Pool_HandsOutFreeSourcesInTurn_NullWhenBusyOrPaused_AndASecondManagerGoes()
    {
        var m = Manager(2);
        Assert.Equal(2, m.GetComponentsInChildren<AudioSource>().Length);
        // GetAudioSource hands out a source that is not playing, so once a plays, the next call
        // returns a different one.
        var a = m.GetAudioSource();
        a.m_source.clip = AudioClip.Create("c", 1000, 1, 1000, false);
        a.m_source.Play();
        var b = m.GetAudioSource();
        Assert.NotSame(a, b);
        b.m_source.clip = a.m_source.clip;
        b.m_source.Play();
        Assert.Null(m.GetAudioSource());
        // Pausing does not free the two busy sources, and GetAudioSource still returns null.
        m.PauseAudio(true);
        Assert.Null(m.GetAudioSource());
        m.PauseAudio(false);
        b.m_source.Stop();
        // Once b stops it is free again and is handed out, while a keeps playing.
        Assert.Same(b, m.GetAudioSource());

        // A second manager is removed after one frame, so it compares false as a destroyed Unity
        // object, and Instance stays the first.
        var second = Manager(2);
        StandInEngine.RunFrame();
        Assert.False(second);
        Assert.Same(m, AudioManager.Instance);
    }

    [Fact]
    public void SetAudioEnabled_MutesAll_PauseAudio_ResumesOnlyWhatPlayed()
    {
        var m = Manager(3);
        m.SetAudioEnabled(false);
        Assert.False(m.IsAudioEnabled);
        Assert.All(m.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.mute));
        m.SetAudioEnabled(true);
        Assert.All(m.GetComponentsInChildren<AudioSource>(), s => Assert.False(s.mute));

        bool? paused = null;
        m.OnAudioPaused += p => paused = p;
        // The default clip is 10 s long, so it is still mid-play when paused; the handler above
        // records the flag passed to OnAudioPaused.
        Clip("a").Play(m, Vector3.zero);
        m.PauseAudio(true);
        Assert.True(paused);
        Assert.Empty(Playing(m));
        // A second of paused time does not advance playback: on resume only the clip that was
        // playing starts again, at time 0.
        StandInEngine.RunSeconds(1f);
        m.PauseAudio(false);
        Assert.False(paused);
        var playing = Assert.Single(Playing(m));
        Assert.Equal(0f, playing.time);
    }

    [Fact]
    public void FadeInAndFadeOutSound_RunOverTheGivenTime()
    {
        var m = Manager(1);
        var s = m.GetAudioSource().m_source;
        // 10000 samples at 1000 Hz give 10 s, longer than both fades; the volume set before
        // FadeInSound is the level the fade reaches.
        s.clip = AudioClip.Create("c", 10000, 1, 1000, false);
        s.volume = 0.8f;
        m.FadeInSound(s, 1f);
        Assert.True(s.isPlaying);
        StandInEngine.RunSeconds(0.5f);
        // Halfway through the 1 s fade-in: 0.8 × 0.5 = 0.4.
        Assert.Equal(0.4f, s.volume, 2);
        StandInEngine.RunSeconds(0.6f);
        Assert.Equal(0.8f, s.volume, 3);

        // Fading out over 2 s from 0.8 gives 0.4 after 1 s, with the source still playing; once
        // the fade ends it is at volume 0 and stopped.
        m.FadeOutSound(s, 2f);
        StandInEngine.RunSeconds(1f);
        Assert.Equal(0.4f, s.volume, 2);
        Assert.True(s.isPlaying);
        StandInEngine.RunSeconds(1.1f);
        Assert.Equal(0f, s.volume);
        Assert.False(s.isPlaying);
    }

    [Fact]
    public void SoundClip_SetsUpAndPlaysAPooledSource_LoadAndUnload()
    {
        var m = Manager(2);
        // These values are preset on every source to show that playing a clip resets volume and
        // min distance to 1 rather than keeping them.
        foreach (var src in m.GetComponentsInChildren<AudioSource>()) { src.minDistance = 7f; src.volume = 0.1f; }
        var clip = Clip("a", 0.5f);
        var ctx = clip.Play(m, new Vector3(1, 2, 3));
        var s = Assert.Single(Playing(m));
        Assert.Same(clip.m_audioClip, s.clip);
        Assert.False(s.loop);
        Assert.Equal(new Vector3(1, 2, 3), s.transform.position);
        Assert.Equal(1f, s.minDistance);
        Assert.Equal(1f, s.volume);
        Assert.True(ctx.IsPlaying());
        // The clip is 0.5 s long, so after 0.6 s the context reports it finished.
        StandInEngine.RunSeconds(0.6f);
        Assert.False(ctx.IsPlaying());

        // With looping on, the same 0.6 s leaves it playing; unloading the clip data stops it, and
        // Load brings the data back.
        clip.m_loop = true;
        ctx = clip.Play(m, Vector3.zero);
        StandInEngine.RunSeconds(0.6f);
        Assert.True(ctx.IsPlaying());
        clip.Unload();
        Assert.Equal(AudioDataLoadState.Unloaded, clip.m_audioClip.loadState);
        Assert.False(ctx.IsPlaying());
        clip.Load();
        Assert.Equal(AudioDataLoadState.Loaded, clip.m_audioClip.loadState);
    }

    [Fact]
    public void SingleAudioSource_PlaysThroughItsSource_KeepsSetValues_FollowsPause()
    {
        var m = Manager(1);
        var single = Single();
        // Rolloff is kept, so the min distance of 5 set on the source survives the play, unlike
        // the pooled case above; pitch and volume come from the component's properties.
        single.m_keepRolloffProperties = true;
        var src = single.GetComponent<AudioSource>();
        src.minDistance = 5f;
        single.Pitch = 2f;
        single.Volume = 0.3f;
        var ctx = Clip("a").Play(single, Vector3.zero);
        Assert.True(src.isPlaying);
        // The sound plays through the component's own source, so nothing in the manager's pool
        // starts.
        Assert.Empty(Playing(m));
        Assert.Equal((2f, 0.3f, 5f), (src.pitch, src.volume, src.minDistance));

        // A manager pause also reaches this source, and resuming restarts it from time 0.
        m.PauseAudio(true);
        Assert.False(ctx.IsPlaying());
        StandInEngine.RunSeconds(0.5f);
        m.PauseAudio(false);
        Assert.True(src.isPlaying);
        Assert.Equal(0f, src.time);
    }

    [Fact]
    public void EnsureAssetPathExists_CreatesTheFolderUnderTheProjectRoot()
    {
        // A fresh temporary folder serves as the project root. With the data path set to
        // root/Assets, the asset path Assets/Audio/Cues resolves to root/Assets/Audio/Cues.
        string root = Path.Combine(Path.GetTempPath(), "audio-" + Guid.NewGuid().ToString("N")), old = Application.DataPathSetting;
        Application.DataPathSetting = Path.Combine(root, "Assets");
        Ixrero.Audio.Editor.FileSystemUtils.EnsureAssetPathExists("Assets/Audio/Cues");
        // The data path is restored before the assertion, so a failed check does not leave it
        // changed for later tests.
        Application.DataPathSetting = old;
        Assert.True(Directory.Exists(Path.Combine(root, "Assets", "Audio", "Cues")));
        Directory.Delete(root, true);
    }
}
