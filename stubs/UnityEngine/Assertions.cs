// Stand-in for the engine's UnityEngine.Assertions: the game's files name the namespace in a using and call none of its checks.
namespace UnityEngine.Assertions
{
    public static partial class Assert { }
}
