using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DanielLochner.Assets.SimpleScrollSnap;
using HowTungTung;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PRIBEVIA.Player
{
    /// <summary>
    /// The commands of the player: tap PATH, type PATH TEXT, swipe PATH, wait SECONDS, screen, quit.
    /// After each command the frames run until nothing is pending.
    /// A PATH is names joined by "/": the first one is any active object of that name, each next
    /// one a child by name, by "name[i]" (the i-th child of that name) or by the text it shows.
    /// </summary>
    public class Shell
    {
        private readonly GameObject root;

        public Shell(GameObject root)
        {
            this.root = root;
        }

        /// <summary>
        /// Runs one command line and returns what it prints; null for quit.
        /// </summary>
        public string Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                return string.Empty;
            }
            string[] parts = line.Split(' ', 2);
            string rest = parts.Length > 1 ? parts[1] : string.Empty;
            string output = string.Empty;
            switch (parts[0])
            {
                case "quit":
                    return null;
                case "screen":
                    output = Screen();
                    break;
                case "tap":
                    output = Tap(rest);
                    break;
                case "type":
                    output = Type(rest);
                    break;
                case "swipe":
                    output = Swipe(rest);
                    break;
                case "wait":
                    output = Wait(rest);
                    break;
                default:
                    return "unknown command: " + parts[0];
            }
            UnityEngine.Player.Settle();
            return output;
        }

        private string Tap(string path)
        {
            GameObject target = Find(path);
            if (target == null)
            {
                return "not found: " + path;
            }
            if (!target.activeInHierarchy)
            {
                return "not shown: " + path;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                IPointerClickHandler[] handlers = t.gameObject.GetComponents<IPointerClickHandler>();
                if (handlers.Length > 0)
                {
                    foreach (IPointerClickHandler handler in handlers)
                    {
                        handler.OnPointerClick(new PointerEventData());
                    }
                    return string.Empty;
                }
            }
            return "nothing to tap at: " + path;
        }

        private string Type(string args)
        {
            int split = args.IndexOf(' ');
            string path = split < 0 ? args : args.Substring(0, split);
            string text = split < 0 ? string.Empty : args.Substring(split + 1);
            TMP_InputField input = Find(path)?.GetComponent<TMP_InputField>();
            if (input == null)
            {
                return "no input field at: " + path;
            }
            input.text = text;
            return string.Empty;
        }

        /// <summary>
        /// The engine's part of a swipe on a scroll-snap wheel: the wheel centres the entry at path.
        /// </summary>
        private string Swipe(string path)
        {
            GameObject entry = Find(path);
            if (entry == null)
            {
                return "not found: " + path;
            }
            if (!entry.activeInHierarchy)
            {
                return "not shown: " + path;
            }
            Transform content = entry.transform.parent;
            SimpleScrollSnap wheel = content?.parent?.GetComponent<SimpleScrollSnap>();
            if (wheel == null || wheel.Content != content)
            {
                return "not a wheel entry: " + path;
            }
            wheel.GoToPanel(content.Cast<Transform>().ToList().IndexOf(entry.transform));
            return string.Empty;
        }

        /// <summary>
        /// Lets that much real time pass with frames running, as while the user watches.
        /// </summary>
        private static string Wait(string seconds)
        {
            if (!double.TryParse(seconds, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double duration))
            {
                return "not a number of seconds: " + seconds;
            }
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < duration)
            {
                UnityEngine.Player.Frame();
                System.Threading.Thread.Sleep(10);
            }
            return string.Empty;
        }

        public GameObject Find(string path)
        {
            string[] names = path.Split('/');
            GameObject current = All(root).FirstOrDefault(go => go.name == names[0] && go.activeInHierarchy)
                ?? All(root).FirstOrDefault(go => go.name == names[0]);
            for (int i = 1; i < names.Length && current != null; i++)
            {
                current = Child(current, names[i]);
            }
            return current;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            List<GameObject> children = parent.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
            Match indexed = Regex.Match(name, @"^(.*)\[(\d+)\]$");
            if (indexed.Success)
            {
                return children.Where(c => c.name == indexed.Groups[1].Value).ElementAtOrDefault(int.Parse(indexed.Groups[2].Value));
            }
            return children.FirstOrDefault(c => c.name == name && c.activeInHierarchy)
                ?? children.FirstOrDefault(c => c.name == name)
                ?? children.FirstOrDefault(c => c.activeInHierarchy && c.GetComponentsInChildren<TMP_Text>().Any(t => Plain(t.text) == name));
        }

        private static IEnumerable<GameObject> All(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
            {
                foreach (GameObject below in All(child.gameObject))
                {
                    yield return below;
                }
            }
        }

        /// <summary>
        /// The renderer's part: every shown object, indented by depth, with its texts, pictures
        /// and states. Objects slid out of their parent are not shown.
        /// </summary>
        public string Screen()
        {
            StringBuilder output = new StringBuilder();
            Describe(root, 0, output);
            return output.ToString();
        }

        private static void Describe(GameObject go, int depth, StringBuilder output)
        {
            if (!go.activeInHierarchy || SlidOut((RectTransform)go.transform))
            {
                return;
            }
            StringBuilder line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_InputField input:
                        line.Append(" [input \"").Append(input.text).Append("\"]");
                        break;
                    case TMP_Text text when text.text.Length > 0:
                        line.Append(" \"").Append(Plain(text.text).Replace(Environment.NewLine, " | ")).Append('"');
                        break;
                    case Image image when image.sprite != null:
                        line.Append(" [picture ").Append(image.sprite.name).Append(']');
                        break;
                    case Toggle toggle:
                        line.Append(toggle.isOn ? " [on]" : " [off]");
                        break;
                    case FilterToggleButton filter:
                        line.Append(filter.isOn ? " [on]" : " [off]");
                        break;
                    case Selectable selectable when !selectable.interactable:
                        line.Append(" [disabled]");
                        break;
                    case InfiniteCell cell when cell.RectTransform.sizeDelta.x > 0 && cell.RectTransform.sizeDelta.y > 0:
                        Vector2 place = cell.RectTransform.anchoredPosition;
                        Vector2 size = cell.RectTransform.sizeDelta;
                        line.Append(" [column ").Append(Math.Round(place.x / size.x) + 1).Append(", row ").Append(Math.Round(-place.y / size.y) + 1).Append(']');
                        break;
                }
            }
            output.AppendLine(line.ToString());
            foreach (Transform child in go.transform)
            {
                Describe(child.gameObject, depth + 1, output);
            }
        }

        /// <summary>
        /// Moved wholly out of its parent's width, as a menu panel that slid away.
        /// </summary>
        private static bool SlidOut(RectTransform rect)
        {
            RectTransform parent = rect.parent as RectTransform;
            float x = rect.anchoredPosition.x;
            return parent != null && parent.sizeDelta.x > 0 && rect.sizeDelta.x > 0 && (x >= parent.sizeDelta.x || x + rect.sizeDelta.x <= 0);
        }

        private static string Plain(string richText)
        {
            return Regex.Replace(richText ?? string.Empty, "<[^>]*>", string.Empty);
        }
    }
}
