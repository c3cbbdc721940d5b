/*
 * Fills a row of rune slots as runes are collected on a level. OnChronicleRuneInit hides as many
 * slot blockers as the level has runes. Each collect event then picks a slot from the player's
 * rune count and puts the item's sprite there. Unless told not to, it also flies the inner image
 * from the event's x/y offset to zero while shrinking it. The dictionary and key list are built in
 * Start, while the handlers are hooked in Awake and unhooked in OnDestroy. Some collects on
 * specific levels also request tutorials.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RuneDock : MonoBehaviour
{
    /// <summary>
    /// Final uniform scale of the flying rune image once it settles in its slot; the scale tween
    /// runs from 1 down to this value.
    /// </summary>
    private static float ITEMS_SCALE_IN_SLOT = 0.6f;

    /// <summary>
    /// Maps each collected item name to the slot image object it was placed in; Dictionary.Add
    /// throws if the same name is collected twice.
    /// </summary>
    private Dictionary<string, GameObject> _RuneContainerList;
    /// <summary>
    /// Collected item names in the order their events arrived.
    /// </summary>
    private List<string> _runeKeysList;

    private GameObject _dock;
    private GameObject _runeContainer;
    /// <summary>
    /// Index of the next slot block handed out by GetNextSlotPosition; only that method advances
    /// it.
    /// </summary>
    private int runeCount;
    private Vector2 _basePos;

    [SerializeField]
    protected Image[] runeImage;

    [SerializeField] private UnityEngine.UI.Image[] slotBlock;

    private int totalRuneOnLevel;

    /// <summary>
    /// Shared gate for tutorial 32: the level-five tutorial request fires only once this reaches 2,
    /// and nothing in this class changes it.
    /// </summary>
    public static int tutor32 = 0;

    void Start()
    {
        _RuneContainerList = new Dictionary<string, GameObject>();
        _runeKeysList = new List<string>();

        _dock = gameObject;
        runeCount = 0;
    }

    /// <summary>
    /// Hides slot blockers from index num down to 0, so num 2 hides blocks 2, 1 and 0. The foreach
    /// only bounds the loop to slotBlock.Length steps, and num must be below that length. A
    /// negative num hides nothing.
    /// </summary>
    private void OpenRuneSlots(int num)
    {
        foreach (var unused in slotBlock)
        {
            if (num < 0)
                break;
            slotBlock[num].gameObject.SetActive(false);
            num--;
        }
    }

    private void Awake()
    {
        EventManager.OnChronicleRuneCollectEvent += OnChronicleRuneCollectEvent;
        EventManager.OnChronicleRuneInit += OnChronicleRuneInit;
    }

    /// <summary>
    /// Looks up the child Image under RuneSlotN; callers here pass slot numbers from 1 up.
    /// </summary>
    Transform GetRuneImage(int imageIndex)
    {
        Transform image = transform.Find("RuneSlot" + imageIndex + "/Image");
        return image.transform;
    }

    private void OnDestroy()
    {
        EventManager.OnChronicleRuneCollectEvent -= OnChronicleRuneCollectEvent;
        EventManager.OnChronicleRuneInit -= OnChronicleRuneInit;
    }

    /// <summary>
    /// Returns the local position of the next slot block and advances runeCount, so each call
    /// consumes one slot.
    /// </summary>
    public Vector3 GetNextSlotPosition()
    {
        Vector3 pos = slotBlock[runeCount].transform.localPosition;
        ++runeCount;
        return pos;
    }

    /// <summary>
    /// Acts only when the event carries ItemsInStonesTotal; a total of 3 opens slots 0 to 2, while
    /// a total of 0 opens none.
    /// </summary>
    private void OnChronicleRuneInit(EventData e)
    {
        if (e.Data.ContainsKey("ItemsInStonesTotal"))
        {
            int val = (int) e.Data["ItemsInStonesTotal"];
            totalRuneOnLevel = val;
            OpenRuneSlots(totalRuneOnLevel - 1);
        }
    }

    private void OnChronicleRuneCollectEvent(EventData e)
    {
        // The slot comes from the player's collected-rune count: a count of 1 gives RuneSlot1 and
        // 2 gives RuneSlot2, while a count of 0 is clamped and also gives RuneSlot1.
        int itemType = Singleton<GameManager>.Instance.Player.ChronicleRunesOnlvl.Count - 1;

        if (itemType < 0) itemType = 0;

        string name = (string) e.Data["itemName"];
        _runeContainer = GetRuneImage(itemType + 1).gameObject;
        _RuneContainerList.Add(name, _runeContainer);

        _runeKeysList.Add(name);

        var deltaRunePos = new Vector3((float) e.Data["x"], (float) e.Data["y"], 0);
        var destRunePos = new Vector3(0f, 0f, 0f);

        GameObject runeNode;
        runeNode = _RuneContainerList[name];

        // Hides the first Image found under the node at once, then cross-fades the node's own
        // Image back in over 0.2 seconds.
        runeNode.GetComponentInChildren<Image>().CrossFadeAlpha(0f, 0f, true);
        runeNode.GetComponent<Image>().CrossFadeAlpha(1f, 0.2f, true);

        Sprite runeSprite = Singleton<GameManager>.Instance.PrefabsCache.GetItemSprite(name);
        GameObject obstacleImage = HelperFunctions.GetChildGameObject(runeNode, "Image");

        _runeContainer.GetComponent<RectTransform>().anchoredPosition3D = deltaRunePos;
        Image currentImage = _runeContainer.GetComponent<Image>();
        currentImage.sprite = runeSprite;
        // Zero color alpha keeps the placed sprite invisible until the fly tween completes or the
        // NoAnim branch sets it white.
        Color color = currentImage.color;
        color.a = 0f;
        currentImage.color = color;
        currentImage.SetNativeSize();

        if (!e.Data.ContainsKey("NoAnim"))
        {
            // Scale and move tweens share duration and delay, so the image shrinks while it flies
            // from the event offset to zero.
            LeanTween.value(obstacleImage, 1f, ITEMS_SCALE_IN_SLOT, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((float val) =>
                {
                    obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1f);
                });
            LeanTween.value(obstacleImage, deltaRunePos, destRunePos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((Vector3 val) =>
                {
                    obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val;
                })
                .setOnComplete(() =>
                {
                    // Reveals the slot sprite only after the flight ends; with the compass upgrade
                    // it also stops the compass arrow spin.
                    currentImage.color = Color.white;

                    if (Singleton<GameManager>.Instance.Player.UpgradeCompass)
                    {
                        EventData tempEvent = new EventData("OnCompasArrowSpin");
                        tempEvent.Data["spin"] = false;
                        Singleton<GameManager>.Instance.EventManager.CallOnCompasArrowSpin(tempEvent);
                    }
                });

            // Level five needs tutorial 32 unseen and tutor32 at least 2. If that holds but the
            // Side-quest-1 dialog hasn't been shown, nothing is requested and the tutorial 41
            // branch is skipped too.
            if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE && 
                !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_32) && tutor32 >= 2)
            {
                if (Singleton<GameManager>.Instance.Player.IsDialogShowed("Side-quest-1"))
                {
                    LeanTween.delayedCall(3f,
                        () =>
                        {
                            var tempEvent = new EventData("OnTutorialNeededEvent");
                            tempEvent.Data["id"] = TutorialConsts.TUTORIAL_32;
                            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(tempEvent);
                        });
                }
            }
            else if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_41) &&
                     Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.THREE &&
                     Singleton<GameManager>.Instance.Player.TotalRunesOnLevel > 1)
            {
                ShowTutor41();
            }
        }
        else
        {
            // NoAnim snaps straight to the final scale, position and full color.
            obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(ITEMS_SCALE_IN_SLOT, ITEMS_SCALE_IN_SLOT,
                1f);
            obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = destRunePos;
            currentImage.color = Color.white;
        }
    }

    /// <summary>
    /// Requests tutorial 41 and chains tutorial 23 from its close callback, pointing it at the jump
    /// meter image; that lookup happens when tutorial 41 closes, not now.
    /// </summary>
    void ShowTutor41()
    {
        var tempEvent = new EventData("OnTutorialNeededEvent");
        tempEvent.Data["id"] = TutorialConsts.TUTORIAL_41;
        tempEvent.Data["closeCallback"] = new UnityAction(() =>
        {
            var nextEvent = new EventData("OnTutorialNeededEvent");
            nextEvent.Data["id"] = TutorialConsts.TUTORIAL_23;
            GameObject image =
                Singleton<GameManager>.Instance.GameFlow.GetUICreator().CurrentCanvas.transform
                .Find("match_3_main_menu/JumpMeter/JumpMeterBorder/Image").gameObject;
            nextEvent.Data["obj"] = image;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(nextEvent);
        });
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(tempEvent);
    }
}
