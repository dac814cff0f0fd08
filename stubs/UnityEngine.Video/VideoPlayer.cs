// Stand-in for Unity's VideoPlayer: a device without picture whose time runs with the frame
// clock and stops at the end of the clip.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private float m_PlaybackSpeed = 1f;

        public event EventHandler loopPointReached;

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                Stop();
                m_Clip = value;
            }
        }

        public float playbackSpeed
        {
            get { return m_PlaybackSpeed; }
            set { m_PlaybackSpeed = value; }
        }

        public double time { get; set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime * m_PlaybackSpeed;
            // At the end it always stops and rewinds to 0. There is no isLooping, which in Unity's
            // player makes playback start over.
            if (time >= m_Clip.length)
            {
                Stop();
                loopPointReached?.Invoke(this);
            }
        }
    }
}
