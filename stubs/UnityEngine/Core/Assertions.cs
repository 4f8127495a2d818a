// Stand-in for the Unity engine: the UnityEngine.Assertions namespace that src imports.
using System;

namespace UnityEngine.Assertions
{
    public static partial class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) throw new Exception("Assertion failed. " + message);
        }
    }
}
