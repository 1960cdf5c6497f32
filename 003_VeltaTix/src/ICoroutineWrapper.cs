namespace VeltaTix
{
    /// <summary>
    /// A running coroutine handed back by a provider, so the same provider can stop it later.
    /// </summary>
    public interface ICoroutineWrapper
    {
    }
}
