// Stand-in for the Unity editor's build callbacks (UnityEditor.Callbacks.PostProcessBuildAttribute)
// and UnityEditor.BuildTarget, written from the callers in this repository. After a build Unity's
// editor finds every static method marked [PostProcessBuild] and calls it with the build's target and
// the path of what it built; here a test does that part.
using System;

namespace UnityEditor
{
    public enum BuildTarget
    {
        iOS,
        Android
    }
}

namespace UnityEditor.Callbacks
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PostProcessBuildAttribute : Attribute
    {
    }
}
