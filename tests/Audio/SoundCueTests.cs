/*
 * Checks how a sound cue picks and plays its elements: weighted random choice with a history of
 * recent picks, chance and delay per element, sequential order and its reset, play-all, continuous
 * retriggering, repeat limits, throttling, and how nested cue properties and fades reach the audio
 * source. Picks are recorded as one character per call, so whole runs can be compared as strings.
 * Time moves only through StandInEngine.RunSeconds, so each timing check brackets its threshold
 * with one step before it and one after it.
 */
using System.Linq;
using Ixrero.Audio;
using UnityEngine;
using UnityEngine.Audio;
using VeltaTix;
using Xunit;
using static SoundKit;
using Type = Ixrero.Audio.SoundCue.PlaybackType;

public class SoundCueTests : SceneTest
{
    /// <summary>
    /// Calls Pick n times on the same cue and source and joins the results, writing '-' for a null
    /// result. For example, "aab-" means three plays and one skipped play.
    /// </summary>
    static string Picks(SoundCue cue, SingleAudioSource p, int n) => string.Concat(Enumerable.Range(0, n).Select(_ => Pick(cue, p) ?? "-"));

    [Fact]
    public void Random_ByWeight_AvoidsHistory_UniformOnZeroWeight_ChanceAndDelay()
    {
        // The fixed seed makes the random counts repeatable, and the asserted ranges still leave
        // slack around the expected values.
        Random.InitState(5);
        var p = Single();
        var cue = Cue(Type.Random, Clip("a"), Clip("b"));
        cue.m_elements[1].m_weighting = 3;
        // Weights 1 and 3 should give b on about three picks in four: 400 × 0.75 = 300, which is
        // tested within 260 to 340.
        Assert.InRange(Picks(cue, p, 400).Count(c => c == 'b'), 260, 340);

        // While a still has weight, a weight of zero excludes b, so all twenty picks are a.
        cue.m_elements[1].m_weighting = 0;
        Assert.Equal(new string('a', 20), Picks(cue, p, 20));
        // With every weight at zero the test expects both clips to appear, so selection still
        // picks something instead of returning nothing.
        cue.m_elements[0].m_weighting = 0;
        Assert.Equal("ab", string.Concat(Picks(cue, p, 40).Distinct().OrderBy(c => c)));

        cue = Cue(Type.Random, Clip("a"), Clip("b"), Clip("c"));
        // A history of two with three clips means each pick differs from the two before it, which
        // forces a strict rotation after the first pair.
        cue.m_randomHistoryLength = 2;
        string picks = Picks(cue, p, 30);
        // The loop starts at index 2 so there are always two earlier picks to compare against.
        for (int i = 2; i < picks.Length; i++) { Assert.DoesNotContain(picks[i], picks.Substring(i - 2, 2)); }

        cue = Cue(Type.Random, Clip("a"));
        // A chance of 0.5 should skip about half of 200 calls. Skipped calls appear as '-' and are
        // not counted.
        cue.m_elements[0].m_chanceToPlay = 0.5f;
        Assert.InRange(Picks(cue, p, 200).Count(c => c == 'a'), 60, 140);
        cue.m_elements[0].m_chanceToPlay = 1f;
        // A delay range from 0.5 to 0.5 is a fixed delay: the source time is still 0 after 0.4 s
        // and has advanced once 0.6 s have passed.
        cue.m_elements[0].m_delay = new RangedFloat(0.5f, 0.5f);
        Pick(cue, p);
        var src = p.GetComponent<AudioSource>();
        StandInEngine.RunSeconds(0.4f);
        Assert.Equal(0f, src.time);
        StandInEngine.RunSeconds(0.2f);
        Assert.True(src.time > 0f);
    }

    [Fact]
    public void Sequential_WrapsOrRepeatsLast_AndResetsAfterTheDelay()
    {
        var p = Single();
        var cue = Cue(Type.Sequential, Clip("a"), Clip("b"), Clip("c"));
        // Plain sequential order wraps after the last element, so five picks over three clips give
        // abcab.
        Assert.Equal("abcab", Picks(cue, p, 5));
        cue = Cue(Type.SequentialRepeatLast, Clip("a"), Clip("b"), Clip("c"));
        cue.m_sequenceResetDelay = 0.5f;
        // Repeat-last stays on c instead of wrapping.
        Assert.Equal("abccc", Picks(cue, p, 5));
        // 0.4 s is shorter than the 0.5 s reset delay, so the sequence is still at its end. After
        // a further 0.6 s without a pick it starts again from a.
        StandInEngine.RunSeconds(0.4f);
        Assert.Equal("c", Pick(cue, p));
        StandInEngine.RunSeconds(0.6f);
        Assert.Equal("ab", Picks(cue, p, 2));
    }

