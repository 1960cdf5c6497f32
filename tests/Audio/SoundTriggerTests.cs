/*
 * Checks that a sound trigger component plays its sound on the lifecycle or button event it is
 * given, stops on its stop event, and honours start delay, ignore-first, destroy-on-play and an
 * audio source of its own. It also checks that a trigger bank plays a sound by name. Every trigger
 * is configured while its object is inactive, so enabling it sees the final settings. Plays are
 * counted through the manager's sources.
 */
using System;
using Ixrero.Audio;
using UnityEngine;
using UnityEngine.UI;
using VeltaTix;
using Xunit;
using static SoundKit;
using Event = Ixrero.Audio.SoundTrigger.Event;

public class SoundTriggerTests : SceneTest
{
    /// <summary>
    /// Builds the object inactive, applies the events and the optional setup, and only then
    /// activates it, so Enable fires with everything in place.
    /// </summary>
    static SoundCueTrigger Trigger(Event play, Event stop = Event.None, Action<SoundCueTrigger> setup = null)
    {
        var go = new GameObject("Trigger");
        go.SetActive(false);
        var t = go.AddComponent<SoundCueTrigger>();
        t.m_sound = Clip("a");
        t.m_playEvent = play;
        t.m_stopEvent = stop;
        setup?.Invoke(t);
        go.SetActive(true);
        return t;
    }

    /// <summary>
    /// Counts the sources that are playing and stops them, so each call reports only the plays
    /// since the previous call.
    /// </summary>
    static int Plays(AudioManager m)
    {
        var playing = Playing(m);
        foreach (var s in playing) { s.Stop(); }
        return playing.Length;
    }

    [Fact]
    public void SoundCueTrigger_PlaysOnEachEvent_AndStopsOnItsStopEvent()
    {
        var m = Manager(16);
        Trigger(Event.Start);
        // A Start trigger plays nothing when it is created; it plays once the next frame runs
        // Start.
        Assert.Equal(0, Plays(m));
        StandInEngine.RunFrame();
        Assert.Equal(1, Plays(m));
        // Enable fires during the SetActive(true) inside Trigger, so its play is counted without
        // running a frame.
        var t = Trigger(Event.Enable);
        Assert.Equal(1, Plays(m));
        Trigger(Event.Disable).gameObject.SetActive(false);
        Assert.Equal(1, Plays(m));
        // Destroy takes effect at the end of the frame, so the Destroy trigger's play is counted
        // only after RunFrame.
        UnityEngine.Object.Destroy(Trigger(Event.Destroy).gameObject);
        StandInEngine.RunFrame();
        Assert.Equal(1, Plays(m));
        // A button-click trigger plays nothing as frames pass; it plays only when the button's
        // onClick is invoked.
        t = Trigger(Event.ButtonClick, Event.None, x => x.gameObject.AddComponent<Button>());
        StandInEngine.RunFrame();
        Assert.Equal(0, Plays(m));
        t.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, Plays(m));

        // With Disable as the stop event, deactivating the object stops the sound the trigger
        // started.
        t = Trigger(Event.Start, Event.Disable);
        StandInEngine.RunFrame();
        Assert.Single(Playing(m));
        t.gameObject.SetActive(false);
        Assert.Empty(Playing(m));

        // Intervals of 0.1 to 0.2 s over one second give about 5 to 10 plays (1/0.2 to 1/0.1), and
        // the range allows 3 to 10.
        Trigger(Event.Update, Event.None, x => x.m_updatePlayInterval = new RangedFloat(0.1f, 0.2f));
        StandInEngine.RunSeconds(1f);
        Assert.InRange(Plays(m), 3, 10);
    }

    [Fact]
    public void SoundCueTrigger_StartDelay_IgnoreFirst_DestroyOnPlay_OwnAudioSource()
    {
        var m = Manager(4);
        // The 0.5 s start delay is bracketed: nothing has played at 0.4 s and one play has
        // happened by 0.6 s.
        Trigger(Event.Start, Event.None, x => x.m_startDelay = 0.5f);
        StandInEngine.RunSeconds(0.4f);
        Assert.Equal(0, Plays(m));
        StandInEngine.RunSeconds(0.2f);
        Assert.Equal(1, Plays(m));
        // A Disable trigger with a start delay still plays once after the delay, even though its
        // object is inactive.
        Trigger(Event.Disable, Event.None, x => x.m_startDelay = 0.5f).gameObject.SetActive(false);
        StandInEngine.RunSeconds(0.6f);
        Assert.Equal(1, Plays(m));

        // Ignore-first skips the enable that happens on creation. The second enable plays, and
        // destroy-on-play removes the object by the next frame, so the component then compares as
        // false.
        var t = Trigger(Event.Enable, Event.None, x => x.m_ignoreFirst = x.m_destroyGameObjectOnPlay = true);
        StandInEngine.RunFrame();
        Assert.True(t);
        Assert.Equal(0, Plays(m));
        t.gameObject.SetActive(false);
        t.gameObject.SetActive(true);
        Assert.Equal(1, Plays(m));
        StandInEngine.RunFrame();
        Assert.False(t);

        // With its own SingleAudioSource the trigger plays through that source and not the
        // manager. Once that source is removed, Play goes through the manager again.
        t = Trigger(Event.Start, Event.None, x => x.gameObject.AddComponent<SingleAudioSource>());
        StandInEngine.RunFrame();
        Assert.Equal(0, Plays(m));
        Assert.True(t.GetComponent<AudioSource>().isPlaying);
        UnityEngine.Object.Destroy(t.GetComponent<SingleAudioSource>());
        StandInEngine.RunFrame();
        t.Play();
        Assert.Equal(1, Plays(m));
    }

    [Fact]
    public void SoundCueTriggerBank_PlaysTheNamedSound_UnknownPlaysNothing()
    {
        var m = Manager(4);
        var go = new GameObject("Bank");
        go.SetActive(false);
        var bank = go.AddComponent<SoundCueTriggerBank>();
        bank.m_sounds = new ISound[] { Clip("a"), Clip("b") };
        go.SetActive(true);
        // Play by name starts the element whose clip is named b. An unknown name adds no source.
        bank.Play("b");
        Assert.Equal("b", Assert.Single(Playing(m)).clip.name);
        bank.Play("x");
        Assert.Single(Playing(m));
    }
}
