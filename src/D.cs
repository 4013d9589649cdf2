/*
 * Static wrapper over UnityEngine.Debug whose methods carry Conditional attributes for DEBUG_LOG
 * and UNITY_EDITOR. Calls to those methods compile away, argument expressions included, in code
 * built without either symbol. The drawing and break methods pass straight to UnityEngine.Debug.
 * The Log family instead writes to the hosting web page's JavaScript console through
 * Application.ExternalCall, not to Unity's own log. The two properties carry no attribute, so they
 * forward in every build.
 */
using System;
using UnityEngine;

    public class D
    {
        /// <summary>
        /// This is a plain property with no Conditional attribute, so reads and writes reach
        /// Unity's flag in any build.
        /// </summary>
        public static bool developerConsoleVisible
        {
            get
            {
                return UnityEngine.Debug.developerConsoleVisible;
            }
            set
            {
                UnityEngine.Debug.developerConsoleVisible = value;
            }
        }

        /// <summary>
        /// Read-only; it reports whether the running player is a development build.
        /// </summary>
        public static bool isDebugBuild
        {
            get
            {
                return UnityEngine.Debug.isDebugBuild;
            }
        }

        /// <summary>
        /// Two Conditional attributes combine as an OR: the call is kept if the calling code
        /// defines either symbol. The check uses the caller's symbols, not this file's.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void Break()
        {
            UnityEngine.Debug.Break();
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void ClearDeveloperConsole()
        {
            UnityEngine.Debug.ClearDeveloperConsole();
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DebugBreak()
        {
            UnityEngine.Debug.DebugBreak();
        }

        /// <summary>
        /// The DrawLine and DrawRay overloads map one to one onto UnityEngine.Debug, so arguments
        /// that are left out take Unity's defaults.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DrawLine(Vector3 start, Vector3 end)
        {
            UnityEngine.Debug.DrawLine(start, end);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            UnityEngine.Debug.DrawLine(start, end, color);
        }

        /// <summary>
        /// duration is the number of seconds the line stays visible, and depthTest decides whether
        /// scene geometry can hide it.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            UnityEngine.Debug.DrawLine(start, end, color, duration);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
            UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
            UnityEngine.Debug.DrawRay(start, dir);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
            UnityEngine.Debug.DrawRay(start, dir, color);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
            UnityEngine.Debug.DrawRay(start, dir, color, duration);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
        {
            UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void Log(object message)
        {
            // Forwards the object to the page's console.log function, so the message never enters
            // Unity's own log.
            Application.ExternalCall("console.log",message);
        }

        /// <summary>
        /// The context argument is ignored, so output is the same as from the one-argument
        /// overload.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void Log(object message, UnityEngine.Object context)
        {
            Application.ExternalCall("console.log", message);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogError(object message)
        {
            // Errors go to console.error and warnings to console.warn, so the browser can filter
            // them by level.
            Application.ExternalCall("console.error", message);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogError(object message, UnityEngine.Object context)
        {
            Application.ExternalCall("console.error", message);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogException(System.Exception exception)
        {
            // Only the exception's Message is sent, to console.warn; its type and stack trace are
            // dropped.
            Application.ExternalCall("console.warn", exception.Message);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogException(System.Exception exception, UnityEngine.Object context)
        {
            Application.ExternalCall("console.warn", exception.Message);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogWarning(object message)
        {
            Application.ExternalCall("console.warn", message);
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogWarning(object message, UnityEngine.Object context)
        {
            Application.ExternalCall("console.warn", message);
        }
    }
