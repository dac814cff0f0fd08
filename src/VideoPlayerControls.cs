/*
 * Drives a VideoPlayer and an AudioSource together and keeps one of three states, which decides
 * whether the play or the pause button is shown. Play starts the sound and enters Play only once
 * the player reports that it runs. Pause acts only from Play. Stop and the clip reaching its end
 * both return to Stop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace PRIBEVIA
{
	/// <summary>
	/// Play, pause and stop for a sign's video and its sound. The scene wires the buttons' clicks
	/// to Play, Pause and Stop.
	/// </summary>
	public class VideoPlayerControls : MonoBehaviour
	{
		public enum VideoState
		{
			Stop,
			Play,
			Pause
		}

		[SerializeField] private VideoPlayer videoPlayer = null;
		[SerializeField] private AudioSource audioSource = null;
		[SerializeField] private Button playButton = null;
		[SerializeField] private Button pauseButton = null;
		[SerializeField] private Button stopButton = null;
		[SerializeField] private GameObject screen = null;

		public VideoState CurrentState { get; private set; } = VideoState.Stop;

		/// <summary>
		/// The object showing the video picture.
		/// </summary>
		public GameObject Screen => screen;

		private void Awake()
		{
			videoPlayer.loopPointReached += OnLoopPointReached;
			// Shows the buttons for the starting Stop state before any call.
			RefreshButtons();
		}

		private void OnDestroy()
		{
			// The player may already be destroyed here, and the check keeps it from being touched
			// then.
			if (videoPlayer != null)
				videoPlayer.loopPointReached -= OnLoopPointReached;
		}

		public void Play()
		{
			videoPlayer.Play();
			if (!videoPlayer.isPlaying)
			{
				// Without a loaded clip nothing runs, and a Play state would never end.
				Debug.LogWarning("VideoPlayerControls.Play(): no video clip loaded, cannot play");
				return;
			}
			audioSource.Play();
			SetState(VideoState.Play);
		}

		public void Pause()
		{
			// Pausing from Stop or Pause would leave a stopped video marked as paused.
			if (CurrentState != VideoState.Play)
				return;

			videoPlayer.Pause();
			audioSource.Pause();
			SetState(VideoState.Pause);
		}

		public void Stop()
		{
			videoPlayer.Stop();
			audioSource.Stop();
			SetState(VideoState.Stop);
		}

		public void EnableButtons(bool enable)
		{
			// Unset buttons are skipped, so a scene may leave out any of them.
			if (playButton != null)
				playButton.interactable = enable;
			if (pauseButton != null)
				pauseButton.interactable = enable;
			if (stopButton != null)
				stopButton.interactable = enable;
		}

		public void SetPlaybackSpeed(float speed)
		{
			videoPlayer.playbackSpeed = speed;
		}

		public void SetVolume(float volume)
		{
			audioSource.volume = volume;
		}

		private void OnLoopPointReached(VideoPlayer source)
		{
			audioSource.Stop();
			SetState(VideoState.Stop);
		}

		private void SetState(VideoState state)
		{
			CurrentState = state;
			RefreshButtons();
		}

		private void RefreshButtons()
		{
			// Only play and pause swap here; the stop button stays as the scene set it.
			if (playButton != null)
				playButton.gameObject.SetActive(CurrentState != VideoState.Play);
			if (pauseButton != null)
				pauseButton.gameObject.SetActive(CurrentState == VideoState.Play);
		}
	}
}
