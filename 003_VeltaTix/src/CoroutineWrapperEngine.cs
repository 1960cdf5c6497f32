/*
 * Wraps a Unity Coroutine handle in a settable property, implementing ICoroutineWrapper.
 */
#nullable enable
using UnityEngine;

namespace VeltaTix
{
    public class CoroutineWrapperEngine : ICoroutineWrapper
    {
        public Coroutine Coroutine { get; set; }
    }
}
