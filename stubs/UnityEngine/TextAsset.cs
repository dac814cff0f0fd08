// Stand-in for Unity's TextAsset: raw file content.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; }

        public string text => Encoding.UTF8.GetString(bytes);

        public TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }
    }
}
