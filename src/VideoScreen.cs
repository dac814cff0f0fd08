/*
 * Shows one gesture at a time as a preview image, metacom images, a title and a video with audio
 * loaded through VideoLoader. OnGetVisible wires the speed and volume toggles and resets both to
 * on. It also sets the title, starts loading the gesture's video and applies a filter button.
 * OnGetInvisible stops playback and unloads the gesture's video and audio assets. SetGesture swaps
 * CurrentGesture and, while the screen is active, starts loading the new video. Update polls the
 * player every frame and switches the footers, preview image and video screen through SetVideoUI.
 */
using DanielLochner.Assets.SimpleScrollSnap;
using System;
using System.Collections;
using System.Linq;
using TenEyes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

namespace PRIBEVIA
{
	public class VideoScreen : ScreenBase
	{
		[SerializeField] protected ListOverlay listOverlay = null;
		[SerializeField] protected VideoLoader videoPlayer = null;
		[SerializeField] private MenuOverlayScreen menuScreen = null;
		[SerializeField] private Image metacomImage = null;
		[SerializeField] private Image metacomImage2 = null;
		[SerializeField] protected VideoPreviewSection previewImage = null;
		[SerializeField] private GameObject rightFooterPaused = null;
		[SerializeField] private GameObject rightFooterPlayed = null;
		[SerializeField] private FilterToggleButton speedToggle = null;
		[SerializeField] private FilterToggleButton volumeToggle = null;
		[SerializeField] protected GameObject title = null;

		[SerializeField] protected FilterToggleButton filterButtonAll = null;
		[SerializeField] protected FilterToggleButton filterButtonText = null;
		[SerializeField] protected FilterToggleButton filterButtonGestureOnly = null;
		[SerializeField] private Button zoomButton = null;
		[SerializeField] private Button downloadButton = null;

		/// <summary>
		/// When false, LoadGestureImages sets only the preview image and skips the metacom load and
		/// its event.
		/// </summary>
		[SerializeField] private bool loadMetacoms = true;

		/// <summary>
		/// Kept so that a later play request, or a newly set gesture, can stop a pending wait
		/// before it calls LoadAndPlayVideo for the wrong clip.
		/// </summary>
		private Coroutine waitForVideoLoadingCoroutine = null;
		/// <summary>
		/// Set by PlayCurrentGesture and cleared whenever a different video starts loading. While
		/// it is set, CheckUIState shows the playing footer even though the clip is still loading.
		/// </summary>
		private bool playAfterFinishedLoading = false;

		/// <summary>
		/// Subclasses return false to skip image loading in OnGetVisible.
		/// </summary>
		public virtual bool shouldLoadGestures => true;
		public Gesture CurrentGesture { get; protected set; }

		/// <summary>
		/// Raised from the metacom load callback whether the sprite loaded or came back null.
		/// </summary>
		protected event Action onMetacomImagesLoaded;
		/// <summary>
		/// Passed by value to previewImage.SetImage, so only handlers subscribed at that moment are
		/// called.
		/// </summary>
		protected event Action onGestureImageLoaded;

		protected override void Awake()
		{
			base.Awake();
			if (zoomButton != null)
			{
				zoomButton.onClick.RemoveAllListeners();
				// Replaces any listeners set on the button, so a click only toggles the zoom
				// image.
				zoomButton.onClick.AddListener(() => { ToggleZoomImage(zoomButton); });
			}
		}

