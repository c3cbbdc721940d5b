/*
 * The selection net of the bridge builder: the rectangle the player drags over the chips. The
 * board keeps the selection in netRect (in the slots' anchored coordinates, from the slot where
 * the drag started) and shows it by sizing the net's RectTransform.
 */
using UnityEngine;

namespace minigames
{
    public class BridgeBuilderSelector : MonoBehaviour
    {
        public RectTransform net;

        [HideInInspector]
        public Rect netRect;

        [HideInInspector]
        public Vector2 startPosition;

        public Rect _netRect
        {
            get { return netRect; }
        }
    }
}
