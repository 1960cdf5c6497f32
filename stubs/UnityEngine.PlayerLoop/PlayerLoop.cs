// Stand-in for Unity's UnityEngine.PlayerLoop namespace, which the project only names in a using.
namespace UnityEngine.PlayerLoop
{
    public struct Initialization { }
}
