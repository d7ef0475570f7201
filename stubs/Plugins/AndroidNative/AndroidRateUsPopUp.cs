// Stand-in for Android Native's AndroidRateUsPopUp: the shown dialog waits in Current until the host calls Answer.
using System;

namespace AndroidNative
{
    public enum AndroidDialogResult { RATED, REMIND, DECLINED, CLOSED }

    public class AndroidRateUsPopUp
    {
        public static AndroidRateUsPopUp Current;

        public string title, message, url, yes, later, no;
        public event Action<AndroidDialogResult> ActionComplete;

        public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
        {
            // No native dialog opens here, unlike the plugin; a later Create replaces Current.
            Current = new AndroidRateUsPopUp { title = title, message = message, url = url, yes = yes, later = later, no = no };
            return Current;
        }

        public void Answer(AndroidDialogResult result)
        {
            if (Current == this) Current = null;
            if (ActionComplete != null) ActionComplete(result);
        }
    }
}
