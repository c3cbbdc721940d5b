/*
 * Shows the user's inventory items as pages of a 4 by 7 slot grid, with left and right arrows to
 * flip pages and text counters for runes and refill items. Start builds the grid once and hides
 * the panel. Show calls Reset, which rebuilds the page list from the user's inventory, fills the
 * slots for page 0, and updates the arrows and counters before the panel tweens in. The arrow
 * handlers only change _currentPage and refill the same 28 slots, so _pages must already be built
 * before any arrow click.
 */
using UnityEngine;

public class InventoryUIController : BaseUIController
{
	private const int SLOTS_ROWS = 4;
	private const int SLOTS_COLS = 7;
	private const float SLOTS_DX_DY = 106f;
	private const float SLOTS_START_X = -370f;
	private const float SLOTS_START_Y = 146f;

	private GameObject _slotsContainer;

	private int _currentPage;

	/// <summary>
	/// Each entry holds up to 28 item-type-to-count pairs, which is one page of the grid. InitSlots
	/// builds it, and RefillSlots and the arrow logic read it.
	/// </summary>
	private System.Collections.Generic.List<System.Collections.Generic.Dictionary<GameData.ItemType, int>> _pages;

	private GameObject _leftButton;

	private GameObject _rightButton;

	private Transform _inventoryFon;

	private System.Collections.Generic.List<InventorySlot> Slots
	{
		get;
		set;
	}

