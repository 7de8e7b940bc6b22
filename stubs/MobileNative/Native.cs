// Stand-in for the device side of the native plugin: the share sheet and the dialog print what they would show; the dialog waits for the player's answer.
using System;
using UnityEngine;

namespace NativeKit
{
    public static class NativeShare
    {
        public static void Share(Texture2D image, string text)
        {
            Debug.Log("Share sheet: image " + (image != null ? image.width + "x" + image.height : "none") + ", text \"" + text + "\"");
        }
    }

    public static class NativeDialog
    {
        static Action<bool> open;

        public static void Show(string title, string message, string yes, string no, Action<bool> onAnswer)
        {
            Debug.Log("Dialog: " + title + " | " + message + " [" + yes + "] [" + no + "]");
            open = onAnswer;
        }

        // The player's tap on the open dialog; false when none is open.
        public static bool Answer(bool yes)
        {
            Action<bool> a = open;
            open = null;
            a?.Invoke(yes);
            return a != null;
        }
    }
}
