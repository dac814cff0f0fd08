// Stand-in for the device's image clipboard plug-in: keeps and logs the last image it was given.
using UnityEngine;

namespace DeviceClipboard
{
    public static class Clipboard
    {
        public static bool Available => true;

        public static byte[] LastImage { get; private set; }

        public static string LastLabel { get; private set; }

        public static void SetImage(byte[] png, string label)
        {
            LastImage = png;
            LastLabel = label;
            Debug.Log("Clipboard.SetImage(): copied " + png.Length + " bytes for " + label);
        }
    }
}
