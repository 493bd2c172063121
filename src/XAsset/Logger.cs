/*
 * Development-only logging. L puts the tag in brackets before the message and sends the result to
 * Unity's Debug.Log, LogWarning or LogError according to the LogType. Because of [Conditional],
 * calls are removed from builds where DEVELOPMENT_BUILD is not defined.
 */
using System.Diagnostics;

namespace XAsset
{
    public class Logger
    {
        /// <summary>
        /// Protected, so only subclasses can create instances.
        /// </summary>
        protected Logger()
        {

        }

        [Conditional("DEVELOPMENT_BUILD")]
        public static void L(LogType type, string tag, string message)
        {
            // JustErrors mode drops every type except Error; logMode is set to All here, so all
            // messages pass.
            if (logMode == LogMode.JustErrors && type != LogType.Error)
                return;

            switch (type)
            {
                case LogType.Info:
                    // Tag "Bundle" with message "loaded" prints "[Bundle] loaded".
                    UnityEngine.Debug.Log(string.Format("[{0}] {1}", tag, message));
                    break;
                case LogType.Warning:
                    UnityEngine.Debug.LogWarning(string.Format("[{0}] {1}", tag, message));
                    break;
                case LogType.Error:
                    UnityEngine.Debug.LogError(string.Format("[{0}] {1}", tag, message));
                    break;
                // Types outside the three named cases are logged like Info.
                default:
                    UnityEngine.Debug.Log(string.Format("[{0}] {1}", tag, message));
                    break;
            }
        }

        [Conditional("DEVELOPMENT_BUILD")]
        protected void I(string message)
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        protected void W(string message)
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        protected void E(string message)
        {
        }

        private static LogMode logMode = LogMode.All;
    }
}