    [Fact]
    public void PlayAll_PlaysEveryElement_ContinuousRetriggersUntilStopped()
    {
        var m = Manager(8);
        var cue = Cue(Type.PlayAll, Clip("a", 0.2f), Clip("b", 0.2f));
        // PlayAll starts both elements at once, each on its own source from the manager.
        var ctx = cue.Play(m, Vector3.zero);
        Assert.Equal("ab", string.Concat(Playing(m).Select(s => s.clip.name).OrderBy(n => n)));
        // Both clips last 0.2 s, so 0.5 s later the one-shot context reports that it has stopped.
        StandInEngine.RunSeconds(0.5f);
        Assert.False(ctx.IsPlaying());

        // In continuous mode two sources are still playing 0.5 s later, past the 0.2 s clip
        // length, and they keep playing until StopPlayback is called.
        cue.m_playbackMode = SoundCue.PlaybackMode.Continuous;
        ctx = cue.Play(m, Vector3.zero);
        StandInEngine.RunSeconds(0.5f);
        Assert.Equal(2, Playing(m).Length);
        ctx.StopPlayback();
        StandInEngine.RunSeconds(0.5f);
        Assert.Empty(Playing(m));
        Assert.False(ctx.IsPlaying());
    }

    [Fact]
    public void MinRepeatTime_AndThrottle_DoNotPlayOrStopOldest()
    {
        var m = Manager(8);
        var cue = Cue(Type.Random, Clip("a"));
        var props = cue.m_soundProperties;
        // With a 0.5 s minimum repeat time, Play returns null 0.4 s after the last play and plays
        // again 0.6 s after it.
        props.m_minRepeatTime = 0.5f;
        Assert.NotNull(cue.Play(m, Vector3.zero));
        StandInEngine.RunSeconds(0.4f);
        Assert.Null(cue.Play(m, Vector3.zero));
        StandInEngine.RunSeconds(0.2f);
        var first = cue.Play(m, Vector3.zero);
        Assert.NotNull(first);

        props.m_minRepeatTime = 0f;
        // With a throttle of 2, the two instances started above are still playing, so a third Play
        // is refused until one of them is stopped.
        props.m_throttle = 2;
        Assert.Null(cue.Play(m, Vector3.zero));
        first.StopPlayback();
        var second = cue.Play(m, Vector3.zero);
        Assert.NotNull(second);
        // StopOldest lets the new play through by stopping the oldest instance. The newer
        // instance, second, keeps playing and the count stays at 2.
        props.m_throttleType = ISound.SoundProperties.ThrottleType.StopOldest;
        Assert.NotNull(cue.Play(m, Vector3.zero));
        Assert.Equal(2, Playing(m).Length);
        Assert.True(second.IsPlaying());

        props.m_throttle = 0;
        // After 11 s the earlier instances have ended, and m_playingInstances holds only the new
        // one, so ended instances are dropped from the list.
        StandInEngine.RunSeconds(11f);
        cue.Play(m, Vector3.zero);
        Assert.Single((System.Collections.IEnumerable)Get(cue, "m_playingInstances"));
    }

    [Fact]
    public void Context_NestedPropertiesMultiply_SetVolume_FadeInAndFadeOut()
    {
        var m = Manager(4);
        // A nested cue combines with its parent: volume 0.5 × 0.5 = 0.25 and pitch 1.5 × 2 = 3.
        // The parent's mixer group is the one that reaches the source.
        var child = Cue(Type.Random, Clip("a"));
        child.m_soundProperties.m_volume = new RangedFloat(0.5f, 0.5f);
        child.m_soundProperties.m_pitch = new RangedFloat(1.5f, 1.5f);
        var parent = Cue(Type.Random, child);
        var props = parent.m_soundProperties;
        props.m_volume = new RangedFloat(0.5f, 0.5f);
        props.m_pitch = new RangedFloat(2f, 2f);
        props.m_audioMixerGroup = new AudioMixerGroup();
        var ctx = parent.Play(m, Vector3.zero);
        var s = Assert.Single(Playing(m));
        Assert.Equal((0.25f, 3f), (s.volume, s.pitch));
        Assert.Same(props.m_audioMixerGroup, s.outputAudioMixerGroup);
        // SetVolume puts the source at exactly 0.8; it does not scale the 0.25.
        ctx.SetVolume(0.8f);
        Assert.Equal(0.8f, s.volume);
        ctx.StopPlayback();
        Assert.False(ctx.IsPlaying());

        // With 1 s fades the source starts at 0, is at 0.25 halfway through (0.5 s), and holds at
        // 0.5 after 1.1 s.
        props.m_fadeInTime = 1f;
        props.m_fadeOutTime = 1f;
        ctx = parent.Play(m, Vector3.zero);
        s = Assert.Single(Playing(m));
        Assert.Equal(0f, s.volume);
        StandInEngine.RunSeconds(0.5f);
        Assert.Equal(0.25f, s.volume, 2);
        StandInEngine.RunSeconds(0.6f);
        Assert.Equal(0.5f, s.volume);
        // StopPlayback fades out instead of cutting off: the context still plays at 0.25 after 0.5
        // s and has ended by 1.1 s.
        ctx.StopPlayback();
        StandInEngine.RunSeconds(0.5f);
        Assert.Equal(0.25f, s.volume, 2);
        Assert.True(ctx.IsPlaying());
        StandInEngine.RunSeconds(0.6f);
        Assert.False(ctx.IsPlaying());
    }
}
