/*
 * Wraps UnityEngine.Debug so that one static switch, show, silences every log level, exceptions
 * included. Each method checks the flag on every call, so changing it takes effect at once.
 */
using System;

namespace VELNELIA.VALDEZO
{
    /// <summary>
    /// 调试输出，show为false时不输出任何信息
    /// </summary>
    public static class UDebug
    {
        #region 变量

        /// <summary>
        /// Starts on, so output appears until something sets show to false.
        /// </summary>
        static bool m_Show = true;

        #endregion

        #region 属性

        public static bool show
        {
            get { return m_Show; }
            set { m_Show = value; }
        }

        #endregion

        #region 方法

        public static void Log(object message)
        {
            if (m_Show) UnityEngine.Debug.Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            // With show false, the format string and its arguments are never formatted.
            if (m_Show) UnityEngine.Debug.LogFormat(format, args);
        }

        public static void LogWarning(object message)
        {
            if (m_Show) UnityEngine.Debug.LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            if (m_Show) UnityEngine.Debug.LogWarningFormat(format, args);
        }

        public static void LogError(object message)
        {
            if (m_Show) UnityEngine.Debug.LogError(message);
        }

        public static void LogException(Exception exception)
        {
            if (m_Show) UnityEngine.Debug.LogException(exception);
        }

        #endregion
    }
}
