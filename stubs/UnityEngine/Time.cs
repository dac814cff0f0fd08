// Stand-in for Unity's Time: the frame loop sets it from the real clock.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }
}
