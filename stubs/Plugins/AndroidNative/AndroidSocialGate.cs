// Stand-in for Android Native's AndroidSocialGate: records the last share (text, whether a picture came) and reports success.
using System;
using UnityEngine;

namespace AndroidNative
{
    public static class AndroidSocialGate
    {
        public static event Action<bool, string> OnShareIntentCallback;
        public static string LastShareText;
        public static bool LastShareHadPicture;

        public static void StartShareIntent(string caption, string message, string packageNamePattern = "")
        {
            StartShareIntent(caption, message, null, packageNamePattern);
        }

        public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "")
        {
            LastShareText = message;
            LastShareHadPicture = texture != null;
            if (OnShareIntentCallback != null) OnShareIntentCallback(true, packageNamePattern);
        }
    }
}
