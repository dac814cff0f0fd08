// Stand-in for Unity's VideoPlayer: a device without picture whose time runs with the frame
// clock and stops at the end of the clip.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private static readonly List<VideoPlayer> playing = new List<VideoPlayer>();

        static VideoPlayer()
        {
            Player.BusyChecks.Add(() => playing.Exists(p => p.isActiveAndEnabled));
        }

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

        public bool isPaused { get; private set; }

        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            isPlaying = true;
            isPaused = false;
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                isPaused = true;
                playing.Remove(this);
            }
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
            time = 0;
            playing.Remove(this);
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime * m_PlaybackSpeed;
            if (time >= m_Clip.length)
            {
                Stop();
                loopPointReached?.Invoke(this);
            }
        }

        private void OnDisable()
        {
            playing.Remove(this);
        }
    }
}
