/*
 * Sets up one rule tile of a logic board from a CastleRuleData record, showing up to three item
 * sprites, up to two relation symbols, a checkmark, and placing the tile on the board. Pointer
 * down, up and exit on the tile are reported to the grandparent transform by message, so that
 * object must handle "OnRuleEnter" and "OnRuleExit". The parent code calls InitRule first, then
 * Highlight, Unhighlight, Check and Uncheck as play goes on. The Change* methods step an item or
 * symbol to its next value and redraw it at once, for editing a rule in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace minigames {
  public class CastleRule : MonoBehaviour {
    /// <summary>
    /// Number of distinct item ids; the ChangeItemType* methods wrap around at this value, so the
    /// item sprite list needs at least this many entries.
    /// </summary>
    public const int ITEMS_AMOUNT = 14;
    private const float HIGHLIGHT_ALPHA = 0.5f;
    private const float HIGHLIGHT_TIME = 0.2f;

    // inspector
    public ERuleShape RuleShape;
    public GameObject AGameObject;
    public RectTransform ATransform;
    public List<Image> ItemsImages;
    public List<Image> SymbolsImages;
    public CanvasGroup AGroup;

    [HideInInspector] public bool IsHighlighted;
    [HideInInspector] public bool IsSolved;

    public GameObject Checkmark;

    [HideInInspector] public int Item_A;
    [HideInInspector] public int Item_B;
    [HideInInspector] public int Item_C;

    [HideInInspector] public ERuleType RuleType_A;
    [HideInInspector] public ERuleType RuleType_B;

    /// <summary>
    /// Created in InitTriggers; the pointer callbacks depend on it.
    /// </summary>
    protected EventTrigger _eventTrigger;

    /// <summary>
    /// Set on pointer down and cleared on up or exit; not read within this class.
    /// </summary>
    protected bool _down;

    // Start is called before the first frame update
    void Start() {
      InitTriggers();

      _down = false;
    }

    #region EVENT HANDLERS

    public void InitTriggers() {
      // If AddComponent yields nothing, an EventTrigger already on the object is used instead.
      _eventTrigger = gameObject.AddComponent<EventTrigger>();

      if (!_eventTrigger) {
        _eventTrigger = transform.GetComponent<EventTrigger>();
      }

      if (_eventTrigger.triggers == null) {
        _eventTrigger.triggers = new List<EventTrigger.Entry>();
      }

      // Down reports entering the rule. Up and exit both report leaving it, so dragging off the
      // tile ends the press just as releasing does.
      AddEventTrigger(OnDownSelector, EventTriggerType.PointerDown);
      AddEventTrigger(OnUpSelector, EventTriggerType.PointerUp);
      AddEventTrigger(OnExitSelector, EventTriggerType.PointerExit);
    }

    private void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType) {

      EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
      trigger.AddListener((eventData) => { action.Invoke(eventData); });

      EventTrigger.Entry entry = new EventTrigger.Entry();
      entry.callback = trigger;
      entry.eventID = triggerType;

      _eventTrigger.triggers.Add(entry);
    }

    private void OnDownSelector(BaseEventData beventData) {
      // Pointer input is ignored while the board is in editor mode.
      if (CastleBoard.IS_EDITOR_MODE) return;
      // Only the press checks whether the component is enabled, so a release is still reported
      // after it has been disabled.
      if (!enabled) return;

      _down = true;
      // RequireReceiver makes Unity log an error if the grandparent has no OnRuleEnter method.
      transform.parent.parent.SendMessage("OnRuleEnter", this, SendMessageOptions.RequireReceiver);
    }

    private void OnUpSelector(BaseEventData beventData) {
      if (CastleBoard.IS_EDITOR_MODE) return;

      _down = false;
      transform.parent.parent.SendMessage("OnRuleExit", this, SendMessageOptions.RequireReceiver);
    }

    private void OnExitSelector(BaseEventData beventData) {
      if (CastleBoard.IS_EDITOR_MODE) return;

      _down = false;
      transform.parent.parent.SendMessage("OnRuleExit", this, SendMessageOptions.RequireReceiver);
    }
    #endregion

    public void InitRule(CastleRuleData ruleData, List<Sprite> itemsSprites, List<Sprite> symbolsSprites) {
      // Resets fade and solved state so a reused tile starts out opaque and unchecked.
      UnhighlightForce();
      Uncheck();

      // items ids
      Item_A = ruleData.Item_A;
      Item_B = ruleData.Item_B;
      Item_C = ruleData.Item_C;

      // items sprites
      InitItemImage(ruleData.Item_A, itemsSprites, 0);
      InitItemImage(ruleData.Item_B, itemsSprites, 1);
      InitItemImage(ruleData.Item_C, itemsSprites, 2);

      RuleType_A = ruleData.RuleType_A;
      RuleType_B = ruleData.RuleType_B;

      InitRuleSymbol(ruleData.RuleType_A, symbolsSprites, 0);
      InitRuleSymbol(ruleData.RuleType_B, symbolsSprites, 1);

      ATransform.anchoredPosition = new Vector3(ruleData.X, ruleData.Y, 0);
      // Moves the tile to the end of its siblings, so it draws above earlier tiles.
      ATransform.SetAsLastSibling();
    }

    private void InitItemImage(int itemId, List<Sprite> itemsSprites, int place) {
      // Shapes with fewer image slots skip the missing places, so a two-item rule ignores Item_C's
      // sprite.
      if (ItemsImages.Count > place) {
        ItemsImages[place].sprite = itemsSprites[itemId];
        ItemsImages[place].SetNativeSize();
      }
    }

    private void InitRuleSymbol(ERuleType ruleType, List<Sprite> symbolsSprites, int place) {
      if (SymbolsImages.Count > place) {
        // The enum's integer value is used directly as the index into the symbol sprites.
        SymbolsImages[place].sprite = symbolsSprites[(int)ruleType];
        SymbolsImages[place].SetNativeSize();
      }
    }

    public void Highlight() {
      LeanTween.cancel(AGameObject);
      // Duration scales with the current alpha: fading from 1 takes 0.2 s, while starting from
      // 0.75, partway through an unhighlight, takes 0.15 s, so the fade speed stays the same.
      LeanTween.value(AGameObject, AGroup.alpha, HIGHLIGHT_ALPHA, HIGHLIGHT_TIME * AGroup.alpha)
            .setOnUpdate((float val) => { AGroup.alpha = val; });
    }

    private void UnhighlightForce() {
      LeanTween.cancel(AGameObject);
      AGroup.alpha = 1f;
    }

    public void Unhighlight() {
      LeanTween.cancel(AGameObject);
      // Duration scales with the remaining distance to 1: from 0.5 it is 0.2 * 0.5 = 0.1 s.
      LeanTween.value(AGameObject, AGroup.alpha, 1f, HIGHLIGHT_TIME * (1f - AGroup.alpha))
            .setOnUpdate((float val) => { AGroup.alpha = val; });
    }

    public void Uncheck() {
      IsSolved = false;
      Checkmark.SetActive(false);
    }

    public void Check() {
      IsSolved = true;
      Checkmark.SetActive(true);
    }

    public void ChangeRuleTypeA(List<Sprite> symbolsSprites) {
      // Horizontal shapes cycle Left1 → Left2 → LeftHZ → NotSameRow → Left1, and a rule that
      // starts at None enters the cycle at Left2.
      if (RuleShape == ERuleShape.CRSH_Horizontal_2 || RuleShape == ERuleShape.CRSH_Horizontal_3 || RuleShape == ERuleShape.CRSH_Hor_Vert) {
        if (RuleType_A == ERuleType.CR_None) RuleType_A = ERuleType.CR_Left2;
        else if (RuleType_A == ERuleType.CR_Left1) RuleType_A = ERuleType.CR_Left2;
        else if (RuleType_A == ERuleType.CR_Left2) RuleType_A = ERuleType.CR_LeftHZ;
        else if (RuleType_A == ERuleType.CR_LeftHZ) RuleType_A = ERuleType.CR_NotSameRow;
        else if (RuleType_A == ERuleType.CR_NotSameRow) RuleType_A = ERuleType.CR_Left1;

        InitRuleSymbol(RuleType_A, symbolsSprites, 0);
      } else if (RuleShape == ERuleShape.CRSH_Vertical_2 || RuleShape == ERuleShape.CRSH_Vertical_3 || RuleShape == ERuleShape.CRSH_Vert_Hor) {
        // Vertical shapes cycle Above1 → Above2 → AboveHZ → NotSameColumn → Above1.
        if (RuleType_A == ERuleType.CR_Above1) RuleType_A = ERuleType.CR_Above2;
        else if (RuleType_A == ERuleType.CR_Above2) RuleType_A = ERuleType.CR_AboveHZ;
        else if (RuleType_A == ERuleType.CR_AboveHZ) RuleType_A = ERuleType.CR_NotSameColumn;
        else if (RuleType_A == ERuleType.CR_NotSameColumn) RuleType_A = ERuleType.CR_Above1;

        InitRuleSymbol(RuleType_A, symbolsSprites, 0);
      }
    }

    public void ChangeRuleTypeB(List<Sprite> symbolsSprites) {
      // The second symbol follows the orientation of the second pair: horizontal for Horizontal_3
      // and Vert_Hor, vertical for Vertical_3 and Hor_Vert.
      if (RuleShape == ERuleShape.CRSH_Horizontal_3 || RuleShape == ERuleShape.CRSH_Vert_Hor) {
        if (RuleType_B == ERuleType.CR_None) RuleType_B = ERuleType.CR_Left2;
        else if (RuleType_B == ERuleType.CR_Left1) RuleType_B = ERuleType.CR_Left2;
        else if (RuleType_B == ERuleType.CR_Left2) RuleType_B = ERuleType.CR_LeftHZ;
        else if (RuleType_B == ERuleType.CR_LeftHZ) RuleType_B = ERuleType.CR_NotSameRow;
        else if (RuleType_B == ERuleType.CR_NotSameRow) RuleType_B = ERuleType.CR_Left1;

        InitRuleSymbol(RuleType_B, symbolsSprites, 1);
      } else if (RuleShape == ERuleShape.CRSH_Vertical_3 || RuleShape == ERuleShape.CRSH_Hor_Vert) {
        if (RuleType_B == ERuleType.CR_Above1) RuleType_B = ERuleType.CR_Above2;
        else if (RuleType_B == ERuleType.CR_Above2) RuleType_B = ERuleType.CR_AboveHZ;
        else if (RuleType_B == ERuleType.CR_AboveHZ) RuleType_B = ERuleType.CR_NotSameColumn;
        else if (RuleType_B == ERuleType.CR_NotSameColumn) RuleType_B = ERuleType.CR_Above1;

        InitRuleSymbol(RuleType_B, symbolsSprites, 1);
      }
    }

    public void ChangeItemTypeA(List<Sprite> itemsSprites) {
      Item_A++;
      // Example: an item id of 13 steps to 14, which equals ITEMS_AMOUNT, and wraps to 0.
      if (Item_A >= ITEMS_AMOUNT) Item_A = 0;

      InitItemImage(Item_A, itemsSprites, 0);
    }

    public void ChangeItemTypeB(List<Sprite> itemsSprites) {
      Item_B++;
      if (Item_B >= ITEMS_AMOUNT) Item_B = 0;

      InitItemImage(Item_B, itemsSprites, 1);
    }

    public void ChangeItemTypeC(List<Sprite> itemsSprites) {
      Item_C++;
      if (Item_C >= ITEMS_AMOUNT) Item_C = 0;

      InitItemImage(Item_C, itemsSprites, 2);
    }
  }
}
