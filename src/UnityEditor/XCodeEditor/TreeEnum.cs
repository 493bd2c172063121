/*
 * Xcode source-tree kinds as implicitly numbered values starting at ABSOLUTE.
 */
using UnityEngine;
using UnityEditor;

namespace UnityEditor.XCodeEditor 
{
	public enum TreeEnum
	{
		ABSOLUTE, 			// BUILT_PRODUCTS_DIR 
		GROUP, 
		BUILT_PRODUCTS_DIR,
		DEVELOPER_DIR,
		SDKROOT,
		SOURCE_ROOT,
	}
}
