using System.Collections;

using UnityEngine;

namespace Ixrero.Audio
{
    /// <summary>
    /// Plays music on two sources that swap roles on every track change: one fades in while the
    /// other fades out.
    /// </summary>
    public class MusicPlayer : MonoBehaviour
    {
        public enum PlayBehaviour
        {
            AddToPlaylistStart,
            AddToPlaylistEnd,
            ReplacePlaylist
        }

        /// <summary>
        /// Specifies whether music is being audibly played by an audio listener.
        /// </summary>
        public bool IsPlaying => m_source != null && m_source.isPlaying;

        /// <summary>
        /// The audio source used to play the currently active music.
        /// </summary>
        public AudioSource CurrentMusicSource => m_source;

        private MusicPlaylist m_playlist;

        private AudioSource m_source;
        private AudioSource m_fadingOutSource;

        private bool m_isMusicEnabled = true;

        private Coroutine m_crossfadeCoroutine;
        private Coroutine m_fadeInRoutine;
        private Coroutine m_fadeOutRoutine;
        private Coroutine m_endTrackRoutine;
        private float m_secondsToWait;

        public static MusicPlayer Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<MusicPlayer>();
                }
                return s_instance;
            }
        }

        static MusicPlayer s_instance;

        private void Awake()
        {
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            // A private runtime playlist, so editing tracks never changes a playlist asset.
            m_playlist = ScriptableObject.CreateInstance<MusicPlaylist>();
            m_playlist.m_fadeInTime = 0f;
            m_playlist.m_fadeOutTime = 0f;
            m_playlist.m_crossfade = true;
            m_playlist.m_loopType = MusicPlaylist.LoopType.LoopPlaylist;
            m_playlist.m_playOrder = MusicPlaylist.PlayOrder.Sequential;
            m_playlist.m_transitionType = MusicPlaylist.TransitionType.NewClipFromBeginning;
        }

        /// <summary>
        /// Starts playback of the specified playlist
        /// </summary>
        public bool Play(MusicPlaylist playlist, float fadeInTime, float fadeOutTime, bool crossfade)
        {
            // Tracks are copied, so later edits to the given asset do not affect playback.
            m_playlist.m_tracks.Clear();
            foreach (var cue in playlist.m_tracks)
            {
                m_playlist.m_tracks.Add(cue);
            }
            m_playlist.m_fadeInTime = playlist.m_fadeInTime;
            m_playlist.m_fadeOutTime = playlist.m_fadeOutTime;
            m_playlist.m_crossfade = playlist.m_crossfade;
            m_playlist.m_playOrder = playlist.m_playOrder;
            m_playlist.m_loopType = playlist.m_loopType;
            m_playlist.m_transitionType = playlist.m_transitionType;

            // Shuffles only when the copied order is Shuffled.
            m_playlist.ReShuffle();
            // -1 so the next-track step lands on the first position of the play order.
            m_playlist.CurrentTrackIndex = -1;
            if (!SetupNextTrack(-1, true))
            {
                return false;
            }
            StartCrossfade(fadeInTime, fadeOutTime, crossfade);
            return true;
        }

        /// <summary>
        /// Plays the specified music cue.
        /// </summary>
        public bool Play(MusicCue cue, float fadeInTime, float fadeOutTime, bool crossfade, PlayBehaviour behaviour = PlayBehaviour.ReplacePlaylist)
        {
            // The added cue is played by its position; the playlist carries on from it.
            var index = -1;
            switch (behaviour)
            {
                case PlayBehaviour.AddToPlaylistStart:
                    m_playlist.m_tracks.Insert(0, cue);
                    index = 0;
                    m_playlist.AddToTrackOrder(index);
                    break;
                case PlayBehaviour.AddToPlaylistEnd:
                    m_playlist.m_tracks.Add(cue);
                    index = m_playlist.m_tracks.Count - 1;
                    m_playlist.AddToTrackOrder(index);
                    break;
                case PlayBehaviour.ReplacePlaylist:
                    m_playlist.m_tracks.Clear();
                    m_playlist.m_tracks.Add(cue);
                    m_playlist.m_fadeInTime = fadeInTime;
                    m_playlist.m_fadeOutTime = fadeOutTime;
                    m_playlist.m_crossfade = crossfade;
                    m_playlist.m_loopType = cue.m_loop ? MusicPlaylist.LoopType.LoopCue : MusicPlaylist.LoopType.None;
                    m_playlist.m_playOrder = MusicPlaylist.PlayOrder.Sequential;
                    m_playlist.m_transitionType = MusicPlaylist.TransitionType.NewClipFromBeginning;
                    // Looping cues fix the index at 0; otherwise -1 so the next-track step lands
                    // on 0.
                    m_playlist.CurrentTrackIndex = cue.m_loop ? 0 : -1;
                    break;
            }
            // Replaying the clip already audible only changes the playlist and does not restart
            // the music.
            if (m_source != null && m_source.isPlaying && m_source.clip == cue.m_audioClip)
            {
                return true;
            }
            if (!SetupNextTrack(index))
            {
                return false;
            }
            StartCrossfade(fadeInTime, fadeOutTime, crossfade);
            return true;
        }

        /// <summary>
        /// Plays the specified track (-1 plays the next track)
        /// </summary>
        public bool PlayTrack(int index)
        {
            if (!SetupNextTrack(index))
            {
                return false;
            }
            StartCrossfade(m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade);
            return true;
        }

        /// <summary>
        /// Plays the next track in the playlist
        /// </summary>
        public bool PlayNextTrack()
        {
            if (!SetupNextTrack(m_playlist.CurrentTrackIndex + 1))
            {
                return false;
            }
            StartCrossfade(m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade);
            return true;
        }

        /// <summary>
        /// Plays the previous track (going to the last if at the start of the Playlist)
        /// </summary>
        public bool PlayPreviousTrack()
        {
            var previousIndex = m_playlist.CurrentTrackIndex - 1;
            if (previousIndex < 0)
            {
                // Wraps from the first track to the last; on an empty list this gives -1, which
                // means "next".
                previousIndex = m_playlist.m_tracks.Count - 1;
            }
            if (!SetupNextTrack(previousIndex))
            {
                return false;
            }
            StartCrossfade(m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade);
            return true;
        }

        /// <summary>
        /// Stops playback of the current Playlist, fading out the current track
        /// </summary>
        public void StopPlayback(float fadeOutTime)
        {
            StopFading();
            // Fades out both sources, so the outgoing track of a crossfade stops too; the other
            // may already be silent.
            m_fadeOutRoutine = StartCoroutine(AudioUtils.FadeOut(m_source, fadeOutTime));
            m_crossfadeCoroutine = StartCoroutine(AudioUtils.FadeOut(m_fadingOutSource, fadeOutTime));
        }

        private AudioSource CreateAudioSource()
        {
            var playerGameObject = new GameObject("MusicPlayerSource");
            playerGameObject.transform.parent = transform;

            var audioSource = playerGameObject.AddComponent<AudioSource>();
            // New sources take the current music enable state.
            audioSource.mute = !m_isMusicEnabled;

            return audioSource;
        }

        //Preps the next SoundcCue to be played, but doesn't play it
        private bool SetupNextTrack(int index = -1, bool isNewPlaylist = false)
        {
            // Rejects out-of-range indexes, and a null track found below, before the sources are
            // swapped, so the last track stays the current one.
            if (index >= m_playlist.m_tracks.Count)
            {
                return false;
            }

            // Both sources are made together on first use and then reused for good.
            if (m_source == null && m_fadingOutSource == null)
            {
                m_source = CreateAudioSource();
                m_fadingOutSource = CreateAudioSource();
            }

            var lastPlayedTime = 0f;
            if (m_source != null)
            {
                // Read before the swap so SynchroniseClips can continue from the outgoing track's
                // position.
                lastPlayedTime = m_source.time;
            }

            var trackToPlay = m_playlist.GetClip(index);
            if (trackToPlay == null)
            {
                return false;
            }

            // The outgoing track becomes the fading-out source, and the old fading-out source is
            // reused for the new track.
            var temp = m_fadingOutSource;
            m_fadingOutSource = m_source;
            m_source = temp;

            m_source.clip = trackToPlay.m_audioClip;
            m_source.volume = trackToPlay.m_volume;
            m_source.outputAudioMixerGroup = trackToPlay.m_audioMixerGroup;
            // Order of start-point rules: synchronised time, then first-play sample, then a random
            // listed sample, else 0.
            if (!isNewPlaylist && m_playlist.m_transitionType == MusicPlaylist.TransitionType.SynchroniseClips)
            {
                m_source.time = lastPlayedTime;
            }
            else if (trackToPlay.PlayCount == 0)
            {
                m_source.timeSamples = trackToPlay.m_firstPlaySampleCountStartPoint;
            }
            else if (trackToPlay.m_possibleSampleCountStartPoints != null && trackToPlay.m_possibleSampleCountStartPoints.Count > 0)
            {
                m_source.timeSamples = trackToPlay.m_possibleSampleCountStartPoints[Random.Range(0, trackToPlay.m_possibleSampleCountStartPoints.Count)];
            }
            else
            {
                m_source.time = 0f;
            }
            m_source.loop = m_playlist.m_loopType == MusicPlaylist.LoopType.LoopCue;
            // Counted when set up, not when heard, so the first-play start point is used only
            // once.
            trackToPlay.PlayCount++;

            return true;
        }

        //Handles fading out of the old track (if left until end of track)
        private bool StartCrossfade(float fadeInTime, float fadeOutTime, bool crossfade)
        {
            // Any earlier fade or end-of-track wait is stopped so two transitions never drive the
            // same sources.
            StopFading();
            m_crossfadeCoroutine = StartCoroutine(Crossfade(fadeInTime, fadeOutTime, crossfade));
            return true;
        }

        //Handles fading in and out of the the clips
        private IEnumerator Crossfade(float fadeInTime, float fadeOutTime, bool crossfade)
        {
            m_fadeOutRoutine = StartCoroutine(AudioUtils.FadeOut(m_fadingOutSource, fadeOutTime));
            if (!crossfade)
            {
                //Wait until the clip has faded out before fading the new one in
                yield return m_fadeOutRoutine;
            }
            m_fadeInRoutine = StartCoroutine(AudioUtils.FadeIn(m_source, fadeInTime));

            //Prepare the end track callback
            if (m_playlist.m_loopType != MusicPlaylist.LoopType.LoopCue)
            {
                // Waits until the fade-out should begin: a 120 s clip from 10 s with a 3 s fade
                // waits 107 s.
                var delay = m_source.clip.length - m_source.time - m_playlist.m_fadeOutTime;
                m_endTrackRoutine = StartCoroutine(EndSongCrossFade(delay, m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade));
            }
        }

        private IEnumerator EndSongCrossFade(float delay, float fadeInTime, float fadeOutTime, bool crossfade)
        {
            m_secondsToWait = delay;
            while (m_secondsToWait > 0f)
            {
                // Time spent paused or stopped does not count, so the change stays lined up with
                // the audio.
                m_secondsToWait -= IsPlaying ? Time.deltaTime : 0f;
                yield return null;
            }
            // Moves on by loop type; with LoopType.None past the end the last track only fades out.
            if (!SetupNextTrack())
            {
                m_fadeOutRoutine = StartCoroutine(AudioUtils.FadeOut(m_source, fadeOutTime));
                yield break;
            }
            StartCrossfade(fadeInTime, fadeOutTime, crossfade); //Start the next clip playing and fade in
        }

        private void StopFading()
        {
            if (m_crossfadeCoroutine != null)
            {
                StopCoroutine(m_crossfadeCoroutine);
            }
            if (m_fadeOutRoutine != null)
            {
                StopCoroutine(m_fadeOutRoutine);
            }
            if (m_fadeInRoutine != null)
            {
                StopCoroutine(m_fadeInRoutine);
            }
            if (m_endTrackRoutine != null)
            {
                StopCoroutine(m_endTrackRoutine);
            }
        }

        /// <summary>
        /// Sets whether music is enabled or not.
        /// </summary>
        public void SetMusicEnabled(bool enabled)
        {
            if (enabled != m_isMusicEnabled)
            {
                m_isMusicEnabled = enabled;
                if (m_source != null)
                {
                    m_source.mute = !m_isMusicEnabled;
                }
                if (m_fadingOutSource != null)
                {
                    m_fadingOutSource.mute = !m_isMusicEnabled;
                }
            }
        }

        /// <summary>
        /// Pauses music. 
        /// Note: This does not change the time scale and so has no effect on other game functions. It just pauses the AudioSources.
        /// </summary>
        public void PauseMusic(bool paused)
        {
            // Only playing sources are paused; unpausing a source that is not paused is not
            // checked.
            if (paused)
            {
                //Pause both sources
                if (m_source != null && m_source.isPlaying)
                {
                    m_source.Pause();
                }
                if (m_fadingOutSource != null && m_fadingOutSource.isPlaying)
                {
                    m_fadingOutSource.Pause();
                }
            }
            else
            {
                //Unpause both sources
                if (m_source != null)
                {
                    m_source.UnPause();
                }
                if (m_fadingOutSource != null)
                {
                    m_fadingOutSource.UnPause();
                }
            }
        }

        public void SetCurrentPlaybackTime(float time)
        {
            // The end-of-track wait moves by the time skipped, so the next track still starts at
            // the clip end less the fade-out.
            m_secondsToWait += m_source.time;
            m_source.time = time;
            m_secondsToWait -= m_source.time;
        }

        public bool IsPlayingSameTracks(MusicPlaylist playlist)
        {
            return m_playlist.ContainsSameTracks(playlist);
        }

        public bool IsCurrentlyPlayingClip(AudioClip clip)
        {
            return m_source.clip == clip;
        }
    }
}
