/*
 * Shows the gold, wood and stone counters and the effects that fly toward them. Resource events
 * tween each counter's text toward a new total. Other events spawn pot popups, chip effects moved
 * along splines by the ZActionWorker ticked in Update, and rising vein popups. Awake loads prefabs
 * and adds handlers, but Start builds Counters, so SetCount needs Start to have run. Effects and
 * popups are parented to this object's parent.
 */
using TMPro;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

using UnityEngine.UI;

public class ResourcesDock : MonoBehaviour
{
	/// <summary>
	/// Count is the target value; CurrentCount is the value last shown, which UpdateCount keeps
	/// current.
	/// </summary>
	public class ResourceCounter
	{
		public TextMeshProUGUI AText;
		public int Count;
		public int CurrentCount;
	}

    /// <summary>
    /// One prefab per resource effect type, at index type - 1.
    /// </summary>
    private GameObject[] _effectPrefabs;
    private GameObject _resourcePotPrefab;

	private const float CHANGE_SPEED = 0.025f;
	private const float RESOURCES_EFFECT_OFFSET = 200f;

	public Dictionary<ResourceType, ResourceCounter> Counters { get; set; }
    [SerializeField]
    private GameObject[] destinationPoints;

    private ZActionWorker _worker;
    private int food;
    private int wood;
    private int stone;

