/*
 * Hands out audio sources and starts or stops coroutines through wrapper handles.
 */
using System.Collections;
using VeltaTix;

namespace Ixrero.Audio
{
	public interface IAudioSourceProvider
	{
		OwnedAudioSource GetAudioSource();

		ICoroutineWrapper StartCoroutine(IEnumerator routine);
		void StopCoroutine(ICoroutineWrapper coroutine);
	}
}
