/*
 * A result row that shows the gesture name on its right and raises OnAdd with the gesture. The
 * main button passes zoom false; the zoom button passes true and also closes the overlay menu.
 */
using System;
using TenEyes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA {
public class AddItemResultEntry : GestureUIEntry {
	[SerializeField]
	private Button zoomButton;
	[SerializeField]
	private TMP_Text rightTitle;
    
	#region Actions

	public event Action<Gesture, bool>         OnAdd;
	#endregion

	public override void InitWithGesture(CellDataForGesture data) {
		base.InitWithGesture(data);
		rightTitle.text = data.Gesture.GestureData.FormattedName;
		// Listeners are cleared first, so a row that is initialized again keeps only the handlers
		// for its newest gesture.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => {
			OnAdd?.Invoke(data.Gesture, false);
		});
		// check if the zoom sprite exists, otherwise hide the button
		zoomButton.gameObject.SetActive(CoreData.Instance.Addressables.AssetExists<Sprite>(data.Gesture.ZoomID));
		zoomButton.onClick.RemoveAllListeners();
		zoomButton.onClick.AddListener(() => {
				OnAdd?.Invoke(data.Gesture, true);
				CoreData.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>().CloseMenu();
			});
	}
}
}
