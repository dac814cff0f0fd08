// Stand-in for the NativeShare plug-in: the device's share sheet, recording and logging what is shared.
using System.Collections.Generic;
using UnityEngine;

namespace NativeShareNamespace
{
    public class NativeShare
    {
        private readonly List<string> files = new List<string>();
        private string subject;
        private string text;

        /// <summary>
        /// Stand-in only: the files of the most recent Share().
        /// </summary>
        public static IReadOnlyList<string> LastSharedFiles { get; private set; } = new List<string>();

        public NativeShare AddFile(string path)
        {
            files.Add(path);
            return this;
        }

        public NativeShare SetSubject(string subject)
        {
            this.subject = subject;
            return this;
        }

        public NativeShare SetText(string text)
        {
            this.text = text;
            return this;
        }

        public void Share()
        {
            LastSharedFiles = files;
            Debug.Log("NativeShare.Share(): shared " + string.Join(", ", files) + " (" + subject + ": " + text + ")");
        }
    }
}
