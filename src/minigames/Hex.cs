/*
 * Makes a UI tile draggable so the player can swap it with another tile. A MoveWaterController
 * holds the shared drag state in selectedHex, overHex and interactable. PointerDown picks this
 * tile and turns off its raycasts so the tiles underneath still get PointerEnter and PointerExit,
 * and Update then keeps it under the pointer. Hovering another tile makes that tile overHex. On
 * release, EndDrag either exchanges the two tiles' places in controller.level.hexes and tweens
 * them there, or tweens the dragged tile home. The controller field is dereferenced without a
 * check, so it must be set before any pointer callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace minigames
{
    public class Hex : MonoBehaviour
    {
        public Hex connected;
        public Vector3 startPos;
        /// <summary>
        /// True while this tile follows the pointer; PointerDown sets it and EndDrag clears it.
        /// </summary>
        public bool attach;
        public bool empty = true;
        public bool locked;
        /// <summary>
        /// Time.time of the last accepted press, compared in PointerUp.
        /// </summary>
        private float pointerDownTime;
        RectTransform rectTransform;
        Image hexImage;
        Image highLight;
        /// <summary>
        /// Hierarchy order to return to after a drag; Awake sets it, and Swap and EndDrag exchange
        /// it along with the slot.
        /// </summary>
        private int siblingIndex = -1;
        /// <summary>
        /// Position of this tile in controller.level.hexes; Swap and EndDrag keep it in step with
        /// that array.
        /// </summary>
        public int index = -1;

        [SerializeField]
        private Vector2 _fingerOffset;

        /// <summary>
        /// Bounds for the absolute local x and y while dragging; see ClampPos.
        /// </summary>
        const float MAX_X = 640;
        const float MAX_Y = 330;

        Vector3 new_pos;
        [HideInInspector]
        public UnityEngine.UI.Image waterNode;
        [HideInInspector]
        public MoveWaterController controller;

        void Awake()
        {
            // Overrides any value serialized into _fingerOffset, so the tile always sits 0.55
            // world units above the pointer.
            _fingerOffset = new Vector2(0f, 0.55f);
            hexImage = GetComponent<Image>();
            // Only direct children are visited; a child named Highlight becomes highLight and one
            // named Water becomes waterNode, and either stays null if no such child exists.
            foreach (Transform child in transform)
            {
                if (child.gameObject.name == "Highlight")
                {
                    highLight = child.GetComponent<Image>();
                }
                else if (child.gameObject.name == "Water")
                {
                    waterNode = child.GetComponent<Image>();

                }
            }
            rectTransform = GetComponent<RectTransform>();
            // startPos is the world position the tile flies back to when a drag ends without a
            // target.
            startPos = gameObject.transform.position;
            siblingIndex = rectTransform.GetSiblingIndex();
        }

        public void PointerEnter()
        {
            // Only a tile other than the dragged one can become the hover target, and only while
            // no target is held, so a second tile entered before the first is exited is ignored.
            if (controller.selectedHex != null && controller.overHex == null && controller.selectedHex != this)
            {
                if (controller.interactable && !locked)
                {
                    controller.overHex = this;
                    controller.overHex.startPos = transform.position;
                    controller.overHex.highLight.enabled = true;
                }
            }
        }

        public void PointerDown()
        {
            // Taken together, the conditions come down to ignoring the press when the controller
            // is not interactable or this tile is locked.
            if (!controller.interactable || (controller.selectedHex != null && !controller.interactable) || (controller.overHex != null && !controller.interactable) || locked)
                return;
            controller.selectedHex = this;
            controller.selectedHex.startPos = transform.position;
            // With raycasts off, the dragged tile no longer blocks the pointer, so tiles
            // underneath can receive PointerEnter and PointerExit.
            hexImage.raycastTarget = false;
            attach = true;
            pointerDownTime = Time.time;
        }

        public void PointerUp()
        {
            if (locked)
                return;
            float curTime = Time.time;
            float diff = curTime - pointerDownTime;
            // A release counts only when the press lasted at least 0.15 s: pressed at 3.00 and
            // released at 3.10 gives 0.10, so EndDrag is not called here and attach stays set.
            if (!(diff < 0.15f))
            {
                if (attach)
                {
                    EndDrag();
                }
            }

        }

        public void PointerExit()
        {
            // Clears the hover target when any non-dragged tile is exited, not only the one stored
            // in overHex.
            if (controller.selectedHex != null && controller.interactable && controller.selectedHex != this)
            {
                if (!locked)
                {
                    if (controller.overHex != null)
                    {
                        controller.overHex.highLight.enabled = false;
                        controller.overHex = null;
                    }
                }
            }
        }
        /// <summary>
        /// Exchanges this tile and second at once, without tweens: each takes the other's startPos,
        /// index and siblingIndex, and the two array entries swap. For index 1 and second.index 4,
        /// hexes[1] becomes second, this.index becomes 4, hexes[4] becomes this and second.index
        /// becomes 1. Only the stored siblingIndex values change, not the live hierarchy order.
        /// </summary>
        public void Swap(Hex second)
        {
            int itemID = index;

            Hex tempItem1 = this;
            // Second is moved to this tile's current position, not to its startPos.
            Vector3 item2newpos = base.transform.position;
            Vector3 item1newpos = startPos;

            int item2siblingIndex = siblingIndex;

            rectTransform.position = second.startPos;

            controller.level.hexes[index] = controller.level.hexes[second.index];
            index = second.index;
            siblingIndex = second.siblingIndex;
            startPos = second.startPos;

            second.rectTransform.position = item2newpos;
            controller.level.hexes[second.index] = tempItem1;
            second.index = itemID;
            second.startPos = item1newpos;
            second.siblingIndex = item2siblingIndex;
        }

        /// <summary>
        /// Blocks input until a tween callback sets interactable back to true, then either swaps
        /// with the hover target or sends the tile home.
        /// </summary>
        public void EndDrag()
        {
            if (locked)
                return;
            controller.interactable = false;
            if (controller.selectedHex != null && controller.overHex != null)
            {
                controller.overHex.highLight.enabled = false;
                int item1ID = controller.overHex.index;
                Vector3 item2newpos = controller.overHex.transform.position;
                Vector3 item1newpos = controller.overHex.startPos;
                int item1siblingIndex = controller.overHex.siblingIndex;
                // Puts the target just below the dragged tile, which Update keeps at childCount -
                // 2; with 10 children the dragged tile sits at 8 and the target at 7.
                controller.overHex.rectTransform.SetSiblingIndex(gameObject.transform.parent.childCount - 3);

                var _items1 = controller.overHex;
                // The array entries and indices are swapped before the tweens start, so
                // CheckAnswer below already sees the new order. With the selected tile at 2 and
                // the target at 5: hexes[5] becomes the selected tile, the target takes index 2,
                // hexes[2] becomes the target and the selected tile takes 5.
                controller.level.hexes[controller.overHex.index] = controller.level.hexes[controller.selectedHex.index];
                controller.overHex.index = controller.selectedHex.index;

                LeanTween.move(controller.overHex.gameObject,
                        controller.selectedHex.startPos,
                        MoveWaterController.flyTime).setOnComplete(
                            () =>
                            {
                                // This callback reads controller.selectedHex when it runs, not
                                // when the tween starts; the second tween's callback is the one
                                // that sets that field to null.
                                controller.overHex.siblingIndex = controller.selectedHex.siblingIndex;
                                controller.overHex.rectTransform.SetSiblingIndex(controller.overHex.siblingIndex);
                                controller.overHex.startPos = controller.selectedHex.startPos;
                                controller.overHex = null;
                            }
                        );

                controller.level.hexes[controller.selectedHex.index] = _items1;
                controller.selectedHex.index = item1ID;

                LeanTween.move(controller.selectedHex.gameObject,
                        item2newpos,
                        MoveWaterController.flyTime).setOnComplete(
                            () =>
                            {
                                controller.selectedHex.siblingIndex = item1siblingIndex;
                                controller.selectedHex.rectTransform.SetSiblingIndex(item1siblingIndex);
                                // After a successful swap, only this callback re-enables input.
                                controller.interactable = true;
                                controller.selectedHex.startPos = item1newpos;
                                controller.selectedHex = null;
                            }
                        );
                controller.CheckAnswer();
            }
            else
            {
                // With no target, the tile flies back to startPos and input is re-enabled when it
                // lands.
                LeanTween.move(gameObject,
                        this.startPos,
                        MoveWaterController.flyTime).setOnComplete(
                            () =>
                            {
                                rectTransform.SetSiblingIndex(siblingIndex);
                                controller.interactable = true;
                                controller.selectedHex = null;
                            }
                        );
            }
            // These run right away, before either tween finishes, so the tile takes raycasts again
            // at once.
            hexImage.raycastTarget = true;
            attach = false;
        }
        void Update()
        {

            if (attach)
            {
                
                // The pointer's screen position is converted through the UI camera and cut to a
                // Vector2, so the tile is placed at world z 0.
                Vector2 newPos = (Vector2)GameManager.Instance.GameFlow.GetUICamera().ScreenToWorldPoint(Input.mousePosition);

                gameObject.transform.position = (Vector3)(newPos + _fingerOffset);

                // The local position is clamped only when either axis leaves its bound.
                if (Mathf.Abs(gameObject.transform.localPosition.x) > MAX_X
                    || Mathf.Abs(gameObject.transform.localPosition.y) > MAX_Y)
                {
                    ClampPos(gameObject.transform.localPosition);
                }
                // Keeps the dragged tile drawn above all but the last child; with 12 children it
                // goes to index 10.
                rectTransform.SetSiblingIndex(gameObject.transform.parent.childCount - 2);
            }

        }



        /// <summary>
        /// Clamps x to ±640 and y to ±330 and keeps z: a local position of (700, -400) becomes
        /// (640, -330).
        /// </summary>
        void ClampPos(Vector3 pos)
        {
            gameObject.transform.localPosition = new Vector3(
                                                              Mathf.Clamp(pos.x,-MAX_X, MAX_X)
                                                            , Mathf.Clamp(pos.y, -MAX_Y, MAX_Y)
                                                            , gameObject.transform.localPosition.z
                                                            );
        }

    }
}
