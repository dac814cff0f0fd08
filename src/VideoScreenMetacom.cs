/*
 * Variant that skips image loading on visibility and limits its text and gesture filters to
 * showing or hiding the title.
 */
using TMPro;
using UnityEngine;

namespace PRIBEVIA
{
	public class VideoScreenMetacom : VideoScreen
	{
		public override bool shouldLoadGestures => false;

		protected override void ShowTextFilter()
		{
			title.SetActive(true);
		}

		protected override void ShowGestureFilter()
		{
			title.SetActive(false);
		}
	}
}
