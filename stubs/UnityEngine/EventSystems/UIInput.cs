// Stand-in for the UI raycast and the StandaloneInputModule's pointer handling (plain headless engine
// replacement), plus the host's entry points UIClick and UIQuery. Each frame, while an EventSystem is
// enabled, Input's left mouse button is turned into UI events as Unity delivers them: enter/exit as the
// hovered object changes, down, up and click (click only when released over the pressed object),
// initialize-potential-drag, begin-drag past the drag threshold, drag, end-drag, drop, scroll; Return/
// Escape submit/cancel the selected object. The raycast hits the active Graphics with raycastTarget under
// an enabled Canvas whose screen rect holds the point, not under a CanvasGroup that doesn't block
// raycasts, not clipped away by a Mask/RectMask2D; topmost first (overlay canvases before camera ones,
// then higher sortingOrder, then later in drawing order).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    internal static class UIInput
    {
        static bool s_Hooked;
        static PointerEventData s_Mouse;
        static bool s_HasPosition;

        internal static void Ensure()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AddFrameStart(Process);
            EngineLoop.AddResetter(() => { s_Mouse = null; s_HasPosition = false; EventSystem.ResetAll(); });
        }

        internal static PointerEventData Mouse(EventSystem es)
        {
            if (s_Mouse == null) s_Mouse = new PointerEventData(es) { pointerId = PointerInputModule.kMouseLeftId };
            return s_Mouse;
        }

        // ---- raycast
        struct Hit { public Graphic graphic; public int overlay, order, index; }

        internal static List<RaycastResult> Raycast(Vector2 point)
        {
            var hits = new List<Hit>();
            int index = 0;
            // Only UI Graphics can be hit here, unlike Unity's EventSystem.RaycastAll, which also
            // gathers hits from any PhysicsRaycaster or Physics2DRaycaster in the scene.
            foreach (var root in GameObject.Roots.ToList())
                Walk(root, point, null, 0, 0, true, false, hits, ref index);
            // Sorting layers play no part here, while Unity's raycast comparer orders hits by
            // their sorting layer before their sortingOrder.
            hits.Sort((a, b) => a.overlay != b.overlay ? b.overlay.CompareTo(a.overlay) : a.order != b.order ? b.order.CompareTo(a.order) : b.index.CompareTo(a.index));
            var results = new List<RaycastResult>(hits.Count);
            for (int i = 0; i < hits.Count; i++)
            {
                var h = hits[i];
                results.Add(new RaycastResult
                {
                    gameObject = h.graphic.gameObject,
                    index = i,
                    depth = h.index,
                    sortingOrder = h.order,
                    screenPosition = point,
                    worldPosition = h.graphic.transform.position,
                    worldNormal = -h.graphic.transform.forward,
                });
            }
            return results;
        }

        static void Walk(GameObject go, Vector2 point, Canvas canvas, int overlay, int order, bool inside, bool blocked, List<Hit> hits, ref int index)
        {
            if (!Object.Alive(go) || !go.activeSelf) return;
            int myIndex = ++index;
            var comps = go.ComponentList;
            bool clips = false;
            for (int i = 0; i < comps.Count; i++)
            {
                var c = comps[i];
                if (!Object.Alive(c)) continue;
                if (c is Canvas cv)
                {
                    if (!cv.enabled) return;
                    if (canvas == null) { overlay = cv.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0; order = cv.sortingOrder; }
                    else if (cv.overrideSorting) order = cv.sortingOrder;
                    canvas = cv;
                }
                else if (c is CanvasGroup g && g.enabled)
                    blocked = g.ignoreParentGroups ? !g.blocksRaycasts : blocked || !g.blocksRaycasts;
                else if (c is Mask m && m.MaskEnabled()) clips = true;
                else if (c is RectMask2D r && r.enabled) clips = true;
            }
            if (clips && canvas != null && go.transform is RectTransform crt && !ScreenRectContains(crt, canvas, point)) inside = false;
            if (!inside) return;
            if (canvas != null && !blocked && go.transform is RectTransform rt)
            {
                bool? contains = null;
                for (int i = 0; i < comps.Count; i++)
                {
                    // Here a graphic counts as soon as its rect holds the point. Unity's
                    // Graphic.Raycast also asks each ICanvasRaycastFilter up the hierarchy, such
                    // as an Image's alpha hit threshold, and its GraphicRaycaster skips graphics
                    // facing away by default.
                    if (!(comps[i] is Graphic gr) || !Object.Alive(gr) || !gr.enabled || !gr.raycastTarget) continue;
                    if (contains == null) contains = ScreenRectContains(rt, canvas, point);
                    if (contains == true)
                        hits.Add(new Hit { graphic = gr, overlay = overlay, order = order, index = myIndex });
                }
            }
            var children = go.transform.Children;
            for (int i = 0; i < children.Count; i++)
                Walk(children[i].gameObject, point, canvas, overlay, order, inside, blocked, hits, ref index);
        }

        /// <summary>The rect's four corners mapped to the screen through its canvas; true when the point lies in that quad.</summary>
        internal static bool ScreenRectContains(RectTransform rt, Canvas canvas, Vector2 p)
        {
            var r = rt.rect;
            var m = rt.localToWorldMatrix;
            var q = new Vector2[4];
            q[0] = canvas.ToScreen(m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0)));
            q[1] = canvas.ToScreen(m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0)));
            q[2] = canvas.ToScreen(m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0)));
            q[3] = canvas.ToScreen(m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0)));
            float area = Cross(q[1] - q[0], q[2] - q[0]) + Cross(q[2] - q[0], q[3] - q[0]);
            if (Mathf.Abs(area) < 1e-6f) return false;
            bool pos = false, neg = false;
            for (int i = 0; i < 4; i++)
            {
                float cr = Cross(q[(i + 1) % 4] - q[i], p - q[i]);
                if (cr > 1e-4f) pos = true; else if (cr < -1e-4f) neg = true;
            }
            return !(pos && neg);
        }
        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        internal static Canvas CanvasOf(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>True when a CanvasGroup above the object stops raycasts from reaching it.</summary>
        internal static bool BlockedByGroup(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return true;
                    if (g.ignoreParentGroups) return false;
                }
            return false;
        }

        // ---- pointer delivery (StandaloneInputModule's ProcessMouseEvent)
        static void Process()
        {
            var es = EventSystem.current;
            if (es == null || !es.isActiveAndEnabled) return;
            var ped = Mouse(es);
            Vector2 pos = Input.mousePosition;
            // Only the left button is read here, while Unity's StandaloneInputModule also delivers
            // down, up, click and drag for the right and middle buttons.
            bool pressed = Input.GetMouseButtonDown(0), released = Input.GetMouseButtonUp(0), held = Input.GetMouseButton(0);
            bool moved = !s_HasPosition || pos != ped.position;
            ped.delta = s_HasPosition ? pos - ped.position : Vector2.zero;
            ped.position = pos;
            s_HasPosition = true;
            ped.scrollDelta = Input.mouseScrollDelta;
            ped.button = PointerEventData.InputButton.Left;
            ped.Reset();

            if (pressed || released || held || moved || ped.IsScrolling() || ped.pointerPress != null || ped.pointerDrag != null)
            {
                var results = Raycast(pos);
                var first = results.Count > 0 ? results[0] : default;
                ped.pointerCurrentRaycast = first;
                var over = first.gameObject;

                if (pressed) Press(es, ped, over, first);
                if (released) Release(ped, over);
                HandleEnterExit(ped, over);
                if (ped.pointerDrag != null && ped.IsPointerMoving())
                {
                    if (!ped.dragging && (!ped.useDragThreshold || (ped.pressPosition - pos).sqrMagnitude >= es.pixelDragThreshold * es.pixelDragThreshold))
                    {
                        ExecuteEvents.Execute(ped.pointerDrag, ped, ExecuteEvents.beginDragHandler);
                        ped.dragging = true;
                    }
                    if (ped.dragging)
                    {
                        if (ped.pointerPress != ped.pointerDrag)
                        {
                            ExecuteEvents.Execute(ped.pointerPress, ped, ExecuteEvents.pointerUpHandler);
                            ped.eligibleForClick = false;
                            ped.pointerPress = null;
                            ped.rawPointerPress = null;
                        }
                        ExecuteEvents.Execute(ped.pointerDrag, ped, ExecuteEvents.dragHandler);
                    }
                }
                if (ped.IsScrolling())
                    ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(over), ped, ExecuteEvents.scrollHandler);
            }

            var selected = es.currentSelectedGameObject;
            if (selected != null)
            {
                var data = new BaseEventData(es);
                ExecuteEvents.Execute(selected, data, ExecuteEvents.updateSelectedHandler);
                if (!data.used && es.currentSelectedGameObject != null)
                {
                    // Unity reads the Submit and Cancel input buttons and also sends move events
                    // from the navigation axes. This stub reads only the Return, keypad Enter and
                    // Escape keys, sends no move events and never checks whether navigation events
                    // are turned off.
                    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                        ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
                    else if (Input.GetKeyDown(KeyCode.Escape))
                        ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
                }
            }
        }

        static void Press(EventSystem es, PointerEventData ped, GameObject over, RaycastResult hit)
        {
            ped.eligibleForClick = true;
            ped.delta = Vector2.zero;
            ped.dragging = false;
            ped.useDragThreshold = true;
            ped.pressPosition = ped.position;
            ped.pointerPressRaycast = hit;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, ped);

            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            var newPressed = ExecuteEvents.ExecuteHierarchy(over, ped, ExecuteEvents.pointerDownHandler) ?? click;
            float time = Time.unscaledTime;
            ped.clickCount = newPressed == ped.lastPress && time - ped.clickTime < 0.3f ? ped.clickCount + 1 : 1;
            ped.clickTime = time;
            ped.pointerPress = newPressed;
            ped.rawPointerPress = over;
            ped.pointerClick = click;
            ped.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (ped.pointerDrag != null) ExecuteEvents.Execute(ped.pointerDrag, ped, ExecuteEvents.initializePotentialDrag);
        }

        static void Release(PointerEventData ped, GameObject over)
        {
            ExecuteEvents.Execute(ped.pointerPress, ped, ExecuteEvents.pointerUpHandler);
            var upHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (ped.pointerClick != null && ped.pointerClick == upHandler && ped.eligibleForClick)
                ExecuteEvents.Execute(ped.pointerClick, ped, ExecuteEvents.pointerClickHandler);
            else if (ped.pointerDrag != null && ped.dragging)
                ExecuteEvents.ExecuteHierarchy(over, ped, ExecuteEvents.dropHandler);
            ped.eligibleForClick = false;
            ped.pointerPress = null;
            ped.rawPointerPress = null;
            ped.pointerClick = null;
            if (ped.pointerDrag != null && ped.dragging) ExecuteEvents.Execute(ped.pointerDrag, ped, ExecuteEvents.endDragHandler);
            ped.dragging = false;
            ped.pointerDrag = null;
        }

        /// <summary>Exit to the objects no longer under the pointer, enter to the new ones (up to their common ancestor).</summary>
        internal static void HandleEnterExit(PointerEventData ped, GameObject target)
        {
            ped.hovered.RemoveAll(h => h == null);
            if (target == null || ped.pointerEnter == null)
            {
                foreach (var h in ped.hovered.ToArray()) ExecuteEvents.Execute(h, ped, ExecuteEvents.pointerExitHandler);
                ped.hovered.Clear();
                if (target == null) { ped.pointerEnter = null; return; }
            }
            if (ped.pointerEnter == target) return;
            GameObject common = null;
            if (ped.pointerEnter != null)
                for (var t = target.transform; t != null && common == null; t = t.parent)
                    if (ped.pointerEnter.transform.IsChildOf(t)) common = t.gameObject;
            if (ped.pointerEnter != null)
                for (var t = ped.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (common != null && common.transform == t) break;
                    ExecuteEvents.Execute(t.gameObject, ped, ExecuteEvents.pointerExitHandler);
                    ped.hovered.Remove(t.gameObject);
                }
            ped.pointerEnter = target;
            for (var t = target.transform; t != null && t.gameObject != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, ped, ExecuteEvents.pointerEnterHandler);
                if (!ped.hovered.Contains(t.gameObject)) ped.hovered.Add(t.gameObject);
            }
        }
    }

    /// <summary>The host's click: pointer enter, down, up and click delivered straight to the object (whatever
    /// covers it), each to the first handler up the hierarchy, at the object's screen position.</summary>
    public static class UIClick
    {
        /// <summary>False when the object is inactive, under a CanvasGroup that doesn't block raycasts, nothing handled
        /// the click, or the clicked Selectable is not interactable (it ignores the click, as in Unity).</summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || UIInput.BlockedByGroup(go)) return false;
            UIInput.Ensure();
            Canvas.ForceUpdateCanvases();
            var es = EventSystem.current;
            Vector2 pos = UIQuery.ScreenPosition(go);
            HostInput.MoveMouse(pos.x, pos.y);
            var hover = UIInput.Mouse(es);
            UIInput.HandleEnterExit(hover, go);
            if (!go.activeInHierarchy) return false;

            var hit = new RaycastResult { gameObject = go, screenPosition = pos, worldPosition = go.transform.position };
            var ped = new PointerEventData(es)
            {
                pointerId = PointerInputModule.kMouseLeftId, button = PointerEventData.InputButton.Left,
                position = pos, pressPosition = pos, pointerCurrentRaycast = hit, pointerPressRaycast = hit,
                pointerEnter = go, eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime,
            };
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, ped);
            var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            // Whether the target takes the click is decided before it runs (its handler may disable it).
            var targetSel = (clickTarget ?? ExecuteEvents.GetEventHandler<IPointerDownHandler>(go))?.GetComponent<Selectable>();
            bool interactable = targetSel == null || targetSel.IsInteractable();
            var down = ExecuteEvents.ExecuteHierarchy(go, ped, ExecuteEvents.pointerDownHandler);
            ped.pointerPress = down ?? clickTarget;
            ped.rawPointerPress = go;
            ped.pointerClick = clickTarget;
            var up = ExecuteEvents.ExecuteHierarchy(go, ped, ExecuteEvents.pointerUpHandler);
            var click = ExecuteEvents.ExecuteHierarchy(go, ped, ExecuteEvents.pointerClickHandler);
            ped.eligibleForClick = false;
            ped.pointerPress = null;
            var target = click ?? down ?? up;
            return target != null && interactable;
        }
    }

    /// <summary>Where objects stand on the screen, for the host's printout.</summary>
    public static class UIQuery
    {
        /// <summary>The centre of a UI object's rect on the screen (through its canvas); for other objects
        /// Camera.main's screen point of the position.</summary>
        public static Vector2 ScreenPosition(GameObject go)
        {
            if (go == null) return Vector2.zero;
            var canvas = UIInput.CanvasOf(go.transform);
            if (go.transform is RectTransform rt && canvas != null)
            {
                var c = rt.rect.center;
                return canvas.ToScreen(rt.TransformPoint(new Vector3(c.x, c.y, 0)));
            }
            var cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
        }
    }
}
