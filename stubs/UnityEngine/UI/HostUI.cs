// Stand-in for the device's touch screen and display: the host taps, types into and drags named
// UI objects as a finger would (events delivered the way Unity's EventSystem delivers them), and
// dumps what the screen shows as text. The caller steps frames after Click and Type.
using System;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static partial class Host
    {
        /// <summary>The n-th (from 1) active object with that name, depth first in hierarchy order; prints "not found: NAME" when there is none.</summary>
        static GameObject FindNamed(string name, int n)
        {
            GameObject go = AllObjects().Where(g => g.name == name && g.activeInHierarchy).Skip(n - 1).FirstOrDefault();
            if (go == null) Console.WriteLine("not found: " + name);
            return go;
        }

        /// <summary>
        /// Taps the named object. As with Unity's EventSystem, the click goes to the nearest object at
        /// or above it that has a pointer-click handler (Button → onClick when interactable, Toggle
        /// flips, scripts' IPointerClickHandlers), and every enabled handler there gets it. A
        /// CanvasGroup above that does not block raycasts lets the tap through: nothing happens
        /// ("not clickable: NAME", false).
        /// </summary>
        public static bool Click(string name, int n = 1)
        {
            GameObject go = FindNamed(name, n);
            if (go == null) return false;
            if (!CanvasGroup.Allows(go, g => g.blocksRaycasts)) {
                Console.WriteLine("not clickable: " + name);
                return false;
            }
            for (Transform t = go.transform; t != null; t = t.parent) {
                var handlers = t.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                var data = new PointerEventData(EventSystem.current) { clickCount = 1, pointerPress = t.gameObject, position = ScreenPoint(go) };
                foreach (IPointerClickHandler handler in handlers) {
                    try { handler.OnPointerClick(data); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                break;
            }
            return true;
        }

        static Vector2 ScreenPoint(GameObject go)
        {
            var rt = go.transform as RectTransform;
            if (rt == null) return Vector2.zero;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return (corners[0] + corners[2]) / 2;
        }

        /// <summary>Types into the named InputField (when active and interactable): its text is set, raising onValueChanged, then onEndEdit.</summary>
        public static bool Type(string name, string text, int n = 1)
        {
            GameObject go = FindNamed(name, n);
            if (go == null) return false;
            InputField field = go.GetComponent<InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable()) {
                Console.WriteLine("cannot type into: " + name);
                return false;
            }
            field.text = text;
            try { field.onEndEdit.Invoke(field.text); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        /// <summary>
        /// Drags the named object to local y and holds it for a frame (a ScrollRect whose content it
        /// is reports dragging), then releases: the mouse button is up for the next frame. Two frames run.
        /// </summary>
        public static bool Drag(string name, float y, int n = 1)
        {
            GameObject go = FindNamed(name, n);
            if (go == null) return false;
            ScrollRect scroll = Object.FindObjectsOfType<ScrollRect>().FirstOrDefault(s => s.content == go.transform);
            Vector3 p = go.transform.localPosition;
            p.y = y;
            go.transform.localPosition = p;
            if (scroll != null) scroll.dragging = true;
            Step(0.02f);
            if (scroll != null) scroll.dragging = false;
            Input.SetMouseButtonUp(0);
            Step(0.02f);
            return true;
        }

        /// <summary>
        /// The screen as text: one line per active object, indented by depth, with what it shows:
        /// Text "text", [input: text], Toggle [on]/[off] (+ " locked"), [button] (+ " disabled"),
        /// RawImage [image WxH] or [image none]; disabled graphics show nothing. Then "GUI: text"
        /// for each IMGUI box or button drawn in the last frame.
        /// </summary>
        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Roots) DumpTree(root, 0, sb);
            foreach (string box in GUI.Recorded) sb.Append("GUI: ").Append(box.Replace("\n", "\\n")).Append('\n');
            return sb.ToString();
        }

        static void DumpTree(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.GetComponents<Component>()) {
                switch (c) {
                    case Text text when text.enabled:
                        sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
                        break;
                    case InputField field:
                        sb.Append(" [input: ").Append(field.text).Append(']');
                        break;
                    case Toggle toggle:
                        sb.Append(toggle.isOn ? " [on]" : " [off]").Append(toggle.IsActive() && toggle.IsInteractable() ? "" : " locked");
                        break;
                    case Button button:
                        sb.Append(" [button]").Append(button.IsActive() && button.IsInteractable() ? "" : " disabled");
                        break;
                    case RawImage image when image.enabled:
                        sb.Append(image.texture != null ? " [image " + image.texture.width + "x" + image.texture.height + "]" : " [image none]");
                        break;
                }
            }
            sb.Append('\n');
            foreach (Transform child in go.transform) DumpTree(child.gameObject, depth + 1, sb);
        }
    }
}
