// Stand-in for Unity's AudioClip: no sound, only a name and a length in seconds.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }
}
