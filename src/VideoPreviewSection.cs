using System;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA
{
	/// <summary>
	/// The still picture of a sign, shown while its video is not playing: the normal picture or
	/// its zoom.
	/// </summary>
	public class VideoPreviewSection : MonoBehaviour
	{
		[SerializeField] private Image image = null;

		// Counts SetImage calls, so the answer to an earlier call is recognised and not shown.
		private int request = 0;

		public bool IsZoom { get; private set; }
		public Sprite CurrentSprite { get; private set; }

		/// <summary>
		/// A null id clears the picture. An id without an asset shows the placeholder. onLoaded
		/// runs once the answer is in, also when the picture could not be loaded or a later call
		/// superseded it (then nothing is shown), so a caller waiting on it, like the locked zoom
		/// button, is always released. hasCompositions plays no part in the picture.
		/// </summary>
		public void SetImage(string id, bool? hasCompositions, bool zoom = false, Action onLoaded = null)
		{
			int current = ++request;

			if (id == null)
			{
				image.sprite = null;
				CurrentSprite = null;
				IsZoom = false;
				return;
			}

			var addressables = CoreData.Instance.Addressables;
			if (!addressables.AssetExists<Sprite>(id))
				id = Gesture.PlaceholderImageID;

			addressables.LoadAsset<Sprite>(id, (Sprite sprite) =>
			{
				if (current != request)
				{
					onLoaded?.Invoke();
					return;
				}

				if (sprite == null)
					Debug.LogWarning("VideoPreviewSection.SetImage(): no picture for id " + id);

				image.sprite = sprite;
				CurrentSprite = sprite;
				IsZoom = zoom;
				onLoaded?.Invoke();
			});
		}
	}
}