		public override void OnGetVisible()
		{
			base.OnGetVisible();

			if (CurrentGesture != null)
			{
				if (shouldLoadGestures)
				{
					LoadGestureImages();
				}
			}
			else
			{
				Debug.LogWarning("VideoScreen.OnGetVisible(): cannot set video, no gesture is set!");
			}

			videoPlayer.ClearVideoTexture();
			if (zoomButton != null)
				zoomButton.gameObject.SetActive(CurrentGesture != null && CoreData.Instance.Addressables.AssetExists<Sprite>(CurrentGesture.ZoomID));

			// Listeners are cleared first because this runs on every visit and would otherwise
			// stack one handler per visit.
			speedToggle.onClick.RemoveAllListeners();
			speedToggle.onClick.AddListener(() =>
			{
				TogglePlaybackSpeed(speedToggle.isOn);
				speedToggle.OnButtonToggle(speedToggle.isOn);
			});
			volumeToggle.onClick.RemoveAllListeners();
			volumeToggle.onClick.AddListener(() =>
			{
				ToggleVolume(volumeToggle.isOn);
				volumeToggle.OnButtonToggle(volumeToggle.isOn);
			});

			// Every visit starts at full speed and full volume, with the toggle visuals matching.
			speedToggle.OnButtonToggle(true);
			volumeToggle.OnButtonToggle(true);

			ToggleVolume(true);
			TogglePlaybackSpeed(true);
			SetTitle();
			// A load starts only when the player isn't already loading this gesture's video, so
			// revisiting the same gesture keeps the running load. A pending wait is stopped and
			// the play flag cleared, so a play request for the old clip does not carry over.
			if (CurrentGesture != null)
				if (CurrentGesture.VideoID != videoPlayer.CurrentLoadingVideo)
				{
					if (waitForVideoLoadingCoroutine != null)
						StopCoroutine(waitForVideoLoadingCoroutine);
					videoPlayer.LoadVideo(CurrentGesture.VideoID, CurrentGesture.AudioID);
					playAfterFinishedLoading = false;
				}

			if (downloadButton != null)
			{
				// Because && binds tighter than ||, the button is hidden when the clipboard is
				// unavailable, or when a gesture is set but its image sprite is missing. With no
				// gesture and a working clipboard it is shown.
				if (!CoreData.Instance.ClipboardHelper.Available || CurrentGesture != null && (!CoreData.Instance.Addressables.AssetExists<Sprite>(CurrentGesture.ImageID)))
					downloadButton.gameObject.SetActive(false);
				else
				{
					downloadButton.gameObject.SetActive(true);
					downloadButton.onClick.RemoveAllListeners();
					downloadButton.onClick.AddListener(SaveImageToClipBoard);
				}
			}

			// Invoking onClick runs the listeners added in OnEnable, which apply the filter. A
			// fresh navigation selects All, or Text if there is no All button; going back uses
			// ToggleActiveFilterButton instead.
			if (!CoreData.Instance.ScreenHandler.LastGoBack)
			{
				if (filterButtonAll != null)
					filterButtonAll.onClick?.Invoke();
				else if (filterButtonText != null)
					filterButtonText.onClick?.Invoke();
			}
			else
			{
				ToggleActiveFilterButton();
			}
		}

		public override void OnGetInvisible()
		{
			base.OnGetInvisible();
			videoPlayer.Controls.Stop();

			//Unload Video and Audio when not visible
			if (CurrentGesture != null)
			{
				CoreData.Instance.Addressables.UnloadAsset(CurrentGesture.VideoID);
				CoreData.Instance.Addressables.UnloadAsset(CurrentGesture.AudioID);
			}
		}

		/// <summary>
		/// Clicks the first existing button, in the order All, GestureOnly, Text, that is not on.
		/// For example, if All is on and GestureOnly is off, GestureOnly is clicked. If every
		/// existing button is on, nothing happens.
		/// </summary>
		protected void ToggleActiveFilterButton()
		{
			if (filterButtonAll != null && !filterButtonAll.isOn)
			{
				filterButtonAll.onClick?.Invoke();
			}
			else if (filterButtonGestureOnly != null && !filterButtonGestureOnly.isOn)
			{
				filterButtonGestureOnly.onClick?.Invoke();
			}
			else if (filterButtonText != null && !filterButtonText.isOn)
			{
				filterButtonText.onClick?.Invoke();
			}
		}

		protected virtual void SetTitle()
		{
			if (title != null)
			{
				// An empty title is shown when no gesture is set.
				title.GetComponent<TMP_Text>().text = CurrentGesture != null ? CurrentGesture.GestureData.FormattedName : "";
			}
		}

		public void SaveImageToClipBoard()
		{
			// Copies a duplicate of the preview texture under the gesture's id. It returns without
			// copying when the sprite, gesture or gesture data is missing.
			if (previewImage.CurrentSprite == null || CurrentGesture == null || CurrentGesture.GestureData == null) return;
			CoreData.Instance.ClipboardHelper.CopyToClipboard(previewImage.CurrentSprite.texture.duplicateTexture(), CurrentGesture.GestureData.id);
		}

