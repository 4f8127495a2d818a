// Stand-in for the Unity engine: the UnityEngine.Assertions namespace that src imports.
namespace UnityEngine.Assertions
{
    public static partial class Assert
    {
    }
}
