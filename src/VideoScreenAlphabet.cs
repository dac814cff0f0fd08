/*
 * Presents the alphabet gestures as labelled entries of a snapping scroll wheel. Centering an
 * entry highlights its label and loads that gesture with its images. Entries are built on the
 * first visit and rebuilt on the next visit after a license activation.
 */
using DanielLochner.Assets.SimpleScrollSnap;
using System.Collections.Generic;
using System.Linq;
using TenEyes;
using TMPro;
using UnityEngine;

namespace PRIBEVIA
{
	public class VideoScreenAlphabet : VideoScreen
	{
		[SerializeField] private Color unselectedColor = new Color(156 / 255f, 158 / 255f, 156 / 255f);
		[SerializeField] private Color selectedColor = new Color(0f, 0f, 0f);

		public SimpleScrollSnap scrollWheel;

		[SerializeField] private RectTransform scrollEntry;
		[SerializeField] private RectTransform scrollContentParent;
		[SerializeField] private Sprite noLoadSprite;

		private bool initialized = false;

		/// <summary>
		/// Maps each gesture to its panel index and its label text.
		/// </summary>
		private Dictionary<Gesture, KeyValuePair<int, TMP_Text>> textEntries = new Dictionary<Gesture, KeyValuePair<int, TMP_Text>>();

		private Gesture currentSelectedLetter = null;
		public override bool shouldLoadGestures => false;

		public Gesture CurrentSelectedLetter { get => currentSelectedLetter; set => currentSelectedLetter = value; }

		public override void OnGetVisible()
		{
			base.OnGetVisible();
			// Unsubscribing before subscribing keeps a single handler across repeated visits.
			CoreData.Instance.LicenseManager.OnLicenseActivated -= OnLicenseActivated;
			CoreData.Instance.LicenseManager.OnLicenseActivated += OnLicenseActivated;
			if (!initialized)
			{
				InitEntries();
				// The wheel is restarted from panel 0 after its content is rebuilt.
				scrollWheel.StartingPanel = 0;
				scrollWheel.Start();
				initialized = true;
			}

			scrollWheel.OnPanelCentered.AddListener(SetEntry);
			if (!CoreData.Instance.ScreenHandler.LastGoBack)
				scrollWheel.GoToPanel(textEntries.Count - 1);
			onMetacomImagesLoaded += ToggleActiveFilterButton;
		}

		public override void OnGetInvisible()
		{
			base.OnGetInvisible();
			// This clears every listener on the wheel's event, not just SetEntry.
			scrollWheel.OnPanelCentered.RemoveAllListeners();
			onMetacomImagesLoaded -= ToggleActiveFilterButton;
		}

		private void OnLicenseActivated()
		{
			// Both flags are cleared so the next OnGetVisible rebuilds the entries and restarts
			// the wheel.
			initialized = false;
			scrollWheel.initialized = false;
		}

		protected override void SetVideoUI(bool isPlaying)
		{
			base.SetVideoUI(isPlaying);

			filterButtonAll.gameObject.SetActive(!isPlaying);  //Filtering of Gestures and Metacoms should be unavailable while playing
		}

		private void InitEntries()
		{
			// ToList copies the children before destroying them, so the loop doesn't walk a
			// collection that is changing. DestroyImmediate removes them before the new entries
			// are created.
			foreach (Transform entry in scrollWheel.Content.Cast<Transform>().ToList())
				DestroyImmediate(entry.gameObject);

			textEntries.Clear();

			int index = 0;

			var list = new List<Gesture>(CoreData.Instance.GestureContainer.AlphabetGestures);
			list.Reverse();

			foreach (Gesture gesture in list)
			{
				var instance = Instantiate(scrollEntry, scrollContentParent);
				var text = instance.GetComponentInChildren<TMP_Text>();

				text.color = unselectedColor;
				text.text = gesture.GestureData.FormattedName;

				// Dictionary.Add throws if the same gesture appears twice.
				textEntries.Add(gesture, new KeyValuePair<int, TMP_Text>(index, text));
				index++;
			}
		}

		/// <summary>
		/// The first argument is the centered panel index. Playback stops and the video screen
		/// hides before the new gesture is set.
		/// </summary>
		private void SetEntry(int selected, int arg1)
		{
			if (textEntries.Count == 0)
				return;

			videoPlayer.Controls.Stop();
			videoPlayer.Controls.Screen.gameObject.SetActive(false);

			if (CurrentSelectedLetter != null)
				if (textEntries.ContainsKey(CurrentSelectedLetter))
					textEntries[CurrentSelectedLetter].Value.color = unselectedColor;

			// If no entry has this index, FirstOrDefault returns a default pair whose Key is null,
			// which leads to the else branch below.
			CurrentSelectedLetter = textEntries.Where(kvp => kvp.Value.Key == selected).FirstOrDefault().Key;

			if (CurrentSelectedLetter != null && textEntries.ContainsKey(CurrentSelectedLetter))
				textEntries[CurrentSelectedLetter].Value.color = selectedColor;

			if (CurrentSelectedLetter != null)
			{
				SetGesture(CurrentSelectedLetter, true);
			}
			else
			{
				previewImage.SetImage(null, null);
				videoPlayer.Controls.Screen.gameObject.SetActive(false);
			}
		}
	}
}
