using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA
{
    /// <summary>
    /// Letter bar A–Z beside a grid. A tapped letter is selected and raises OnSelectionChanged.
    /// </summary>
    public class AlphabetSelector : MonoBehaviour
    {
        [Serializable]
        public class AlphabetSelectable
        {
            public string Letter;
            public Button Button;
            public TMP_Text Text;
        }

        [SerializeField] private AlphabetLetterUIEntry letterPrefab;
        [SerializeField] private RectTransform letterParent;
        [SerializeField] private Color selectedColor = Color.black;
        [SerializeField] private Color unselectedColor = new Color(156.0f / 255.0f, 158.0f / 255.0f, 156.0f / 255.0f);

        private readonly List<AlphabetSelectable> selectables = new List<AlphabetSelectable>();
        private AlphabetSelectable selected;

        public event Action<AlphabetSelectable> OnSelectionChanged;

        private void Awake()
        {
            for (char letter = 'A'; letter <= 'Z'; letter++)
            {
                AlphabetLetterUIEntry entry = Instantiate(letterPrefab, letterParent);
                entry.name = letter.ToString();

                AlphabetSelectable selectable = new AlphabetSelectable
                {
                    Letter = letter.ToString(),
                    Button = entry.GetComponent<Button>(),
                    Text = entry.GetComponentInChildren<TMP_Text>(true)
                };
                selectable.Text.text = selectable.Letter;
                selectable.Text.color = unselectedColor;
                selectable.Button.onClick.AddListener(() => Select(selectable, true));

                selectables.Add(selectable);
            }
        }

        /// <summary>
        /// Null when the letter is not in the bar.
        /// </summary>
        public AlphabetSelectable GetSelectableForLetter(string letter)
        {
            return selectables.Find(s => string.Equals(s.Letter, letter, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Marks the letter; only with notify the selection is reported to OnSelectionChanged.
        /// </summary>
        public void Select(AlphabetSelectable selectable, bool notify)
        {
            if (selectable == null)
            {
                return;
            }

            if (selected != null)
            {
                selected.Text.color = unselectedColor;
            }
            selected = selectable;
            selected.Text.color = selectedColor;

            if (notify)
            {
                OnSelectionChanged?.Invoke(selectable);
            }
        }
    }
}