    void Awake()
    {
		EventManager.OnResourceCollectedEvent += OnResourceCollected;
		EventManager.OnResourceVeinGiveResource += OnResourceVeinGiveResource;
		EventManager.OnResourceVeinDepleted += OnResourceVeinDepleted;
        EventManager.OnShowAddResourceEffect += OnShowAddResourceEffect;
        EventManager.OnResourcePotCollectedEvent += OnResourcePotCollectedEvent;
        _effectPrefabs = new GameObject[3];
        _effectPrefabs[0] = Resources.Load("Prefabs/Effects/ResourcesEffect1", typeof(GameObject)) as GameObject;
        _effectPrefabs[1] = Resources.Load("Prefabs/Effects/ResourcesEffect2", typeof(GameObject)) as GameObject;
        _effectPrefabs[2] = Resources.Load("Prefabs/Effects/ResourcesEffect3", typeof(GameObject)) as GameObject;
        _resourcePotPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject)) as GameObject;
        _worker = new ZActionWorker();
    }

    void Update()
    {
        _worker.UpdateActions(Time.deltaTime);
    }

    void OnDestroy()
	{
		EventManager.OnResourceCollectedEvent -= OnResourceCollected;
		EventManager.OnResourceVeinGiveResource -= OnResourceVeinGiveResource;
		EventManager.OnResourceVeinDepleted -= OnResourceVeinDepleted;
		EventManager.OnShowAddResourceEffect -= OnShowAddResourceEffect;
		EventManager.OnResourcePotCollectedEvent -= OnResourcePotCollectedEvent;
    }

    private void OnResourcePotCollectedEvent(EventData e)
    {
        string type = (string)e.Data["type"];
        int count = (int)e.Data["count"];
        // x and y must be boxed floats; unboxing any other type throws.
        Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        pos = TransformPositionFromScreenToLocalUI(pos);
        GameObject newObject = GameObject.Instantiate(_resourcePotPrefab, Vector3.zero, Quaternion.identity);
        ResourcePotPopup script = newObject.GetComponent<ResourcePotPopup>();
        script.StartAnimation(type, count);
        newObject.transform.SetParent(this.transform.parent.transform, false);
        newObject.transform.localPosition = pos;

    }
    private Vector3 TransformPositionFromScreenToLocalUI(Vector3 startPos)
    {
        // Subtracts the parent's local position. For example, with the parent at (100, 50), a
        // point (300, 200) becomes (200, 150).
        startPos += this.transform.parent.transform.localPosition * (-1);
        return startPos;
    }

    void OnShowAddResourceEffect(EventData e)
    {
        int type = (int)e.Data["type"];
        // Only types 1 to 3 have a prefab and a destination, at index type - 1.
        if (type > 3)
        {
            return;
        }
        Vector3 startPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        // The destination's world position is expressed in the local space of this object's
        // grandparent.
        Vector3 realPos = this.transform.parent.transform.parent.transform.InverseTransformPoint(destinationPoints[type - 1].transform.position);
        
        
        GameObject newObject = GameObject.Instantiate(_effectPrefabs[type -1], this.transform.parent.transform, false);
        newObject.transform.localPosition= startPos;
        // The int Random.Range excludes 4, so one of chip_get_1 to chip_get_3 is picked.
        List<Vector3> curve = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", Random.Range(1, 4))];
        MoveSplineAction moveFunc = new MoveSplineAction(newObject, curve, startPos, realPos, 1);
        _worker.AddParalelAction(moveFunc);
        // The effect is destroyed after 1.5 s whatever the state of its move.
        Destroy(newObject, 1.5f);
    }

    private void OnResourceVeinDepleted(EventData e)
	{

        GameObject newPrefab = CreateResourceVeinPopup("ResourceVeinDepletedPopup", e);
        TextMeshProUGUI tmproText = newPrefab.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        tmproText.text = Localer.GetText("ResourceVeinDepleted");
	}

	private void OnResourceVeinGiveResource(EventData e)
	{
		GameObject newPrefab = CreateResourceVeinPopup("ResourceVeinPopup", e);
		Image image = newPrefab.transform.Find("Image").GetComponent<Image>();
		
		TextMeshProUGUI tmproText = newPrefab.transform.Find("Text").GetComponent<TextMeshProUGUI>();
		tmproText.text = "+" + e.Data["amount"];
		// The event type is shifted by 1: 0 gold, 1 wood, 2 stone; any other value uses the chip
		// sprite for the shifted number.
		int type = (int)e.Data["type"]+1;
		if(type == 1)
        {
			image.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite("gold");
		}
		else if( type == 2)
		{
			image.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite("wood");
		}
		else if(type == 3)
		{
			image.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite("stone");
		}
		else
		{
			image.sprite = MatchAnimFabrik.GetChipSprite(type);
		}

	}
	

	/// <summary>
	/// Spawns the popup named popupName at the event point under this object's parent. It rises 60
	/// over 1.3 s and is then destroyed. Its alpha fades in over 0.2 s and, after a 1 s delay,
	/// fades out over 0.2 s, ending at 1.2 s, before the move ends.
	/// </summary>
	GameObject CreateResourceVeinPopup(string popupName, EventData e)
	{
		GameObject newPrefab = MatchAnimFabrik.InstantiateObjectWithName(popupName, this.gameObject, false, false);

		Vector3 startPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);

		newPrefab.transform.SetParent(this.transform.parent.transform, false);

		newPrefab.transform.localPosition = startPos;

		LeanTween.moveLocal(newPrefab, startPos + new Vector3(0, 60, 0), 1.3f)
				 .setEase(LeanTweenType.easeInOutSine)
				 .setDestroyOnComplete(true);

		CanvasGroup canvasGroup = newPrefab.GetComponent<CanvasGroup>();

		canvasGroup.alpha = 0;
		LeanTween.value(
			newPrefab,
			canvasGroup.alpha,
			1f,
			.2f)
			.setOnUpdate((float val) =>
			{
				canvasGroup.alpha = val;
			});

		LeanTween.value(
			newPrefab,
			1f,
			0f,
			.2f)
			.setDelay(1f)
			.setOnUpdate((float val) =>
			{
				canvasGroup.alpha = val;
			});

		return newPrefab;
	}
    


	void OnResourceCollected(EventData e)
	{
		// The "update_food_force" key resets gold from the settings' user resources and skips the
		// rest.
		if (e.Data.ContainsKey("update_food_force"))
		{
			SetCount(ResourceType.Gold, (int)Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Gold]);
			return;
		}

		int type = (int)e.Data["type"];

        // Only types 0 to 2 map to counters; amount is taken as the new total, not as a change.
        if (type > 2)
        {
            return;
        }

		int amount = (int)e.Data["amount"];
		SetCount((ResourceType)type, amount);
	}
	
	/// <summary>
	/// Labels are found by child name, and gold uses the "FoodCount" label.
	/// </summary>
	void Start()
	{
		Counters = new Dictionary<ResourceType, ResourceCounter>();

		ResourceCounter counter = new ResourceCounter();
		counter.AText = transform.Find("FoodCount").GetComponent<TextMeshProUGUI>();
		Counters[ResourceType.Gold] = counter;

		counter = new ResourceCounter();
		counter.AText = transform.Find("WoodCount").GetComponent<TextMeshProUGUI>();
		Counters[ResourceType.Wood] = counter;
		
		counter = new ResourceCounter();
		counter.AText = transform.Find("StoneCount").GetComponent<TextMeshProUGUI>();
		Counters[ResourceType.Stone] = counter;

        UserData user = Singleton<GameManager>.Instance.Player;

		if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
		{
			// Get saved resources.
			SavedLevelData savedLevelData = Singleton<GameManager>.Instance.Player.SavedActiveLevelData;
		}

        food = (int)user.Resources[ResourceType.Gold];
        wood = (int)user.Resources[ResourceType.Wood];
        stone = (int)user.Resources[ResourceType.Stone];
        
        // Forced sets write the text at once, with no tween.
        SetCountForce(ResourceType.Gold, food);
		SetCountForce(ResourceType.Wood, wood);
		SetCountForce(ResourceType.Stone, stone);
    }

    void SetCount(ResourceType type, int count)
	{
		Counters[type].Count = count;

		GameObject go = Counters[type].AText.gameObject;

		// Cancelling first leaves one tween per label, and the new one starts at CurrentCount, the
		// value on screen.
		LeanTween.cancel(go);
        // 0.025 s per unit of change, capped at 3 s. For example, 40 to 100 takes 1.5 s, while 0
        // to 500 would take 12.5 s and is cut to 3.
        float duration = CHANGE_SPEED * Mathf.Abs(Counters[type].Count - Counters[type].CurrentCount);
        if (duration > 3) duration = 3;
		LeanTween.value(go, Counters[type].CurrentCount, Counters[type].Count, duration).setOnUpdate((float val) =>
		{
			UpdateCount(type, (int)val);
		});
	}

	void SetCountForce(ResourceType type, int count)
	{
		// Start adds all three types, so only other types are skipped; any running tween is
		// cancelled so it cannot overwrite the forced value.
		if (Counters.ContainsKey(type))
		{
			LeanTween.cancel(Counters[type].AText.gameObject);
			Counters[type].Count = count;
			UpdateCount(type, count);
		}
	}
	void UpdateCount(ResourceType type, int count)
	{
		Counters[type].AText.text = count.ToString();
		Counters[type].CurrentCount = count;
	}
}
