// Stand-in for Unity's VideoClip: no picture, only a name and a length in seconds.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; }

        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }
    }
}
