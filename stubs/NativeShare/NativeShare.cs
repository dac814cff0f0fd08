// Stand-in for the NativeShare plug-in: the device's share sheet, recording and logging what is shared.
using System.Collections.Generic;
using UnityEngine;

namespace NativeShareNamespace
{
    public class NativeShare
    {
        private static List<string> lastSharedFiles = new List<string>();

        private readonly List<string> files = new List<string>();
        private string subject = "";
        private string text = "";
        private string title = "";

        /// <summary>
        /// Stand-in only: the files of the most recent Share().
        /// </summary>
        public static IReadOnlyList<string> LastSharedFiles => lastSharedFiles;

        public NativeShare AddFile(string path, string mime = null)
        {
            if (!string.IsNullOrEmpty(path))
            {
                files.Add(path);
            }
            return this;
        }

        public NativeShare SetSubject(string subject)
        {
            this.subject = subject ?? "";
            return this;
        }

        public NativeShare SetText(string text)
        {
            this.text = text ?? "";
            return this;
        }

        public NativeShare SetTitle(string title)
        {
            this.title = title ?? "";
            return this;
        }

        public NativeShare Share()
        {
            lastSharedFiles = new List<string>(files);
            Debug.Log("NativeShare.Share(): shared " + string.Join(", ", files));
            return this;
        }
    }
}
