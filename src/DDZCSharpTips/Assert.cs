/*
 * Throws an exception naming the calling method when a condition is false; calls compile away
 * unless UNITY_EDITOR or DEBUG is defined.
 */
using System;
using UnityEngine;

namespace DDZCSharpTips
{
    public static class Assert
    {
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void AreEqual(bool Condition)
        {
            if (!Condition)
            {
                // get stack frame
                var st = new System.Diagnostics.StackTrace();
                // Frame 1 is the method that called AreEqual.
                var sf = st.GetFrame(1);

                throw new Exception("Assert Failed! " + "locate at " + sf.GetMethod());
            }
        }
    }
}
