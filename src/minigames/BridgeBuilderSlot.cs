/*
 * Holds one grid cell of the bridge builder: its chip object, the chip's type and the backboard
 * image, with the RectTransform and Image looked up on first use and cached. The controller calls
 * NotCorrect or ChangeSprite after judging a selection. ChangeSprite rolls a new chip through the
 * controller found in Start and reveals the board if it was hidden.
 */
using UnityEngine.UI;
using UnityEngine;


namespace minigames
{
    public class BridgeBuilderSlot:MonoBehaviour
    {
        public GameObject chip;
        private Image _boardImage;
        public int chiptype;
        private RectTransform _recttransform;
        /// <summary>
        /// Fetched on first access and cached; the setter replaces the cached value.
        /// </summary>
        public RectTransform rectTransform {
        get {
                if(_recttransform == null)
                {
                    _recttransform = gameObject.GetComponent<RectTransform>();
                }
                return _recttransform;
            }
        set {
                _recttransform = value;
            }
        }
        public Rect _slotRect
        {
            get
            {
                return rectTransform.rect;
            }
        }

        public Image boardImage
        {
            get
            {
                if (_boardImage == null)
                {
                    _boardImage = gameObject.GetComponent<Image>();
                }
                return _boardImage;
            }
            set
            {
                _boardImage = value;
            }
        }

        private BridgeBuilderMinigame _mainController;
        private BridgeBuilderMinigame mainController {
            get {
                if(_mainController == null)
                {
                    // Looks for a child named "BridgeBuilderMinigame" two levels up, which is a
                    // different path and name from the lookup Start uses.
                    _mainController = transform.parent.parent.Find("BridgeBuilderMinigame").GetComponent<BridgeBuilderMinigame>();
                }
                return _mainController;
            }
        set {
                _mainController = value;
            }
        }

        void Start()
        {
            // Fills the field directly from an object named "BridgeBuilderminigame(Clone)" three
            // levels up; GenerateNewChip reads this field rather than the property.
            _mainController = transform.parent.parent.parent.Find("BridgeBuilderminigame(Clone)").GetComponent<BridgeBuilderMinigame>();
        }

        private void GenerateNewChip()
        {
            chiptype = _mainController.RandomChip();
            chip.GetComponent<Image>().sprite = _mainController.items[chiptype];
            chip.GetComponent<Image>().SetNativeSize();
            // The chip starts at zero scale and is turned a further 40 degrees relative to its
            // current rotation, then fades in; ChangeSprite scales it back to full size.
            chip.transform.localScale = Vector3.zero;
            chip.transform.Rotate(new Vector3(0, 0, 40));
            Helpers.FadeInImage(chip, chip.GetComponent<Image>(), 0.2f, true);
        }

        private void ChipRotation(Vector3 angle)
        {
            LeanTween.rotate(chip, angle, 0.2f);
        }

        public void NotCorrect()
        {
            // Swings the chip to -40 degrees and back twice, then settles it at zero rotation.
            LeanTween.rotateZ(chip, -40, 0.2f).setLoopPingPong().setLoopCount(2).setOnComplete(() => {
                ChipRotation(Vector3.zero);
            });
        }

        public void ChangeSprite()
        {
            // The chip fades out first, and the new chip is rolled only when that fade completes;
            // it then grows to full size over 0.8 seconds while wobbling.
            Helpers.FadeOutImage(chip, chip.GetComponent<Image>(), 0.2f, false).setOnComplete(() => {
                GenerateNewChip();
                LeanTween.scale(chip, Vector3.one, 0.8f);
                LeanTween.rotateZ(chip, -40, 0.2f).setLoopPingPong().setLoopCount(5).setOnComplete(() => {
                    ChipRotation(Vector3.zero);
                });
            });
            // Starting at alpha 0 makes the newly shown board fade in. Nothing here disables it
            // again, and enabled boards are what the controller's win check counts.
            if (!boardImage.IsActive())
            {
                boardImage.enabled = true;
                _boardImage.color = new Vector4(_boardImage.color.r, _boardImage.color.g, _boardImage.color.b, 0);
                Helpers.FadeInImage(gameObject, _boardImage, 0.4f, true);
            }

        }

    }
}
