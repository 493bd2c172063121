/*
 * Hooks into Unity's post-build step; for an iOS build it opens the exported Xcode project and
 * hands it, with its path, to YzXcMod for editing, and it leaves other targets untouched.
 */
using UnityEditor;
using UnityEditor.Callbacks;
using UnityEditor.XCodeEditor;
using Assets.XUPorter.Model;

namespace Assets.XUPorter
{
    public static class XCodePostProcess
    {
        /// <summary>
        /// Unity 编辑器打包完成后调用：iOS 包导出的 Xcode 工程交给 YzXcMod 修改
        /// </summary>
        [PostProcessBuild]
        public static void OnPostProcessBuild(BuildTarget target, string pathToBuiltProject)
        {
            if (target != BuildTarget.iOS)
            {
                return;
            }
            XCProject project = new XCProject(pathToBuiltProject);
            new YzXcMod().Editor(project, pathToBuiltProject);
        }
    }
}
