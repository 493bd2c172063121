/*
 * Declares an internal contract for editing an XCProject at a given path.
 */
using UnityEditor.XCodeEditor;
	
namespace Assets.XUPorter.Mods 
{
    internal interface XcModInterface
    {
        void Editor(XCProject project, string path);
    }
}
