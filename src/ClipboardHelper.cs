using DeviceClipboard;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// Hands sign pictures to the device clipboard.
    /// </summary>
    public class ClipboardHelper
    {
        public bool Available => Clipboard.Available;

        public void CopyToClipboard(Texture2D texture, string gestureId)
        {
            if (!Available)
            {
                Debug.LogWarning("ClipboardHelper.CopyToClipboard(): clipboard not available, cannot copy " + gestureId);
                return;
            }
            Clipboard.SetImage(texture.EncodeToPNG(), gestureId);
        }
    }
}
