// Plays the engine's part for one small scene: builds it in code as a Unity scene would hold it, runs
// the stand-in engine for some simulated seconds and prints, each second, what plays and moves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixrero.Audio;
using UnityEngine;
using VeltaTix;

static class Program
{
    /// <summary>
    /// Mono clip at 44100 Hz, with its length in samples: 4 s gives 176400 samples, and 0.5 s gives
    /// 22050.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static T Asset<T>(Action<T> setup) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        // Named after its type unless setup renames it, as the music cues do.
        asset.name = typeof(T).Name;
        // setup runs before OnEnable, so OnEnable sees the filled fields.
        setup(asset);
        StandInEngine.SendMessageTo(asset, "OnEnable"); // as loading the saved asset would
        return asset;
    }

    static void Main(string[] args)
    {
        Debug.PrintToConsole = false;
        StandInEngine.NewScene();
        // Only what is logged as an error or an exception is printed: a good run prints none.
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception) { Console.WriteLine($"[{type}] {message}\n{stack}"); }
        };

        // Objects of one scene are all in place before the scene starts: build under an inactive root.
        var scene = new GameObject("Scene");
        scene.SetActive(false);

        var audio = new GameObject("AudioManager");
        audio.transform.SetParent(scene.transform);
        // Four sources; the report reads every AudioSource found under this object.
        audio.AddComponent<AudioManager>().m_numAudioSources = 4;

        var music = new GameObject("Music");
        music.transform.SetParent(scene.transform);
        music.AddComponent<MusicPlayer>();
        var playlist = Asset<MusicPlaylist>(p =>
        {
            // Both fades are set to 1 s by chained assignment.
            p.m_fadeInTime = p.m_fadeOutTime = 1f;
            p.m_loopType = MusicPlaylist.LoopType.LoopPlaylist;
            p.m_tracks = new List<MusicCue>
            {
                Asset<MusicCue>(c => { c.name = "Track A"; c.m_audioClip = Clip("Track A", 4f); }),
                Asset<MusicCue>(c => { c.name = "Track B"; c.m_audioClip = Clip("Track B", 3f); }),
            };
        });
        var musicTrigger = music.AddComponent<MusicPlaylistTrigger>();
        musicTrigger.m_playlist = playlist;
        musicTrigger.m_playEvent = SoundTrigger.Event.Start;
        musicTrigger.m_crossfade = true;

        var footsteps = new GameObject("Footsteps");
        footsteps.transform.SetParent(scene.transform);
        // Two elements, each a SoundClip asset with a 0.5 s clip named Step 1 or Step 2.
        var cue = Asset<SoundCue>(c => c.m_elements = new[] { "Step 1", "Step 2" }
            .Select(n => new SoundCue.SoundCueElement { m_sound = Asset<SoundClip>(s => s.m_audioClip = Clip(n, 0.5f)) }).ToList());
        var soundTrigger = footsteps.AddComponent<SoundCueTrigger>();
        soundTrigger.m_sound = cue;
        soundTrigger.m_playEvent = SoundTrigger.Event.Update;
        soundTrigger.m_updatePlayInterval = new RangedFloat(1.5f, 2.5f);

        var npc = new GameObject("NPC");
        npc.transform.SetParent(scene.transform);
        // The Animator sits on the child Body, and the report reads its state there, not on the
        // NPC.
        var body = new GameObject("Body");
        body.transform.SetParent(npc.transform);
        var animator = body.AddComponent<Animator>();
        var path = npc.AddComponent<PatrolPath>();
        // The second waypoint keeps WaitTime and AnimationName at their defaults, so only the
        // first and third set a wait and an animation.
        path.Waypoints = new List<PatrolPath.Waypoint>
        {
            new PatrolPath.Waypoint { Position = new Vector3(0, 0, 6), Rotation = Quaternion.identity, WaitTime = 2f, AnimationName = "Look" },
            new PatrolPath.Waypoint { Position = new Vector3(6, 0, 6), Rotation = Quaternion.Euler(0, 90, 0) },
            new PatrolPath.Waypoint { Position = new Vector3(6, 0, 0), Rotation = Quaternion.identity, WaitTime = 1f, AnimationName = "Wave", AnimationRandomNumber = 2 },
        };
        npc.AddComponent<NavMeshController>().patrolPath = path;
        npc.AddComponent<NPCController>();

        // The player, out of the NPC's sight, and the main camera, as the scene holds them.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.SetParent(scene.transform);
        camera.AddComponent<Camera>();
        var player = new GameObject("Player");
        player.transform.SetParent(scene.transform);
        player.transform.position = new Vector3(-10f, 0.5f, -10f);
        // Gravity is off, so it does not pull the player down from height 0.5.
        player.AddComponent<Rigidbody>().useGravity = false;
        player.AddComponent<SphereCollider>();
        var controller = player.AddComponent<PlayerController>();
        // Sets private fields by name: Animator gets a new Animator on the player, and VisualRoot
        // and GroundProbeRotator both get the player's own transform. A misspelled or renamed
        // field makes GetField return null and SetValue throw.
        foreach (var (field, value) in new (string, object)[] { ("Animator", player.AddComponent<Animator>()), ("VisualRoot", player.transform), ("GroundProbeRotator", player.transform) })
        {
            typeof(PlayerController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, value); // as the inspector sets it
        }

        // Activating the root starts every object built above together.
        scene.SetActive(true);

        string[] states = { "Movement", "Look", "Wave_0", "Wave_1" };
        // The first argument is the simulated length, else 12: "5" gives five reports, "2.5" gives
        // two because the loop stops past 2.5, and text that does not parse gives 12.
        float seconds = args.Length > 0 && float.TryParse(args[0], out float s) ? s : 12f;
        for (int second = 1; second <= seconds; second++)
        {
            StandInEngine.RunSeconds(1f);
            // Clip names of the sources now playing under AudioManager.
            var playing = audio.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name);
            AudioSource musicSource = MusicPlayer.Instance.CurrentMusicSource;
            // Shows none when there is no current music source or it is silent.
            string track = musicSource != null && musicSource.isPlaying ? $"{musicSource.clip.name} at {musicSource.time:0.0}s" : "none";
            // First of the four names that the Body's layer 0 state matches; any other state, or
            // none played yet, prints none.
            string state = states.FirstOrDefault(n => animator.GetCurrentAnimatorStateInfo(0).IsName(n)) ?? "none";
            Vector3 p = npc.transform.position;
            // Time is rounded to whole seconds in a width of 4; only x and z of the NPC are shown.
            Console.WriteLine($"t={Time.time,4:0}s  sounds: [{string.Join(", ", playing)}]  music: {track}  NPC at ({p.x:0.0}, {p.z:0.0}) {state}");
        }
    }
}
