using System.Linq;
using Ixrero.Audio;
using UnityEngine;
using Xunit;
using LT = Ixrero.Audio.MusicPlaylist.LoopType;
using PB = Ixrero.Audio.MusicPlayer.PlayBehaviour;

public class MusicTests : SceneTest
{
    static MusicCue Cue(string name, float seconds = 1f, bool loop = false)
    {
        var cue = ScriptableObject.CreateInstance<MusicCue>();
        // The clip has seconds × 100 samples at 100 Hz on one channel, so Cue("a", 5f) is 500
        // samples and lasts 5 s.
        cue.m_audioClip = AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);
        cue.m_loop = loop;
        return cue;
    }

    static MusicPlaylist List(LT loop, float fade, params MusicCue[] cues)
    {
        var list = ScriptableObject.CreateInstance<MusicPlaylist>();
        list.m_loopType = loop;
        // One value sets both the fade-in and the fade-out time of the playlist.
        list.m_fadeInTime = list.m_fadeOutTime = fade;
        list.m_tracks.AddRange(cues);
        return list;
    }

    static MusicCue[] Cues(int n) => Enumerable.Range(0, n).Select(i => Cue("c" + i)).ToArray();
    static MusicPlayer NewPlayer() => new GameObject("music").AddComponent<MusicPlayer>();
    static string Now(MusicPlayer p) => p.CurrentMusicSource.clip.name;
    /// <summary>
    /// Names are sorted so that a crossfade compares against a fixed array whatever the order of
    /// the child sources; an empty array means nothing plays.
    /// </summary>
    static string[] Playing(MusicPlayer p) => p.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).OrderBy(n => n).ToArray();

    [Fact]
    public void PlayPlaylist_StartsFirstTrack_OfCopiedShuffledOrder_CrossfadesOrFadesOutThenIn()
    {
        var p = NewPlayer();
        var list = List(LT.LoopPlaylist, 1f, Cue("a", 5f), Cue("b", 5f));
        Assert.True(p.Play(list, 1f, 1f, true));
        // The list is cleared after Play, yet moving to b still works, so the player plays from
        // its own copy of the tracks.
        list.m_tracks.Clear();
        Assert.Equal("a", Now(p));
        Assert.True(p.PlayNextTrack());
        StandInEngine.RunSeconds(0.5f);
        Assert.Equal(new[] { "a", "b" }, Playing(p));
        // Half a second into the 1 s crossfade both clips play and the incoming source is near
        // half volume.
        Assert.InRange(p.CurrentMusicSource.volume, 0.4f, 0.6f);
        StandInEngine.RunSeconds(0.6f);
        Assert.Equal(new[] { "b" }, Playing(p));
        // With false as the last argument the two lists do not overlap at the checked times: b
        // plays alone at 0.2 s and c alone at 0.6 s.
        Assert.True(p.Play(List(LT.None, 0f, Cue("c", 5f)), 1f, 0.4f, false));
        StandInEngine.RunSeconds(0.2f);
        Assert.Equal(new[] { "b" }, Playing(p));
        StandInEngine.RunSeconds(0.4f);
        Assert.Equal(new[] { "c" }, Playing(p));

        // The fixed seed gives the same shuffle on every run, so the order check below cannot pass
        // on one run and fail on another.
        Random.InitState(5);
        var shuffled = List(LT.LoopPlaylist, 0f, Cues(6));
        shuffled.m_playOrder = MusicPlaylist.PlayOrder.Shuffled;
        p.Play(shuffled, 0f, 0f, true);
        var first = Now(p);
        // PlayTrack indexes the shuffled play order, so index 0 is the track that Play started
        // with.
        var order = Enumerable.Range(0, 6).Select(i => { p.PlayTrack(i); return Now(p); }).ToArray();
        Assert.Equal(first, order[0]);
        Assert.NotEqual(Enumerable.Range(0, 6).Select(i => "c" + i), order);
        var bigger = List(LT.LoopPlaylist, 0f, Cues(8));
        bigger.m_playOrder = MusicPlaylist.PlayOrder.Shuffled;
        p.Play(bigger, 0f, 0f, true);
        // Eight indices yield eight distinct names, so the shuffle is a permutation that neither
        // repeats nor drops a track.
        Assert.Equal(8, Enumerable.Range(0, 8).Select(i => { p.PlayTrack(i); return Now(p); }).Distinct().Count());
    }

    [Fact]
    public void PlayCue_ReplacesOrAddsToPlaylist_KeepsPlayingClip_LoopsLoopingCue()
    {
        var p = NewPlayer();
        var a = Cue("a", 1f, true);
        Assert.True(p.Play(a, 0f, 0f, true));
        StandInEngine.RunSeconds(1.5f);
        var source = p.CurrentMusicSource;
        Assert.True(source.isPlaying);
        // The 1 s looping cue is 1.5 s in, so it has wrapped once and sits near 0.5 s.
        Assert.InRange(source.time, 0.4f, 0.6f);
        Assert.True(p.Play(a, 0f, 0f, true));
        // Playing the cue that is already playing keeps the same source instead of restarting it.
        Assert.Same(source, p.CurrentMusicSource);
        var b = Cue("b");
        Assert.True(p.Play(b, 0f, 0f, true, PB.AddToPlaylistStart));
        Assert.Equal("b", Now(p));
        // AddToPlaylistStart plays b at once and keeps a, so the player now holds a and b.
        Assert.True(p.IsPlayingSameTracks(List(LT.None, 0f, a, b)));
        Assert.True(p.Play(Cue("c"), 0f, 0f, true));
        Assert.True(p.Play(Cue("d"), 0f, 0f, true, PB.AddToPlaylistEnd));
        Assert.Equal("d", Now(p));

        var shuffled = List(LT.LoopPlaylist, 0.5f, Cue("s", 2f), Cue("t", 2f));
        shuffled.m_playOrder = MusicPlaylist.PlayOrder.Shuffled;
        p.Play(shuffled, 0f, 0f, true);
        Assert.True(p.Play(Cue("x", 2f), 0.5f, 0.5f, true, PB.AddToPlaylistStart));
        Assert.Equal("x", Now(p));
        Assert.True(p.Play(Cue("y", 2f), 0.5f, 0.5f, true, PB.AddToPlaylistEnd));
        Assert.Equal("y", Now(p));
        StandInEngine.RunSeconds(2f);
        // y was added at the end, so when its 2 s clip runs out the looping list wraps to x, the
        // cue added at the start.
        Assert.Equal("x", Now(p));
    }

    [Fact]
    public void PlayTrack_Next_Previous_WrapToLast_AndRejectOutOfRange()
    {
        var p = NewPlayer();
        p.Play(List(LT.LoopPlaylist, 0f, Cue("a"), Cue("b"), Cue("c")), 0f, 0f, true);
        // From the first track, Previous wraps to the last track, c.
        Assert.True(p.PlayPreviousTrack());
        Assert.Equal("c", Now(p));
        Assert.True(p.PlayTrack(1));
        Assert.True(p.PlayNextTrack());
        Assert.Equal("c", Now(p));
        // Next from the last track returns false even though the list loops, and index 3 is past
        // the three tracks.
        Assert.False(p.PlayNextTrack());
        Assert.False(p.PlayTrack(3));
        // The failed calls leave c current, so Previous steps back to b.
        Assert.True(p.PlayPreviousTrack());
        Assert.Equal("b", Now(p));
    }

    [Fact]
    public void EndOfTrack_NextStartsBeforeClipEnd_NoneEndsMusic_LoopPlaylistWraps()
    {
        var p = NewPlayer();
        p.Play(Cue("e"), 0f, 0.2f, true);
        StandInEngine.RunSeconds(1.5f);
        // A 1 s cue that does not loop has ended by 1.5 s.
        Assert.Empty(Playing(p));

        var a = Cue("a");
        var b = Cue("b");
        p.Play(List(LT.None, 0.2f, a, b), 0f, 0f, true);
        StandInEngine.RunSeconds(0.7f);
        Assert.Equal("a", Now(p));
        StandInEngine.RunSeconds(0.2f);
        // With a 0.2 s fade, a (1 s) still plays alone at 0.7 s; by 0.9 s b has started before a's
        // clip ends, so both play.
        Assert.Equal(new[] { "a", "b" }, Playing(p));
        StandInEngine.RunSeconds(0.8f);
        Assert.Equal("b", Now(p));
        // At 1.7 s b is current and close to its own end, so its volume is partway through the
        // fade.
        Assert.InRange(p.CurrentMusicSource.volume, 0.1f, 0.9f);
        StandInEngine.RunSeconds(1.5f);
        Assert.Empty(Playing(p));
        // With LoopType.None the music ends after the last track.
        Assert.False(p.IsPlaying);

        p.Play(List(LT.LoopPlaylist, 0.2f, a, b), 0f, 0f, true);
        StandInEngine.RunSeconds(1f);
        Assert.Equal("b", Now(p));
        StandInEngine.RunSeconds(0.7f);
        // With LoopPlaylist, b is current at 1 s, and by 1.7 s a has started again ahead of the
        // end of b.
        Assert.Equal("a", Now(p));
    }

    [Fact]
    public void StartPoints_FirstPlaySample_ThenListed_SynchroniseKeepsTime()
    {
        var p = NewPlayer();
        var a = Cue("a", 2f);
        // At 100 Hz the 50-sample first-play point is 0.5 s and the listed 120-sample point is 1.2
        // s.
        a.m_firstPlaySampleCountStartPoint = 50;
        a.m_possibleSampleCountStartPoints.Add(120);
        var list = List(LT.LoopPlaylist, 0f, a, Cue("b", 2f));
        p.Play(list, 0f, 0f, true);
        Assert.Equal(0.5f, p.CurrentMusicSource.time, 3);
        p.PlayNextTrack();
        Assert.Equal(0f, p.CurrentMusicSource.time);
        p.PlayTrack(0);
        Assert.Equal(1.2f, p.CurrentMusicSource.time, 3);
        // The second play of a starts at its listed 1.2 s point, and PlayCount counts both plays.
        Assert.Equal(2, a.PlayCount);

        list.m_transitionType = MusicPlaylist.TransitionType.SynchroniseClips;
        p.Play(list, 0f, 0f, true);
        StandInEngine.RunSeconds(0.3f);
        p.PlayNextTrack();
        // SynchroniseClips carries the current time over: a starts at 1.2 s, is at 1.5 s after 0.3
        // s, and b starts at 1.5 s.
        Assert.Equal(1.5f, p.CurrentMusicSource.time, 3);
    }

    [Fact]
    public void Player_MutesPausesStopsAndReportsState()
    {
        var p = NewPlayer();
        p.SetMusicEnabled(false);
        var a = Cue("a", 2f);
        p.Play(List(LT.None, 0f, a, Cue("b")), 0f, 0f, true);
        // Music disabled before Play still mutes the sources that Play starts.
        Assert.All(p.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.mute));
        p.SetMusicEnabled(true);
        Assert.All(p.GetComponentsInChildren<AudioSource>(), s => Assert.False(s.mute));
        StandInEngine.RunSeconds(0.5f);
        p.PauseMusic(true);
        StandInEngine.RunSeconds(3f);
        Assert.False(p.IsPlaying);
        p.PauseMusic(false);
        StandInEngine.RunSeconds(1.4f);
        // a is 2 s long and played 0.5 s before the pause; 1.4 s after resuming it has played 1.9
        // s and is still current, so paused time did not count.
        Assert.True(p.IsPlaying && p.IsCurrentlyPlayingClip(a.m_audioClip));
        Assert.False(p.IsPlayingSameTracks(List(LT.None, 0f, a)));
        p.SetCurrentPlaybackTime(0.5f);
        Assert.Equal(0.5f, p.CurrentMusicSource.time);
        StandInEngine.RunSeconds(0.3f);
        Assert.Equal("a", Now(p));
        p.StopPlayback(0.5f);
        StandInEngine.RunSeconds(0.3f);
        // 0.3 s into a 0.5 s stop fade the volume falls inside 0.3 to 0.6, and by 0.6 s playback
        // has ended.
        Assert.InRange(p.CurrentMusicSource.volume, 0.3f, 0.6f);
        StandInEngine.RunSeconds(0.3f);
        Assert.False(p.IsPlaying);

        var list = List(LT.LoopPlaylist, 0.5f, Cue("c", 6f), Cue("d", 6f));
        p.Play(list, 0f, 0f, true);
        p.SetCurrentPlaybackTime(4f);
        StandInEngine.RunSeconds(2.1f);
        // Seeking c to 4 s leaves 2 s of it; 2.1 s later c (6 s) has ended and d, started during
        // the 0.5 s crossfade, plays alone.
        Assert.Equal(new[] { "d" }, Playing(p));
        // An empty playlist is refused and the current music keeps playing.
        Assert.False(p.Play(List(LT.None, 0f), 0f, 0f, true));
        Assert.True(p.IsPlaying);
        p.Play(list, 0.5f, 0.5f, true);
        StandInEngine.RunSeconds(0.1f);
        p.StopPlayback(0.8f);
        StandInEngine.RunSeconds(0.9f);
        Assert.Empty(Playing(p));
    }

    [Fact]
    public void Triggers_PlayAndStopMusicOnTheirEvents()
    {
        var p = NewPlayer();
        var cueTrigger = new GameObject("cue").AddComponent<MusicCueTrigger>();
        cueTrigger.m_music = Cue("a", 5f);
        cueTrigger.m_playEvent = SoundTrigger.Event.Start;
        cueTrigger.m_stopEvent = SoundTrigger.Event.Destroy;
        StandInEngine.RunFrame();
        Assert.Equal(new[] { "a" }, Playing(p));
        // Destroy is this trigger's stop event, so one frame after the destroy the music has
        // stopped.
        Object.Destroy(cueTrigger.gameObject);
        StandInEngine.RunFrame();
        Assert.False(p.IsPlaying);

        var listTrigger = new GameObject("list").AddComponent<MusicPlaylistTrigger>();
        listTrigger.m_playlist = List(LT.None, 5f, Cue("b", 20f));
        listTrigger.m_playEvent = SoundTrigger.Event.Start;
        listTrigger.m_stopEvent = SoundTrigger.Event.Disable;
        StandInEngine.RunFrame();
        Assert.Equal(new[] { "b" }, Playing(p));
        // Deactivating the object fires Disable, the stop event of this trigger.
        listTrigger.gameObject.SetActive(false);
        StandInEngine.RunFrame();
        Assert.False(p.IsPlaying);
    }

    [Fact]
    public void Controller_ChangesTrackOnStartAndDestroy_OrStops()
    {
        var p = NewPlayer();
        p.Play(List(LT.LoopPlaylist, 0f, Cue("a"), Cue("b")), 0f, 0f, true);
        var c = new GameObject("c").AddComponent<MusicPlayerController>();
        c.m_changeOnStart = MusicPlayerController.MusicPlayerChange.PlayNextTrack;
        c.m_changeOnDestroy = MusicPlayerController.MusicPlayerChange.PlayPreviousTrack;
        StandInEngine.RunFrame();
        // Start moves the two-track list from a to b; destroying the controller then steps back to
        // a.
        Assert.Equal("b", Now(p));
        Object.Destroy(c.gameObject);
        StandInEngine.RunFrame();
        Assert.Equal("a", Now(p));
        new GameObject("s").AddComponent<MusicPlayerController>().m_changeOnStart = MusicPlayerController.MusicPlayerChange.StopPlayback;
        StandInEngine.RunFrame();
        Assert.False(p.IsPlaying);
    }

    [Fact]
    public void Playlist_GetClipByLoopType_ReShuffle_ContainsSameTracks()
    {
        var a = Cue("a");
        var b = Cue("b");
        var list = List(LT.None, 0f, a, b);
        Assert.Same(a, list.GetClip());
        Assert.Same(b, list.GetClip());
        // With LoopType.None, GetClip walks the list once and then returns null.
        Assert.Null(list.GetClip());
        list.m_loopType = LT.LoopPlaylist;
        Assert.Same(b, list.GetClip(1));
        // GetClip(1) jumps to index 1, and with LoopPlaylist the next call wraps from b to a.
        Assert.Same(a, list.GetClip());
        list.m_loopType = LT.LoopCue;
        // LoopCue keeps returning the current cue, a.
        Assert.Same(a, list.GetClip());
        Assert.True(list.ContainsSameTracks(List(LT.None, 0f, b, a)));
        Assert.False(list.ContainsSameTracks(List(LT.None, 0f, a)));
        // ContainsSameTracks ignores order but needs the same count and the same cues.
        Assert.False(list.ContainsSameTracks(List(LT.None, 0f, a, Cue("c"))));

        Random.InitState(5);
        var cues = Cues(6);
        var shuffled = List(LT.None, 0f, cues);
        shuffled.m_playOrder = MusicPlaylist.PlayOrder.Shuffled;
        shuffled.ReShuffle();
        var order = cues.Select(c => shuffled.GetClip()).ToArray();
        Assert.NotEqual(cues, order);
        // Sorting the drawn cues by clip name gives back c0–c5, so ReShuffle only reorders;
        // single-digit names sort in index order.
        Assert.Equal(cues, order.OrderBy(c => c.m_audioClip.name));
    }
}
