/*
 * Presents the PMS gestures as labelled entries of a snapping scroll wheel. Centering an entry
 * highlights its label, loads that gesture with its images and reapplies the filter buttons.
 * Entries are built on the first visit and rebuilt on the next visit after a license activation.
 */
using DanielLochner.Assets.SimpleScrollSnap;
using System.Collections.Generic;
using System.Linq;
using TenEyes;
using TMPro;
using UnityEngine;

namespace PRIBEVIA
{
	public class VideoScreenPMS : VideoScreen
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

		private Gesture currentSelectedPMS = null;
		public override bool shouldLoadGestures => false;

		public Gesture CurrentSelectedPMS { get => currentSelectedPMS; set => currentSelectedPMS = value; }

		public override void OnGetVisible()
		{
			base.OnGetVisible();
			// Unsubscribing before subscribing keeps a single handler across repeated visits.
			CoreData.Instance.LicenseManager.OnLicenseActivated -= OnLicenseActivated;
			CoreData.Instance.LicenseManager.OnLicenseActivated += OnLicenseActivated;

			if (!initialized)
			{
				InitEntries();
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

		private void InitEntries()
		{
			// The children are copied to a list before being destroyed immediately, so none remain
			// when new entries are created.
			foreach (Transform entry in scrollWheel.Content.Cast<Transform>().ToList())
				DestroyImmediate(entry.gameObject);

			textEntries.Clear();

			int index = 0;

			var list = new List<Gesture>(CoreData.Instance.GestureContainer.PMSGestures);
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

		private void SetEntry(int selected, int arg1)
		{
			if (textEntries.Count == 0)
				return;

			videoPlayer.Controls.Stop();
			videoPlayer.Controls.Screen.gameObject.SetActive(false);

			if (CurrentSelectedPMS != null)
				if (textEntries.ContainsKey(CurrentSelectedPMS))
					textEntries[CurrentSelectedPMS].Value.color = unselectedColor;

			// With no matching index, the default pair's null Key sends control to the clearing
			// branch.
			CurrentSelectedPMS = textEntries.Where(kvp => kvp.Value.Key == selected).FirstOrDefault().Key;

			if (CurrentSelectedPMS != null && textEntries.ContainsKey(CurrentSelectedPMS))
				textEntries[CurrentSelectedPMS].Value.color = selectedColor;

			if (CurrentSelectedPMS != null)
			{
				SetGesture(CurrentSelectedPMS, true);
			}
			else
			{
				previewImage.SetImage(null, null);
				videoPlayer.Controls.Screen.gameObject.SetActive(false);
			}
			// Runs after every centering, whether or not a gesture was found.
			ToggleActiveFilterButton();
		}
	}
}
