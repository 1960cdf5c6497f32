/*
 * Coroutines that ramp an AudioSource's volume linearly over a given time; FadeIn starts playback
 * and FadeOut stops it.
 */
using System.Collections;

using UnityEngine;

namespace Ixrero.Audio
{
    public static class AudioUtils
    {
        public static IEnumerator FadeIn(AudioSource source, float fadeTime)
        {
            if (source == null)
            {
                yield break;
            }
            // The source's current volume becomes the target, and the fade starts from 0. With
            // fadeTime 2, one second in gives t = 1 - 1/2 = 0.5, which is half the target.
            var targetVolume = source.volume;
            var startFadeTime = fadeTime;
            source.Play();
            while (fadeTime > 0f && source.isPlaying)
            {
                source.volume = Mathf.Lerp(0f, targetVolume, 1f - fadeTime / startFadeTime);
                yield return null;
                fadeTime -= Time.deltaTime;
            }
            source.volume = targetVolume;
        }

        public static IEnumerator FadeOut(AudioSource source, float fadeTime)
        {
            if (source == null)
            {
                yield break;
            }
            var startVolume = source.volume;
            var startFadeTime = fadeTime;
            while (fadeTime > 0f && source.isPlaying)
            {
                source.volume = Mathf.Lerp(startVolume, 0f, 1f - fadeTime / startFadeTime);
                yield return null;
                fadeTime -= Time.deltaTime;
            }
            // The source is left at volume 0, so whoever uses it next must set its volume again.
            source.volume = 0f;
            source.Stop();
        }
    }
}