		/// <summary>
		///  Clears all gesture images
		/// </summary>
		private void ClearGestureImages()
		{
			if (previewImage != null)
			{
				previewImage.SetImage(null, null);
			}
			if (metacomImage != null)
			{
				metacomImage.sprite = null;
			}
			if (metacomImage2 != null)
			{
				metacomImage2.sprite = null;
				// The second metacom image is also hidden here, while the first keeps its active
				// state.
				metacomImage2.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Loads main Image and Metacom Images for current gesture
		/// </summary>
		private void LoadGestureImages()
		{
			ClearGestureImages();

			// The third argument false requests the normal, non-zoomed image.
			previewImage.SetImage(CurrentGesture.ImageID, CurrentGesture.HasCompositions, false, onGestureImageLoaded);

			if (loadMetacoms)
				LoadMetacomImages();
		}

		private void LoadMetacomImages()
		{
			CoreData.Instance.Addressables.LoadAsset<Sprite>(CurrentGesture.MetacomID, (Sprite img) =>
			{
				// A failed load is only logged; the null sprite is still assigned and the event
				// still fires, so listeners run either way.
				if (img == null)
				{
					if (CoreData.Instance.LogLoadingErrors)
						Debug.LogError("Couldn't load metacom image with id: " + CurrentGesture.MetacomID);
				}

				if (metacomImage != null)
				{
					metacomImage.gameObject.SetActive(true);
					metacomImage.sprite = img;
				}

				onMetacomImagesLoaded?.Invoke();
			});
		}


		/// <summary>
		/// Called via Unity Event from Metacom and Gesture buttons
		/// </summary>
		public void SetGesture(Gesture gesture, bool loadImage = false)
		{
			// With loadImage the images reload and the UI drops to its paused layout right away.
			// The video load below happens only when the screen is active and the clip differs
			// from the one loading.
			CurrentGesture = gesture;
			if (loadImage)
			{
				LoadGestureImages();
				SetVideoUI(false);
			}

			// if current displayed screen, set new video clip
			if (gameObject.activeInHierarchy)
				if (gesture.VideoID != videoPlayer.CurrentLoadingVideo)
				{
					if (waitForVideoLoadingCoroutine != null)
						StopCoroutine(waitForVideoLoadingCoroutine);
					videoPlayer.LoadVideo(gesture.VideoID, gesture.AudioID);
					playAfterFinishedLoading = false;
				}
		}


		/// <summary>
		/// Called via Unity Event from Add-To-List Button
		/// </summary>
		public void OnAddToListButton()
		{
			if (CurrentGesture == null)
			{
				Debug.LogWarning("VideoScreen.OnAddToListButton(): current gesture is null, cannot add to list");
				return;
			}

			menuScreen.OpenMenuButtonPressed();
			listOverlay.SetType((int)ListOverlay.ListOverlayType.AddGestureToList);
			menuScreen.ShowContent((int)MenuOverlayContent.ContentType.ListOverlay);

			listOverlay.OpenedAsAddGesture(CurrentGesture, previewImage.IsZoom, ListOverlay.ListOverlayType.AddGestureToList);
		}


		/// <summary>
		/// Called via Unity Event from Video Preview
		/// </summary>
		public void PlayCurrentGesture()
		{
			if (CurrentGesture == null)
			{
				Debug.LogWarning("VideoScreen.PlayCurrentGesture(): current gesture is null, cannot play");
				return;
			}

			playAfterFinishedLoading = true;
			// If the player is still loading this gesture's clip, a coroutine waits for the load
			// to finish before playing. Otherwise LoadAndPlayVideo starts at once.
			if (videoPlayer.IsLoading && videoPlayer.CurrentLoadingVideo == CurrentGesture.VideoID)
			{
				if (waitForVideoLoadingCoroutine != null)
					StopCoroutine(waitForVideoLoadingCoroutine);
				waitForVideoLoadingCoroutine = StartCoroutine(WaitForVideoLoading());
			}
			else
			{
				videoPlayer.LoadAndPlayVideo(CurrentGesture.VideoID, CurrentGesture.AudioID);
			}
		}

		/// <summary>
		/// Checks IsLoading once per frame and calls LoadAndPlayVideo when loading ends.
		/// </summary>
		private IEnumerator WaitForVideoLoading()
		{
			while (videoPlayer.IsLoading)
			{
				yield return null;
			}
			videoPlayer.LoadAndPlayVideo(CurrentGesture.VideoID, CurrentGesture.AudioID);
		}

		private void Update()
		{
			CheckUIState();
		}

		private void CheckUIState()
		{
			// The activeSelf checks make SetVideoUI run only when the footer state actually
			// changes, not on every frame.
			if (videoPlayer.Controls.CurrentState == VideoPlayerControls.VideoState.Play || (videoPlayer.IsLoading && playAfterFinishedLoading))
			{
				if (!rightFooterPlayed.activeSelf)
				{
					SetVideoUI(true);
				}
			}
			else
			{
				if (!rightFooterPaused.activeSelf)
				{
					SetVideoUI(false);
				}
			}
		}


		protected virtual void SetVideoUI(bool isPlaying)
		{
			rightFooterPlayed.SetActive(isPlaying);
			rightFooterPaused.SetActive(!isPlaying);
			// showVideo is true only when the player is not playing and not paused; in that case
			// the preview image replaces the video screen. For example, when paused, isPlaying is
			// false but the state is Pause, so showVideo is false and the paused frame stays
			// visible. When stopped, the preview image appears.
			var showVideo = (!isPlaying && videoPlayer.Controls.CurrentState != VideoPlayerControls.VideoState.Pause);
			videoPlayer.Controls.Screen.gameObject.SetActive(!showVideo);
			previewImage.gameObject.SetActive(showVideo);

			// Player buttons are enabled only when a VideoClip asset exists for the gesture.
			var hasGestureVideo = CoreData.Instance.Addressables.AssetExists<VideoClip>(CurrentGesture.VideoID);
			videoPlayer.Controls.EnableButtons(hasGestureVideo);
		}

		/// <summary>
		/// These listeners are the ones OnGetVisible triggers through onClick.Invoke. OnDisable
		/// removes all listeners from these buttons, not just these.
		/// </summary>
		protected virtual void OnEnable()
		{
			if (filterButtonAll != null)
			{
				filterButtonAll.onClick.AddListener(() => ApplyFilter(FilterType.AllInfos));
			}
			if (filterButtonText != null)
			{
				filterButtonText.onClick.AddListener(() => ApplyFilter(FilterType.OnlyText));
			}
			if (filterButtonGestureOnly != null)
			{
				filterButtonGestureOnly.onClick.AddListener(() => ApplyFilter(FilterType.GestureOnly));
			}
		}
		protected virtual void OnDisable()
		{
			if (filterButtonAll != null)
				filterButtonAll.onClick.RemoveAllListeners();
			if (filterButtonText != null)
				filterButtonText.onClick.RemoveAllListeners();
			if (filterButtonGestureOnly != null)
				filterButtonGestureOnly.onClick.RemoveAllListeners();
		}

		private void ApplyFilter(FilterType allInfos)
		{
			switch (allInfos)
			{
				case FilterType.AllInfos:
					ShowAllInfos();
					break;
				case FilterType.GestureOnly:
					ShowGestureFilter();
					break;
				case FilterType.OnlyText:
					ShowTextFilter();
					break;
			}
		}

		protected virtual void ShowAllInfos()
		{
			if (metacomImage != null)
				metacomImage.gameObject.SetActive(true);
			if (metacomImage2 != null)
				metacomImage2.gameObject.SetActive(metacomImage2.sprite != null);

			if (title != null)
				title.SetActive(true);
		}

		protected virtual void ShowGestureFilter()
		{
			if (metacomImage != null)
				metacomImage.gameObject.SetActive(false);
			if (metacomImage2 != null)
				metacomImage2.gameObject.SetActive(false);

			if (title != null)
				title.SetActive(false);
		}

		protected virtual void ShowTextFilter()
		{
			if (metacomImage != null)
				metacomImage.gameObject.SetActive(false);
			if (metacomImage2 != null)
				metacomImage2.gameObject.SetActive(false);

			if (title != null)
				title.SetActive(true);
		}

		public void TogglePlaybackSpeed(bool isOn)
		{
			// On gives speed 1; off gives half speed, 0.5.
			float speed = isOn ? 1f : 0.5f;
			videoPlayer.Controls.SetPlaybackSpeed(speed);
		}

		public void ToggleVolume(bool isOn)
		{
			// On gives volume 1; off mutes with 0.
			var volume = isOn ? 1f : 0f;
			videoPlayer.Controls.SetVolume(volume);
		}

		public void ToggleZoomImage(Button sender)
		{
			// The button stays disabled until SetImage reports completion through the callback,
			// which blocks overlapping toggles.
			sender.interactable = false;
			var addressables = CoreData.Instance.Addressables;

			// Picks the image opposite to the current zoom state and falls back to the placeholder
			// id when that sprite doesn't exist.
			string id = previewImage.IsZoom ? CurrentGesture.ImageID : CurrentGesture.ZoomID;
			if (!addressables.AssetExists<Sprite>(id))
				id = Gesture.PlaceholderImageID;

			previewImage.SetImage(id, CurrentGesture.HasCompositions, !previewImage.IsZoom, () => sender.interactable = true);
		}
	}
}
