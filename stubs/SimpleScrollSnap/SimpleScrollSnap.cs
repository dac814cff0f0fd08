// Stand-in for DanielLochner's SimpleScrollSnap: one of Content's children is centred, no animation.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DanielLochner.Assets.SimpleScrollSnap
{
    public class SimpleScrollSnap : MonoBehaviour
    {
        public RectTransform Content;
        public int StartingPanel;

        /// <summary>
        /// Cleared by callers to have the next Start set the panels up again.
        /// </summary>
        public bool initialized;

        /// <summary>
        /// Arguments: the panel now centred, the one centred before.
        /// </summary>
        public UnityEvent<int, int> OnPanelCentered = new UnityEvent<int, int>();

        private readonly List<RectTransform> panels = new List<RectTransform>();
        private int centeredPanel;

        /// <summary>
        /// Takes Content's children as the panels and centres StartingPanel without raising
        /// OnPanelCentered. Called by Unity and by scripts; a second call changes nothing unless
        /// initialized was cleared or the number of children changed.
        /// </summary>
        public void Start()
        {
            if (initialized && Content.childCount == panels.Count)
            {
                return;
            }
            panels.Clear();
            foreach (Transform child in Content)
            {
                panels.Add((RectTransform)child);
            }
            centeredPanel = StartingPanel;
            Centre(centeredPanel);
            initialized = true;
        }

        /// <summary>
        /// Centres panel index and raises OnPanelCentered(index, previous) when that is another
        /// panel than the centred one. Indices outside the panels are ignored.
        /// </summary>
        public void GoToPanel(int index)
        {
            if (index < 0 || index >= panels.Count)
            {
                return;
            }
            int previous = centeredPanel;
            centeredPanel = index;
            Centre(index);
            if (index != previous)
            {
                OnPanelCentered.Invoke(index, previous);
            }
        }

        private void Centre(int index)
        {
            if (index < panels.Count)
            {
                Vector2 panel = panels[index].anchoredPosition;
                Content.anchoredPosition = new Vector2(0f - panel.x, 0f - panel.y);
            }
        }
    }
}
