// Stand-in for the player's input module and the screen: the UI hooks the console player and the tests drive the scripts with.
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        static PointerEventData drag;
        static GameObject dragged;
        static bool dragging;

        // A tap on the active object with that name (or, when none has it, on the first button showing that text): the first in hierarchy order (roots in order, depth first)
        // that no CanvasGroup above keeps from raycasts. The tap lands on what is drawn on top there: the last
        // raycast-target Graphic of the object and its children (the object itself when it has none), unless a
        // backdrop of the same root is drawn after it. Events
        // then go as Unity's input module sends them for a touch: enter, down (to the nearest handler up the
        // parents), up (to the pressed object), click (when the pressed object is also the nearest click
        // handler), exit. Returns false when nothing took the tap.
        public static bool Click(string objectName)
        {
            GameObject named = FindReachable(objectName, go => true) ?? FindShowing(objectName);
            if (named == null)
                return GUIClick(objectName);
            GameObject target = DrawnOnTop(Walk(named.transform, false), go => true) ?? named;
            Vector2 at = RectTransformUtility.WorldToScreenPoint(EventCamera(target), target.transform.position);
            List<GameObject> own = new List<GameObject>(Walk(target.transform, false));
            GameObject over = DrawnOnTop(AllActive(), go => own.Contains(go) || Root(go) == Root(target) && CoversScreen(go));
            if (over != null && !own.Contains(over))
                target = over;

            PointerEventData e = new PointerEventData();
            e.pointerId = -1;
            e.button = PointerEventData.InputButton.Left;
            e.pressEventCamera = EventCamera(target);
            e.position = at;

            for (Transform t = target.transform; t != null; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(e));
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(e));
            if (pressed == null)
                pressed = EventHandler<IPointerClickHandler>(target);
            bool taken = pressed != null;
            if (pressed != null)
            {
                Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(e));
                if (pressed == EventHandler<IPointerClickHandler>(target))
                    Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(e));
            }
            for (Transform t = target.transform; t != null; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(e));
            return taken;
        }

        // As the input module drags with the mouse: the press picks the nearest drag handler up from what is drawn
        // on top under the pointer; once the pointer moves it gets begin-drag, then drag each frame it moves, and
        // end-drag when the button goes up.
        static void DragFrame()
        {
            Vector2 at = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                GameObject over = DrawnOnTop(AllActive(), go => Covers(go, at));
                dragged = over == null ? null : EventHandler<IDragHandler>(over);
                dragging = false;
                drag = new PointerEventData { pointerId = -1, button = PointerEventData.InputButton.Left, position = at };
                if (dragged != null)
                    drag.pressEventCamera = EventCamera(dragged);
            }
            if (dragged == null)
                return;
            if (Input.GetMouseButton(0) && at != drag.position)
            {
                drag.delta = at - drag.position;
                drag.position = at;
                if (!dragging)
                    Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(drag));
                dragging = true;
                Execute<IDragHandler>(dragged, h => h.OnDrag(drag));
            }
            if (Input.GetMouseButtonUp(0))
            {
                if (dragging)
                    Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(drag));
                dragged = null;
            }
        }

        // What is drawn on top among the objects (in hierarchy order) that fit: the last with a raycast-target
        // Graphic that no CanvasGroup above keeps from raycasts.
        static GameObject DrawnOnTop(IEnumerable<GameObject> objects, Func<GameObject, bool> fits)
        {
            GameObject top = null;
            foreach (GameObject go in objects)
                foreach (Component c in go.components)
                {
                    Graphic g = c as Graphic;
                    if (g != null && g.enabled && g.raycastTarget && !RaycastBlocked(go) && fits(go))
                        top = go;
                }
            return top;
        }

        static bool Covers(GameObject go, Vector2 screenPoint)
        {
            RectTransform rect = go.transform as RectTransform;
            Vector2 local;
            return rect != null && RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, EventCamera(go), out local) && rect.rect.Contains(local);
        }

        // A backdrop: what covers the whole screen. Laid out without a scene's sizes, only it surely lies over another
        // object, and only within one root, as draw order between canvases is not kept.
        static bool CoversScreen(GameObject go)
        {
            return Covers(go, Vector2.zero) && Covers(go, new Vector2(Screen.width - 1, Screen.height - 1));
        }

        static Transform Root(GameObject go)
        {
            Transform t = go.transform;
            while (t.parent != null)
                t = t.parent;
            return t;
        }

        // The camera of the object's canvas, or none for an overlay canvas (whose world units are screen pixels).
        static Camera EventCamera(GameObject go)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            return canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        }

        // Typing into the input field of that name and ending the edit: the text is set (onValueChanged),
        // then onSubmit and onEndEdit fire. Returns false when no interactable field has that name.
        public static bool Type(string objectName, string text)
        {
            GameObject target = FindReachable(objectName, go => go.GetComponent<InputField>() != null || go.GetComponent<TMP_InputField>() != null);
            if (target == null)
                return GUIType(objectName, text);
            InputField field = target.GetComponent<InputField>();
            if (field != null)
            {
                if (!field.IsActive() || !field.IsInteractable())
                    return false;
                Guard(() => field.text = text);
                Guard(() => field.onEndEdit.Invoke(field.text));
                return true;
            }
            TMP_InputField tmpField = target.GetComponent<TMP_InputField>();
            if (!tmpField.IsActive() || !tmpField.IsInteractable())
                return false;
            Guard(() => tmpField.text = text);
            Guard(() => tmpField.onSubmit.Invoke(tmpField.text));
            Guard(() => tmpField.onEndEdit.Invoke(tmpField.text));
            return true;
        }

        // What the screen shows, one entry a line, in hierarchy order: each visible Text, TMP text and TextMesh;
        // a button as "[Name] label" (its texts joined), with " (disabled)" when it can't be pressed; an input
        // field as "{Name} text". Objects under a CanvasGroup at alpha 0 or a disabled Canvas, and texts whose
        // colour or fade is at alpha 0, are not shown.
        public static string ScreenText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Transform root in roots.ToArray())
                ListScreen(root.gameObject, sb);
            ListGUI(sb);
            return sb.ToString();
        }

        static void ListScreen(GameObject go, StringBuilder sb)
        {
            if (go.destroyed || !go.activeInHierarchy)
                return;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && group.alpha <= 0f)
                return;
            Canvas canvas = go.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
                return;

            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled)
            {
                List<string> label = new List<string>();
                foreach (GameObject child in Walk(go.transform, false))
                {
                    string s = VisibleText(child);
                    if (s.Length > 0)
                        label.Add(s.Replace("\n", " "));
                }
                sb.Append("[" + go.name + "]");
                if (label.Count > 0)
                    sb.Append(" " + string.Join(" ", label));
                if (!button.IsInteractable())
                    sb.Append(" (disabled)");
                sb.Append('\n');
                return;
            }
            InputField field = go.GetComponent<InputField>();
            TMP_InputField tmpField = go.GetComponent<TMP_InputField>();
            if ((field != null && field.enabled) || (tmpField != null && tmpField.enabled))
            {
                sb.Append("{" + go.name + "} " + (field != null ? field.text : tmpField.text) + "\n");
                return;
            }

            string text = VisibleText(go);
            if (text.Length > 0)
                sb.Append(text + "\n");
            foreach (Transform child in go.transform.children.ToArray())
                ListScreen(child.gameObject, sb);
        }

        static string VisibleText(GameObject go)
        {
            string s = "";
            foreach (Component c in go.components.ToArray())
            {
                Graphic g = c as Graphic;
                if (g != null && (!g.enabled || g.color.a * g.canvasRenderer.GetAlpha() <= 0f))
                    continue;
                if (c is Text)
                    s = TMP_Text.PlainText(((Text)c).text);
                else if (c is TMP_Text)
                    s = TMP_Text.PlainText(((TMP_Text)c).text);
                else if (c is TextMesh)
                {
                    Renderer r = go.GetComponent<Renderer>();
                    if (r == null || r.enabled)
                        s = ((TextMesh)c).text;
                }
                if (s.Trim().Length > 0)
                    return s.TrimEnd();
            }
            return "";
        }

        static GameObject FindReachable(string objectName, Func<GameObject, bool> fits)
        {
            foreach (GameObject go in AllActive())
                if (go.name == objectName && fits(go) && !RaycastBlocked(go))
                    return go;
            return null;
        }

        // Objects made by scripts share names (every book on a shelf is "BookButton(Clone)"), so a user names them by
        // what they show: the first reachable button with a visible text that is the name, or else contains it.
        static GameObject FindShowing(string label)
        {
            for (int exact = 1; exact >= 0; exact--)
                foreach (GameObject go in AllActive())
                {
                    Button button = go.GetComponent<Button>();
                    if (button == null || !button.enabled || RaycastBlocked(go))
                        continue;
                    foreach (GameObject child in Walk(go.transform, false))
                    {
                        string s = VisibleText(child).Replace("\n", " ");
                        if (exact == 1 ? s == label : s.Contains(label))
                            return go;
                    }
                }
            return null;
        }

        static bool RaycastBlocked(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                    return true;
            }
            return false;
        }

        // As Unity's ExecuteEvents: a handler counts only while its behaviour is active and enabled.
        static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            List<T> found = new List<T>();
            if (go == null || !go.activeInHierarchy)
                return found;
            foreach (Component c in go.components.ToArray())
            {
                T h = c as T;
                Behaviour b = c as Behaviour;
                if (h != null && (b == null || b.isActiveAndEnabled))
                    found.Add(h);
            }
            return found;
        }

        static bool Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(go);
            foreach (T h in handlers)
                Guard(() => call(h));
            return handlers.Count > 0;
        }

        static GameObject EventHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0)
                    return t.gameObject;
            return null;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject handler = EventHandler<T>(go);
            if (handler != null)
                Execute(handler, call);
            return handler;
        }

        // Script exceptions are logged and recorded, and the input goes on, as in Unity.
        static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
                WriteLog(LogType.Exception, ex);
            }
        }
    }
}
