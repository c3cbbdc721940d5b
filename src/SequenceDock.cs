/*
 * Runs a side dock that shows five random chip types, which the player must match in order by
 * swapping, and pays a random resource pot for each finished run. Start builds hidden chip objects
 * for their sprites, the five slots and one progress lamp per allowed run, then InitSequence rolls
 * the targets. Each swap event reaches OnMatch. A correct chip advances Activated, a wrong one
 * resets it, and the fifth hit rewards the player, calls SequenceMatch and rolls a new run.
 * SequenceLength counts finished runs and blocks all matching once it reaches SEQUENCE_LENGTH.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SequenceDock : MonoBehaviour {
    private const float SLOTS_DX = 58f;
    /// <summary>
    /// Spacing between progress lamps. Start sets it to 59 for five lamps or 50 for six, so the top
    /// lamp sits at 236 or 250 and the column keeps a similar height.
    /// </summary>
    private float SEQUENCE_LENGTH_DX = 0f;
    private const float SLOTS_UP = 150f;
    /// <summary>
    /// Number of runs, and of lamps, allowed in this level: 5, or 6 when the player has Sequencer.
    /// </summary>
    private int SEQUENCE_LENGTH = 0;
    /// <summary>
    /// Count of runs finished so far. It is also the index of the next lamp that SequenceMatch
    /// lights.
    /// </summary>
    public int SequenceLength;
    public List<GameObject> Slots { get; set; }
    public List<GameObject> SlotLight { get; set; }
    public List<Int32> Sequence { get; set; }
    /// <summary>
    /// Index into Sequence of the next chip type expected. It equals Slots.Count while a finished
    /// run waits for InitSequence.
    /// </summary>
    public Int32 Activated { get; set; }
    private int SLOTS_COUNT = 5;

    public Transform SlotsPlace;
    public GameObject SequenceSlotPrefab;
    public GameObject SlotLightPrefab;
    public TextMeshProUGUI SequenceCompleteText;
    public List<AudioClip> MatchSounds;
    public GameObject ResourcePot;

    private List<GameObject> _chipsSprites;
    private GameObject _resourcePotPrefab;
    private long _movesCounter;

    private MatchManager matchManager;
    /// <summary>
    /// Looked up once with FindObjectOfType and cached. Later reads reuse the stored reference.
    /// </summary>
    public MatchManager _matchManager {
        get {
            if(matchManager == null) {
                matchManager = GameObject.FindObjectOfType<MatchManager>();
            }
            return matchManager;
        }
        set => matchManager = value;
    }

    private bool bonusGoal = false;
    private bool bonusGoal3Sequence = false;
    private int bonusGoalCount = 0;

    /// <summary>
    /// Runs completed since the last broken chain. OnMatch resets it to zero when a wrong match
    /// cuts off a partly matched run.
    /// </summary>
    private int countofmatches = 0;

    /// <summary>
    /// Subscribed in Awake and removed in OnDestroy so the static events never call back into a
    /// destroyed dock.
    /// </summary>
    private void Awake() {
        EventManager.OnMatchSwapEvent += OnMatchEvent;
        EventManager.OnSendBonusGoal += OnSendBonusGoal;
    }

    private void OnDestroy() {
        EventManager.OnMatchSwapEvent -= OnMatchEvent;
        EventManager.OnSendBonusGoal -= OnSendBonusGoal;
    }

    private void Start() {
        if(!Singleton<GameManager>.Instance.Player.Sequencer) {
            SEQUENCE_LENGTH = 5;
            SEQUENCE_LENGTH_DX = 59f;
        }
        else {
            SEQUENCE_LENGTH = 6;
            SEQUENCE_LENGTH_DX = 50;
        }
        // One hidden chip object per chip type is kept only to borrow its sprite. Index chipType -
        // 1 gives the sprite for that chip type.
        _chipsSprites = new List<GameObject>();
        for(int chipIndex = 1; chipIndex <= MatchConsts.MaxChipsCount; chipIndex++) {
            int chipTypeIndex = Singleton<GameManager>.Instance.Player.ChipUpgrades[chipIndex - 1];

            GameObject chipObject = MatchAnimFabrik.InstantiateChipObject(chipIndex, gameObject);
            chipObject.transform.SetParent(gameObject.transform);
            chipObject.SetActive(false);
            _chipsSprites.Add(chipObject);
        }
        
        _movesCounter = 0;
        bonusGoalCount = 0;
        countofmatches = 0;

        _resourcePotPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject)) as GameObject;

        Slots = new List<GameObject>();
        // Built from the last index down, so Slots[0] sits highest (y = 4 * 58 = 232) and Slots[4]
        // sits at y = 0. Every slot starts SLOTS_UP to the right of its resting place until
        // InitSequence slides it in.
        for (int i = SLOTS_COUNT - 1; i >= 0; i--)
        {
            GameObject slot = GameObject.Instantiate(SequenceSlotPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            slot.transform.SetParent(SlotsPlace, false);
            slot.transform.localPosition = new Vector3(SLOTS_UP, i * SLOTS_DX, 0);
            slot.gameObject.name = i.ToString();
            Slots.Add(slot);
        }

        SlotLight = new List<GameObject>();
        // Same reverse order for the lamps, so SlotLight[0] is the top lamp and is lit first.
        for (int i = SEQUENCE_LENGTH - 1; i >= 0; i--)
        {
            GameObject slot = GameObject.Instantiate(SlotLightPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            slot.transform.SetParent(SlotsPlace, false);
            slot.transform.localPosition = new Vector3(0, i * SEQUENCE_LENGTH_DX, 0);
            slot.gameObject.name = i.ToString();
            SlotLight.Add(slot);
        }

        Sequence = new List<int>();
        // Hides the completion text instantly; it fades in only when a run completes.
        SequenceCompleteText.CrossFadeAlpha(0, 0, false);

        // With false, only the glow fade is instant; the slide-in tween still plays.
        InitSequence(false);
        ReInit();
    }

    /// <summary>
    /// Rolls a type from 1 to MaxChipsCount for each slot (Range excludes its upper bound), sets
    /// the slot icon and clears its glow. It then slides slot i left by SLOTS_UP after a delay of i
    /// * 0.2 s. It pairs with UpMove, which moves the slots right by the same amount, so the two
    /// keep the column in place.
    /// </summary>
    private void InitSequence(bool animated = true) {
        Sequence.Clear();
        float delay = 0;
        for(int i = 0; i < Slots.Count; i++) {
            int seqType = UnityEngine.Random.Range(1, MatchConsts.MaxChipsCount + 1);
            Sequence.Add(seqType);
            Slots[i].transform.Find("Icon").GetComponent<Image>().sprite = _chipsSprites[seqType - 1].GetComponent<SpriteRenderer>().sprite;
            Slots[i].transform.Find("BackGlow").GetComponent<Image>().CrossFadeAlpha(0, animated ? 0.2f : 0, false);

            Vector3 movedPos = Slots[i].transform.localPosition - new Vector3(SLOTS_UP, 0, 0);
            LeanTween.moveLocal(Slots[i], movedPos, 0.3f).setDelay(delay);
            delay += 0.2f;
        }
        Activated = 0;
    }

    /// <summary>
    /// Slides all slots right by SLOTS_UP, bottom slot first, undoing InitSequence's move. If no
    /// later InitSequence runs, they stay in that shifted place.
    /// </summary>
    private void UpMove()
    {
        float delay = 0;
        for (int i = Slots.Count - 1; i >= 0; i--)
        {
            Vector3 movedPos = Slots[i].transform.localPosition + new Vector3(SLOTS_UP, 0, 0);
            LeanTween.moveLocal(Slots[i], movedPos, 0.5f).setDelay(delay);
            delay += 0.2f;
        }
    }

    private void Update() {
        // Pressing S feeds the expected type as both chip types, so it always counts as a match.
        if (Input.GetKeyDown(KeyCode.S) && Activated < Sequence.Count) {
            OnMatch(Sequence[Activated], Sequence[Activated]);
        }
    }

    /// <summary>
    /// Records one finished run: it lights lamp SequenceLength and then increments it. Example:
    /// with bonusGoalCount 3, the third run makes SequenceLength 3 and reports the "sequences"
    /// goal, and later runs pass the count without reporting again. The in-row goal fires when
    /// countofmatches first reaches three.
    /// </summary>
    private void SequenceMatch()
    {
        SlotLight[SequenceLength].transform.Find("Light_On").gameObject.SetActive(true);
        SequenceLength++;

        countofmatches++;

        // bonus goal
        if (bonusGoal && SequenceLength == bonusGoalCount)
        {
            EventData eventData = new EventData("OnBonusGoalAchieved");
            eventData.Data["type"] = "sequences";
            Singleton<GameManager>.Instance.EventManager.CallOnBonusGoalAchieved(eventData);
        }

        if (bonusGoal3Sequence == true && countofmatches == Consts.THREE)
        {
            EventData eventData = new EventData("OnBonusGoalAchieved");
            eventData.Data["type"] = "sequencesinrow";
            Singleton<GameManager>.Instance.EventManager.CallOnBonusGoalAchieved(eventData);
        }
    }

    private void OnMatch(int chipTypeA, int chipTypeB) {
        // Once every lamp is lit, further matches are ignored for the rest of the level.
        if (SequenceLength >= SEQUENCE_LENGTH)
        {
            return;
        }

        // False while a finished run waits 1.5 s for InitSequence, so matches made in that time
        // are dropped.
        if (Activated < Sequence.Count)
        {
            // Either chip of the swap can match. Example: with Sequence [2,4,1,3,5] and Activated
            // 0, a swap of types 4 and 2 lights slot 0 and moves Activated to 1. A following swap
            // of 3 and 3 misses type 4 and resets the run.
            if (Sequence[Activated] == chipTypeA || Sequence[Activated] == chipTypeB)
            {
                AddGlowToSlot(Activated);

                Activated++;
                if (Activated == SLOTS_COUNT)
                {
                        MusicManager.playSound("sequence_complete");
                        GiveReward();
                        SequenceCompleteText.CrossFadeAlpha(1f, 0.25f, false);

                        Singleton<GameManager>.Instance.Player.SequencesCompleted++;

                        DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Create_X_Sequences, 1);

                        if (Singleton<GameManager>.Instance.Player.SequencesCompleted == 15)
                        {
                            MelvedexAnalyticsWrapper.Enhance_15_Sequences();
                        }
                        // Called after the reward, so the check below already counts this run in
                        // SequenceLength.
                        SequenceMatch();

                    // The last allowed run just finished, so the slots slide out and no new run is
                    // rolled.
                    if (SequenceLength >= SEQUENCE_LENGTH) {
                        UpMove();
                    } else
                    {                        
                        // New targets are rolled 1.5 s later, and the text hides at 1.8 s, after
                        // the new slots start sliding in. Activated stays at Slots.Count until
                        // then.
                        LeanTween.delayedCall(1.5f, () =>
                        {
                            InitSequence();
                        });
                        UpMove();
                        Invoke("HideText", 1.8f);
                    }
                }
            }
            else if (Activated >= 1)
            {
                countofmatches = 0;
                Invoke("ResetSequence", 0.1f);
            }
        }
    }

    private void HideText()
    {
        SequenceCompleteText.CrossFadeAlpha(0f, 0.25f, false);
    }

        private void ResetSequence() {
            Activated = 0;
            for(int i = 0; i < Slots.Count; i++) {
                Slots[i].transform.Find("BackGlow").GetComponent<Image>().CrossFadeAlpha(0, 0.2f, false);
            }
        }

    /// <summary>
    /// Picks a random pot type and maps stone and wood pots to their resource; every other type
    /// gives gold. It shows a popup under ResourcePot with the rolled count and tells the board to
    /// receive that amount.
    /// </summary>
    private void GiveReward() {
        GameData.ItemType resPotType = MatchHelperTools.GetRandomResourcePot();
        ResourceType res = ResourceType.Gold;
        switch(resPotType) {
            case GameData.ItemType.RP_stone:
                res = ResourceType.Stone;
                break;
            case GameData.ItemType.RP_wood:
                res = ResourceType.Wood;
                break;
        }
        int count = GetResourceCountForPot();
        GameObject resPotPopup = Instantiate(_resourcePotPrefab, Vector3.zero, Quaternion.identity);
        resPotPopup.GetComponent<ResourcePotPopup>().StartAnimation(resPotType.ToString(), count);
        resPotPopup.transform.SetParent(ResourcePot.transform, false);
        resPotPopup.transform.localPosition = Vector3.zero;

        _matchManager.GetGameBoard().SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)res, count, BoardPos.Zero);
    }

    private void AddGlowToSlot(Int32 iSlot) {
        // One sound per slot: slot 0 plays "sequence_match_1", up to "sequence_match_5" for slot
        // 4.
        MusicManager.playSound("sequence_match_" + (iSlot + 1));

        Slots[iSlot].transform.Find("BackGlow").GetComponent<Image>().CrossFadeAlpha(1, 0.2f, false);
    }

    /// <summary>
    /// Counts every swap event toward the tutorial triggers, whether or not it matches. The event's
    /// typeA and typeB entries must hold boxed ints for the casts to succeed.
    /// </summary>
    private void OnMatchEvent(EventData e) {
        _movesCounter++;

        Int32 typeA = (int)e.Data["typeA"];
        Int32 typeB = (int)e.Data["typeB"];
        OnMatch(typeA, typeB);

        // On level four, the 6th swap points a tutorial at the wood counter if it has not been
        // shown yet. The 18th swap schedules another tutorial at lamp 2 five seconds later.
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.FOUR) {
            if(_movesCounter == 6 && !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_6)) {
                EventData tutorialEventData = new EventData("OnTutorialNeededEvent");
                tutorialEventData.Data["id"] = TutorialConsts.TUTORIAL_6;
                GameObject tutorialObject = transform.root.Find("/UICanvas/match_3_main_menu/ResourcesDock/WoodCount").gameObject;
                tutorialEventData.Data["obj"] = tutorialObject;
                tutorialEventData.Data["offset"] = new Vector2(-45, 30);
                Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(tutorialEventData);
            }
            else if(_movesCounter == 18) {
                LeanTween.delayedCall(5f, delegate {
                    EventData tutorialEventData = new EventData("OnTutorialNeededEvent");
                    tutorialEventData.Data["id"] = TutorialConsts.TUTORIAL_13;
                    tutorialEventData.Data["obj"] = SlotLight[2];
                    Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(tutorialEventData);
                });
            }
        }
    }

    private int GetResourceCountForPot() {
        // Both bounds are inclusive: the int Range excludes its upper bound, hence the + 1.
        return UnityEngine.Random.Range(Consts.SEQUENCE_REWARD_MIN, Consts.SEQUENCE_REWARD_MAX + 1);
    }

    public void ReInit() {
        // Fills the child CompleteText with the localized completion string. It is public, so it
        // can be called again.
        transform.Find("CompleteText").GetComponent<TextMeshProUGUI>().text = Localer.GetText("SequenceComplete");
    }


    private void OnSendBonusGoal(EventData e)
    {
        // "sequences" sets a target run count read from "count"; "sequencesinrow" only turns on
        // the three-in-a-row check. Either flag stays on for the dock's lifetime.
        if (e.Data.ContainsKey("sequences"))
        {
            bonusGoal = true;
            bonusGoalCount = (int)e.Data["count"];
        } else if(e.Data.ContainsKey("sequencesinrow"))
        {
            bonusGoal3Sequence = true;
        }
    }
}