	/// <summary>
	/// Children are looked up by name, so the prefab must contain these exact child names;
	/// otherwise Find returns null and reading .gameObject from it throws.
	/// </summary>
	private void Start()
	{
		_currentPage = 0;
		_pages = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<GameData.ItemType, int>>();
		_leftButton = base.transform.Find("InventoryButtonLeft").gameObject;
		_rightButton = base.transform.Find("InventoryButtonRight").gameObject;
		_inventoryFon = base.transform.Find("InventoryFon");
		CreateSlots();
		// The panel hides itself after setup, so the slots already exist before the first Show.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds the 28 slot instances once, in row-major order, so a slot's index in Slots equals
	/// row*7+column. Each slot sits 106 units further right per column and 106 units lower per row
	/// than the container's origin; for example, row 2, column 3 lands at (318, -212).
	/// </summary>
	private void CreateSlots()
	{
		Slots = new System.Collections.Generic.List<InventorySlot>();
		_slotsContainer = new GameObject();
		_slotsContainer.name = "SlotsContainer";
		_slotsContainer.transform.parent = transform;
		_slotsContainer.transform.localScale = new Vector3(1f, 1f, 1f);
		_slotsContainer.transform.localPosition = new Vector3(-370f, 146f, 0f);
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				GameObject gameObject = Object.Instantiate(Singleton<GameManager>.Instance.PrefabsCache.GetPrefab("InventorySlot"));
				gameObject.name = "InventorySlot";
				gameObject.transform.SetParent(_slotsContainer.transform, false);
				gameObject.transform.localPosition = new Vector3(106f * j, -(i * 106f), 0f);
				InventorySlot component = gameObject.GetComponent<InventorySlot>();
				component.InitSlot();
				Slots.Add(component);
			}
		}
	}

	public void InventoryButtonCloseOnClick()
	{
		Hide();
	}

	public void InventoryUIBlockerOnClick()
	{
		InventoryButtonCloseOnClick();
	}

	private void InitSlots()
	{
		_pages.Clear();
		System.Collections.Generic.Dictionary<GameData.ItemType, int> dictionary = new System.Collections.Generic.Dictionary<GameData.ItemType, int>();
		System.Collections.Generic.Dictionary<GameData.ItemType, int>.Enumerator enumerator = Singleton<GameManager>.Instance.Settings.User.InventoryItems.GetEnumerator();
		while (enumerator.MoveNext())
		{
			System.Collections.Generic.KeyValuePair<GameData.ItemType, int> current = enumerator.Current;
			// Only item types whose numeric value is above 38 and below 96, and whose count is
			// positive, are listed. A page closes as soon as it reaches 28 entries, matching the
			// slot count, so 30 qualifying items give pages of 28 and 2.
			if ((int)current.Key < 96 && (int)current.Key > 38)
			{
				int value = current.Value;
				if (value > 0)
				{
					dictionary[current.Key] = value;
					if (dictionary.Count == 28)
					{
						_pages.Add(dictionary);
						dictionary = new System.Collections.Generic.Dictionary<GameData.ItemType, int>();
					}
				}
			}
		}
		if (dictionary.Count > 0)
		{
			_pages.Add(dictionary);
		}
		// With no qualifying items, the empty dictionary is added so that _pages[0] always exists
		// for RefillSlots and the arrows.
		if (_pages.Count == 0)
		{
			_pages.Add(dictionary);
		}
		RefillSlots();
		UpdateStatisticButtons();
	}

	private void RefillSlots()
	{
		// num walks Slots in the page's enumeration order. No page holds more than 28 entries, so
		// num stays within Slots, and the slots left over are cleared to ItemType.None.
		int num = 0;
		System.Collections.Generic.Dictionary<GameData.ItemType, int>.Enumerator enumerator = _pages[_currentPage].GetEnumerator();
		while (enumerator.MoveNext())
		{
			System.Collections.Generic.KeyValuePair<GameData.ItemType, int> current = enumerator.Current;
			InventorySlot obj = Slots[num];
			obj.AddPopUp();
			obj.RefillSlot(current.Key, current.Value, Singleton<GameManager>.Instance.PrefabsCache.GetItemSprite(current.Key.ToString()));
			obj.SetSpriteColor(Color.white);
			num++;
		}
		for (int i = num; i < Slots.Count; i++)
		{
			Slots[i].RefillSlot(GameData.ItemType.None, 0, null);
		}
		UpdateArrowButtons();
	}

	public override void Show()
	{
		Reset();
		MusicManager.playSound("menu_slide_in");
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME).setEase(UIConsts.SHOW_EASE).setDelay(UIConsts.SHOW_DELAY_TIME)
			.setOnUpdate(delegate(Vector3 val)
			{
				gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
			}, null);
	}

	public override void Reset()
	{
		_currentPage = 0;
		InitSlots();
	}

	/// <summary>
	/// With 3 pages: page 0 hides left and shows right, page 1 shows both, and page 2 shows left
	/// and hides right. A single page hides both arrows.
	/// </summary>
	public void UpdateArrowButtons()
	{
		if (_currentPage == 0)
		{
			_leftButton.SetActive(false);
		}
		else
		{
			_leftButton.SetActive(true);
			_leftButton.transform.GetComponent<UIButton>().Enable();
		}
		if (_currentPage >= _pages.Count - 1)
		{
			_rightButton.SetActive(false);
			return;
		}
		_rightButton.SetActive(true);
		_rightButton.transform.GetComponent<UIButton>().Enable();
	}

	public void InventoryButtonLeftOnClick()
	{
		// Guards keep _currentPage within 0 and _pages.Count - 1 even if a hidden arrow's handler
		// is called.
		if (_currentPage > 0)
		{
			_currentPage--;
			RefillSlots();
		}
	}

	public void InventoryButtonRightOnClick()
	{
		if (_currentPage < _pages.Count - 1)
		{
			_currentPage++;
			RefillSlots();
		}
	}

	private void UpdateStatisticButtons()
	{
		UpdateButtonText(base.transform.Find("InventoryRunesCounter"), string.Format(Localer.GetText("ChronicleRuneseCount"), Singleton<GameManager>.Instance.Player.GetItemsCount("ChronicleRune")));
		UpdateButtonText(base.transform.Find("SRefillPowerup/Text"), Singleton<GameManager>.Instance.Player.GetItemsCount(GameData.ItemType.refill_powerup, GameData.ItemGroup.None).ToString());
		UpdateButtonText(base.transform.Find("SRefillTimer/Text"), Singleton<GameManager>.Instance.Player.GetItemsCount(GameData.ItemType.refill_timer, GameData.ItemGroup.None).ToString());
	}

	private void UpdateButtonText(Transform textObject, string textString)
	{
		// Text is written only when the object carries a TextMeshProUGUI; otherwise nothing
		// changes.
		TMPro.TextMeshProUGUI component = textObject.GetComponent<TMPro.TextMeshProUGUI>();
		if (component != null)
		{
			component.text = textString;
		}
	}
}
