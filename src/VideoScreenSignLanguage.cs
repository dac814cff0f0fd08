/*
 * Builds a rich-text title from the gesture's bold name, a bold line of its composition names, and
 * its synonyms in grey, one per line.
 */
using System;
using TenEyes;
using TMPro;

namespace PRIBEVIA
{
	public class VideoScreenSignLanguage : VideoScreen
	{
		protected override void SetTitle()
		{
			var cd = CoreData.Instance.GestureContainer;

			string title = "<b>" + CurrentGesture.GestureData.FormattedName+"</b>";

			if (CurrentGesture.HasCompositions)
			{
				// count puts " + " only before the second and later compositions that exist in the
				// container. For example, with compositions A and B where A is missing, the line
				// reads just B.
				int count = 1;
				title += Environment.NewLine + "<b>";
				foreach (Pair<string, int> pair in CurrentGesture.Compositions)
				{
					if (cd.HasGesture(pair.First))
					{
						Gesture compostionGesture = cd.GetGesture(pair.First);
						title += count != 1 ? " + " : "";
						title += compostionGesture.GestureData.FormattedName;
						count++;
					}
				}
				title += "</b>";
			}

			if (CurrentGesture.HasSynonyms)
			{
				title += "<color=\"grey\">";
				foreach (string id in CurrentGesture.Synonyms)
				{
					var synonymName = cd.GetFormattedName(id);

					// Synonyms with no formatted name are left out.
					if (!string.IsNullOrEmpty(synonymName))
						title += Environment.NewLine + synonymName;
				}
				title += "</color>";
			}

			this.title.GetComponent<TMP_Text>().text = title;
		}
	}
}
