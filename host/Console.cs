using System;
using System.Globalization;
using System.Linq;
using System.Text;
using SamplerScripts.Pad;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The console as touchscreen: a touch goes to the object at a path of names joined by '/'.</summary>
    public static class Touchscreen
    {
        /// <summary>A path may end with " X": the pointer's x (e.g. over a link of a text), else it stays where it was.</summary>
        public static void Touch(string kind, string path)
        {
            int space = path.LastIndexOf(' ');
            if (space > 0 && float.TryParse(path.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
            {
                Input.mousePosition = new Vector3(x, 0, 0);
                path = path.Substring(0, space);
            }

            if (kind == "release")
            {
                EventSystem.Release();
                return;
            }

            GameObject target = Engine.Find(path);
            if (target == null)
            {
                System.Console.WriteLine("No object at " + path);
                return;
            }

            GameObject hit = kind == "tap" ? EventSystem.Tap(target) : EventSystem.Press(target);
            if (hit == null) System.Console.WriteLine(path + " is not on screen");
            else if (hit != target) System.Console.WriteLine("The touch reached " + Engine.PathOf(hit));
        }

        /// <summary>A finger slides a few frames across the middle of the screen.</summary>
        public static void Swipe(bool left)
        {
            const int step = 40;
            int direction = left ? -1 : 1;
            float x = Screen.width / 2f;
            var y = Screen.height / 2f;
            Touch At(float position, TouchPhase phase) => new Touch {fingerId = 0, position = new Vector2(position, y), phase = phase};
            Input.QueueTouches(
                new[] {At(x, TouchPhase.Began)},
                new[] {At(x + direction * step, TouchPhase.Moved)},
                new[] {At(x + direction * 2 * step, TouchPhase.Moved)},
                new[] {At(x + direction * 2 * step, TouchPhase.Ended)});
        }
    }

    /// <summary>The console as display: the objects on screen, with their texts and buttons.</summary>
    public static class Display
    {
        public static void Show()
        {
            foreach (GameObject root in Engine.Objects.Where(o => o.transform.parent == null).ToList())
            {
                Print(root);
            }
        }

        private static void Print(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            if (go.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled) return;
            if (go.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha <= 0) return;
            string details = Describe(go);
            if (details.Length > 0 && EventSystem.IsShown(go)) System.Console.WriteLine(Engine.PathOf(go) + details);
            foreach (Transform child in go.transform) Print(child.gameObject);
        }

        private static string Describe(GameObject go)
        {
            var details = new StringBuilder();
            bool label = go.transform.parent != null && go.transform.parent.gameObject.GetComponent<Button>() != null;
            if (!label && go.GetComponent<Text>() is Text text && text.isActiveAndEnabled && text.text.Length > 0) details.Append(" \"" + text.text + "\"");
            if (go.GetComponent<TMP_Text>() is TMP_Text rich && rich.isActiveAndEnabled && rich.text.Length > 0) details.Append(" \"" + rich.text + "\"");
            if (go.GetComponent<Button>() is Button button && button.isActiveAndEnabled)
            {
                Text caption = go.GetComponentsInChildren<Text>().FirstOrDefault(t => t.transform.parent == go.transform && t.isActiveAndEnabled);
                details.Append(" [button").Append(button.interactable ? "" : ", inactive").Append(caption != null && caption.text.Length > 0 ? " \"" + caption.text + "\"]" : "]");
            }

            if (go.GetComponent<PadView>() is PadView pad)
            {
                bool lit = go.transform.Find("Active")?.GetComponent<Image>()?.alpha > 0;
                details.Append(pad.enabled ? " [pad " : " [pad, disabled: ").Append(pad.GetModel()?.Id ?? "empty").Append(lit ? ", lit]" : "]");
            }

            return details.ToString();
        }
    }
}
