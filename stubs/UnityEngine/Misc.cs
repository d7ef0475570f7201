// Stand-in for Unity's Time, Screen, Input, Application, Handheld, Debug, a silent AudioSource, their enums and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Engine.Now; } }
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static int frameCount { get { return Engine.frame; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub; Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseUp = new HashSet<int>();
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        const string Codes = "af ar eu be bg ca zh cs da nl en et fo fi fr de el he hu is id it ja ko lv lt nb pl pt ro ru sh sk sl es sv th tr uk vi";

        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always reports a local network here, where Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static void Quit() { Engine.quit = true; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = (Environment.GetEnvironmentVariable("LANG") ?? "").ToLowerInvariant();
                if (lang.StartsWith("nn") || lang.StartsWith("no")) return SystemLanguage.Norwegian;
                int i = lang.Length >= 2 ? Array.IndexOf(Codes.Split(' '), lang.Substring(0, 2)) : -1;
                return i < 0 ? SystemLanguage.English : (SystemLanguage)i;
            }
        }
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    public static class Debug
    {
        /// <summary>
        /// Read once; without GAME_DEBUG all Debug output is dropped, while Unity always logs.
        /// </summary>
        static readonly bool on = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DEBUG"));
        public static void Log(object message) { if (on) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { if (on) Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { if (on) Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { if (on) Console.Error.WriteLine(e); }
    }

    public class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets a flag, so isPlaying stays true until Stop, whereas in Unity it turns false
        /// once a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}
