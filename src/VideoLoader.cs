using UnityEngine;
using UnityEngine.Video;

namespace PRIBEVIA
{
	/// <summary>
	/// Loads a sign's video clip and sound through the AddressablesHandler into the scene's
	/// VideoPlayer and AudioSource.
	/// </summary>
	public class VideoLoader : MonoBehaviour
	{
		[SerializeField] private VideoPlayer videoPlayer = null;
		[SerializeField] private AudioSource audioSource = null;
		[SerializeField] private VideoPlayerControls controls = null;

		// Counts loads, so answers for an earlier load are recognised and dropped.
		private int request = 0;
		private bool playWhenLoaded = false;

		public VideoPlayerControls Controls => controls;
		public bool IsLoading { get; private set; }

		/// <summary>
		/// The video id being loaded, or the last one loaded.
		/// </summary>
		public string CurrentLoadingVideo { get; private set; }

		/// <summary>
		/// Loads without playing.
		/// </summary>
		public void LoadVideo(string videoId, string audioId)
		{
			playWhenLoaded = false;
			Load(videoId, audioId);
		}

		public void LoadAndPlayVideo(string videoId, string audioId)
		{
			if (CurrentLoadingVideo == videoId)
			{
				if (IsLoading)
				{
					playWhenLoaded = true;
					return;
				}
				if (videoPlayer.clip != null)
				{
					controls.Play();
					return;
				}
			}

			playWhenLoaded = true;
			Load(videoId, audioId);
		}

		/// <summary>
		/// The stand-in has no render texture; rewinding a player that is not playing drops the
		/// shown frame.
		/// </summary>
		public void ClearVideoTexture()
		{
			if (!videoPlayer.isPlaying)
				videoPlayer.time = 0;
		}

		private void Load(string videoId, string audioId)
		{
			controls.Stop();

			int current = ++request;
			IsLoading = true;
			CurrentLoadingVideo = videoId;

			VideoClip videoClip = null;
			AudioClip audioClip = null;
			int answers = 0;

			// Either answer can come at once (cached or missing asset), so both count towards the
			// end of the load.
			void OnAnswer()
			{
				answers++;
				if (answers < 2 || current != request)
					return;

				videoPlayer.clip = videoClip;
				audioSource.clip = audioClip;
				IsLoading = false;

				if (playWhenLoaded)
				{
					playWhenLoaded = false;
					if (videoClip != null)
						controls.Play();
					else
						Debug.LogWarning("VideoLoader.LoadAndPlayVideo(): no video clip with id " + videoId + ", nothing to play");
				}
			}

			var addressables = CoreData.Instance.Addressables;
			addressables.LoadAsset<VideoClip>(videoId, (VideoClip clip) =>
			{
				videoClip = clip;
				OnAnswer();
			});
			addressables.LoadAsset<AudioClip>(audioId, (AudioClip clip) =>
			{
				audioClip = clip;
				OnAnswer();
			});
		}

		private void OnDisable()
		{
			// VideoScreen.OnGetInvisible unloads the clip and sound, which also drops the answers
			// of a load still running; forgetting them here makes the next show load afresh.
			request++;
			IsLoading = false;
			playWhenLoaded = false;
			CurrentLoadingVideo = null;
			videoPlayer.clip = null;
			audioSource.clip = null;
		}
	}
}
