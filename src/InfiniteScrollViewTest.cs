/*
 * A test harness for the infinite grid. Start waits frame by frame until the gesture container is
 * initialized, adds one cell per normal gesture, then sets three columns. TestSetIndex snaps to a
 * cell, and SetColumnCount switches the column count using a fixed cell size.
 */
using System.Collections;
using System.Collections.Generic;
using HowTungTung;
using TenEyes;
using UnityEngine;

namespace PRIBEVIA {
public class InfiniteScrollViewTest : MonoBehaviour {
	[SerializeField]
	private VerticalGridInfiniteScrollView infiniteScrollView;
	/// <summary>
	/// Cell sizes keyed by column count; SetColumnCount accepts only 3 or 4, and any other value
	/// throws KeyNotFoundException.
	/// </summary>
	Dictionary<int, Vector2> sizes = new Dictionary<int, Vector2>()
	                                 {
		                                 { 3, new Vector2(300,400) },
		                                 { 4, new Vector2(200,300) }
	                                 };

	// Start is called before the first frame update
	private IEnumerator Start() {
		while (!CoreData.Instance.GestureContainer.Initialized) {
			yield return null;
		}

		// Fake data for the UI TEST
		for (var i = 0; i < CoreData.Instance.GestureContainer.NormalGestures.Count; i++) {
			var gestData = CoreData.Instance.GestureContainer.NormalGestures[i];
			infiniteScrollView.Add(new InfiniteCellData(new Vector2(200f, 200f), gestData));
		}

		SetColumnCount(3);
		infiniteScrollView.Refresh();
	}

	public void TestSetIndex(int index) {
		infiniteScrollView.Snap(index, 0f);
	}

	public void SetColumnCount(int rowNum)
	{
		infiniteScrollView.columeCount = rowNum;
		infiniteScrollView.SetCellSizes(sizes[rowNum]);
		infiniteScrollView.Refresh();
	}
}
}
