/*
 * Plays a sound, chosen by string id from an inspector-set list, at this object's position through
 * AudioManager.Instance.
 */
using System;
using Ixrero.Audio;
using UnityEngine;

public class AnimationSoundBinding : MonoBehaviour
{
    [SerializeField] SoundBinding[] Sounds;

    public void PlaySound(string soundId)
    {
        // Array.Find returns the first match, so a duplicate id plays only its first entry. An
        // unknown id gives null, and the ?. chain then plays nothing.
        var sound = Array.Find(Sounds, s => s.Id == soundId);

        sound?.Sound?.Play(AudioManager.Instance, transform.position);
    }
    
    [Serializable]
    class SoundBinding
    {
        public string Id;
        public SoundCue Sound;
    }
}
