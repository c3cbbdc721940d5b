/*
 * Drives a sliding upgrades panel: it builds one list item per entry in the player's upgrade
 * progress, slides the panel between open and closed positions with LeanTween, and pages the list
 * left and right by tweening the scroll content. Global events reach it through handlers
 * subscribed in Awake: an unlock grants the upgrade and its reward, a new upgrade rebuilds the
 * list and scrolls to its item, and tutorial, window and resource events recheck the hint arrow.
 * RefreshHint recomputes whether anything is purchasable, and Update and RefreshArrow use that
 * with _timerForArrow to show the arrow after a delay. _opened and _animating gate outside-click
 * closing and are cleared only in tween completion callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpgradesPanelUIController : BaseUIController {

	private bool _inited;
	private bool _opened;
	private bool _animating;
	/// <summary>
	/// True when at least one list item reports it can be purchased; recomputed by RefreshHint and
	/// read by the arrow checks in Update and RefreshArrow.
	/// </summary>
	private bool _isAnyAvailableToPruchase;

	[Space(20)]
	[SerializeField] private Vector2 _openPos;
	[SerializeField] private Vector2 _closePos;
	[Space(20)]
	[SerializeField] private GameObject _buttonLeft;
	[SerializeField] private GameObject _buttonRight;
	[SerializeField] private ScrollRect _scrollView;
	[SerializeField] private ArrowScript _arrow;
	[SerializeField] private GameObject _itemPrefab;
	[SerializeField] private GameObject _popUpPrefab;
	[SerializeField] private GameObject additionalArea;
	/// <summary>
	/// Number of items visible at once; UpdateUpgradesButtons hides the right button once the first
	/// visible index reaches Count minus this value.
	/// </summary>
	[SerializeField] private int _visibleItems = 4;

	private List<UpgradeItemUIController> _upgradesList;

	public UpgradePopUpUIController CurrentPopUp;
	/// <summary>
	/// Index of the leftmost visible item; SnapTo aligns the scroll content to this item.
	/// </summary>
	private int _currentItemIndex = 0;
	public bool newUpgradeWindow = false;

	public VillageScript village;
	private bool _slidedOut = false;
	/// <summary>
	/// Position saved by HideOnDialogue just before sliding out, and restored by ShownDialogue.
	/// </summary>
	[SerializeField] private Vector2 _beforeSlideOutPosition;
	private Vector2 _slideOutPosition = new Vector2(0, -150);
	/// <summary>
	/// Tracks the popup created by OnShowUpgradePopUpEvent, while HideIfClickedOutside tests the
	/// public CurrentPopUp, which this class does not assign.
	/// </summary>
	private UpgradePopUpUIController _currentPopUp;
	private bool isSlotMachineTutorial = false;

	/// <summary>
	/// Time after which Update may show the arrow; float.MaxValue parks it until RefreshArrow or
	/// SlideClose sets a new time.
	/// </summary>
	private float _timerForArrow = 0;

	#region EventManager
	/// <summary>
	/// Handlers go onto the EventManager events here and come off in OnDestroy, so the events hold
	/// no reference to a destroyed panel.
	/// </summary>
	void Awake()
	{
		EventManager.OnShowUpgradePopUpEvent += OnShowUpgradePopUpEvent;
		EventManager.OnUpgradeUnlockedEvent += OnUpgradeUnlocked;
		EventManager.OnNewUpgradeEvent += OnNewUpgrade;
		EventManager.OnResourceCollectedEvent += OnResourceCollectedEvent;

		EventManager.OnTutorialCloseNeededEvent += OnTutorialCloseNeededEvent;
		EventManager.OnTutorialNeededEvent += OnTutorialNeededEvent;
		EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;
		EventManager.OnHideWindowEvent += OnHideWindowEvent;
		EventManager.OnCustomTutorialShown += OnCustomTutorialShown;
	}

	void OnDestroy()
	{
		EventManager.OnShowUpgradePopUpEvent -= OnShowUpgradePopUpEvent;
		EventManager.OnUpgradeUnlockedEvent -= OnUpgradeUnlocked;
		EventManager.OnNewUpgradeEvent -= OnNewUpgrade;
		EventManager.OnResourceCollectedEvent -= OnResourceCollectedEvent;

		EventManager.OnTutorialCloseNeededEvent -= OnTutorialCloseNeededEvent;
		EventManager.OnTutorialNeededEvent -= OnTutorialNeededEvent;
		EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;
		EventManager.OnHideWindowEvent -= OnHideWindowEvent;
		EventManager.OnCustomTutorialShown -= OnCustomTutorialShown;
	}
	#endregion

	// Use this for initialization
	void Start () {
		_arrow.HideArrowForce();
		// The arrow becomes eligible two seconds after start.
		_timerForArrow = Time.time + 2.0f;
		village = FindObjectOfType<VillageScript>();
		if( village != null )
		{
			village._upgradesPanelUIController = this;
		}
		else
		{
			Debug.LogWarning( "No VillageScript found" );
		}
		newUpgradeWindow = false;
		// The list must exist before InitPanel, which searches it and appends to it.
		_upgradesList = new List<UpgradeItemUIController> ();
		InitPanel();

		_currentItemIndex = 0;

		isSlotMachineTutorial = false;
	}
	
	// Update is called once per frame
	void Update () {
		if( _opened && !_animating )
		{
			if( Input.GetMouseButtonDown ( 0 ) || Input.touchCount > 0 )
			{
				HideIfClickedOutside();
			}
		}

		// The arrow appears only once the timer has passed, something is purchasable, the panel is
		// closed and no village dialog, slot-machine tutorial, active tutorial or other window is
		// showing; with no village the village checks pass.
		if( Time.time > _timerForArrow && _isAnyAvailableToPruchase && ( village == null || village.drWindow == null ) && !isSlotMachineTutorial && !_opened && ( village == null || village._dialogsViewer.IsShowing() == false ) && Tutorials.Instance.CurrentTutorials.Count < 1 && !Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() )
		{
			// Parking the timer makes this a one-time show until the timer is set again.
			_timerForArrow = float.MaxValue;
			_arrow.ShowArrow();
		}
	}

	private void HideIfClickedOutside(){
		// A press outside the panel closes it, unless CurrentPopUp exists and the press lands
		// inside the popup's rect.
		if (!RectTransformUtility.RectangleContainsScreenPoint(myRect, Input.mousePosition, Singleton<GameManager>.Instance.GameFlow.GetUICamera())) {
			if( CurrentPopUp != null )
			{
				if (!RectTransformUtility.RectangleContainsScreenPoint(CurrentPopUp.MyRectTransform, Input.mousePosition, Singleton<GameManager>.Instance.GameFlow.GetUICamera())) {
					SlideClose();
				}
			}
			else
			{
				SlideClose();
			}
		}
	}

	private void InitPanel(){
		// Items are created only for progress keys with no matching item, compared
		// case-insensitively by the item type's name, so a later call appends just the missing
		// upgrades.
		foreach(KeyValuePair<string, int> item in Singleton<GameManager>.Instance.Player.UpgradesProgress)
		{
			if(_upgradesList.FindIndex(u => { return u.Type.ToString().ToLower() == item.Key.ToLower(); }) == -1)
			{
				GameObject go = Instantiate(_itemPrefab, _scrollView.content.transform, false);
				UpgradeItemUIController itemUIController = go.GetComponent<UpgradeItemUIController>();
				itemUIController.Init(Singleton<GameManager>.Instance.Settings.GetUpgradeTypeByName(item.Key));
				_upgradesList.Add(itemUIController);
			}
		}
		UpdateUpgradesButtons();

		_inited = true;

		RefreshHint();
	}

	private void OnShowUpgradePopUpEvent(EventData eData){
		// While newUpgradeWindow is set, popup requests are ignored.
		if( newUpgradeWindow )
		{
			return;
		}

		GameData.UpgradeName upgradeName = (GameData.UpgradeName) eData.Data[ "upgrade" ];
		UpgradeItemUIController initiator = ( UpgradeItemUIController ) eData.Data[ "initiator" ];
		
		// A request for the upgrade already shown does nothing; a different upgrade hides the old
		// popup first, so this handler keeps at most one popup live.
		if( _currentPopUp != null )
		{
			if( _currentPopUp.UpgradeName == upgradeName )
			{
				return;
			}
			else
			{
				_currentPopUp.Hide();
				_currentPopUp = null;
			}
		}

		// The popup is parented two levels up, outside the panel's own hierarchy.
		GameObject goPopup = Instantiate(_popUpPrefab, transform.parent.parent, false);
		
		if( goPopup != null )
		{
			UpgradePopUpUIController popupController = goPopup.GetComponent< UpgradePopUpUIController >();

			if( popupController != null )
			{
				popupController.UpgradesPanelController = this;
				popupController.ShowPopUp( upgradeName, initiator );
				_currentPopUp = popupController;
			}
		}
	}

	private void OnUpgradeUnlocked(EventData eData){
		if (eData.Data.ContainsKey ("upgrade")) {
			GameData.UpgradeName upg = (GameData.UpgradeName) eData.Data ["upgrade"];
			if (upg != GameData.UpgradeName.None) {
				StartCoroutine( GetReward(upg) );
			}
		}
	}

	/// <summary>
	/// Sets the upgrade's progress to 99, removes its cost, refreshes its item and raises the
	/// particle event from the item's position, then grants the bonus and refreshes hints; all of
	/// it runs before the single yield.
	/// </summary>
	IEnumerator GetReward(GameData.UpgradeName upgradeName){

		Singleton<GameManager>.Instance.Settings.SetUpgradeProgress( upgradeName.ToString(), 99 );

		UpgradeItem item = Singleton<GameManager>.Instance.GameData.UpgradesData.GetUpgrade( upgradeName );

		Singleton<GameManager>.Instance.Player.RemoveResourcesForUpgrade( item );

		// Only the first item of the matching type is refreshed.
		for (int i = 0; i < _upgradesList.Count; i++) {
			if( _upgradesList[ i ].Type == upgradeName )
			{
				_upgradesList[ i ].RefreshItem();
				EventData eDataParticles = new EventData("OnSpawnUpgradeUnlockParticlesEvent");
				eDataParticles.Data.Add ("upgrade", upgradeName);
				eDataParticles.Data.Add ("startPos", _upgradesList [i].InverseTransformPoint);
				MusicManager.playSound ("unlock_upgrade");
				
				Singleton<GameManager>.Instance.EventManager.CallOnSpawnUpgradeUnlockParticlesEvent(eDataParticles);
				break;
			}
		}
		Singleton<GameManager>.Instance.Player.ReceiveBonusForUpgrade(item);
		RefreshHint();
		
		yield return null;
	}

	private void OnNewUpgrade(EventData eData)
	{
		if( eData.Data.ContainsKey( "upgrade" ) )
		{
			// Here the upgrade arrives as a string and is parsed, whereas OnUpgradeUnlocked casts
			// it directly.
			GameData.UpgradeName upgrade = GameData.GetUpgradeFromString( eData.Data[ "upgrade" ].ToString() );
			if( upgrade != GameData.UpgradeName.None )
			{
				StartCoroutine( PlayNewUpgradeAnim( upgrade ) );
			}
		}
	}

	private void OnResourceCollectedEvent( EventData eData )
	{
		// A change in resources can change what is affordable, so the hints and the arrow are
		// rechecked.
		RefreshHint();
		RefreshArrow();
	}

	#region UIActions
	public void UpgradesPanelTitleOnClick(){
		// Ignored while another window is open.
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow ()) {
			return;
		}

		MusicManager.playSound ("button_click");
		if( !_opened )
		{
			SlideOpen();
		}
		else
		{

			SlideClose();
		}
	}
	#endregion

	public bool IsOpened(){
		return _opened;
	}
	#region Slide
	public void SlideOpen(){
		// Running tweens on this object are cancelled first; _opened turns true only when the move
		// completes, and the arrow stays parked while open.
		LeanTween.cancel( gameObject );
		_animating = true;
		_timerForArrow = float.MaxValue;
		_arrow.HideArrow (false);
		LeanTween.move( myRect, _openPos, UIConsts.SHOW_TWEEN_TIME * 0.5f ).setOnComplete(() => {
			_opened = true;
			_animating = false;
			additionalArea.SetActive(false);
		});
	}

	private void SlideClose(){
		// On level 2 the panel cannot close until tutorial 8 has been shown; closing there
		// dismisses tutorial 8, hides the golden arrow and, if tutorial 1 is unseen, requests it
		// on the next-level button.
		if ((Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 2) && !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_8)) {
			return;
		}
		_animating = true;
		if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 2) {
			EventData eData = new EventData ("OnTutorialCloseNeededEvent");
			eData.Data ["id"] = TutorialConsts.TUTORIAL_8;
			Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent (eData);

			EventData eData1 = new EventData ("OnHideGoldenArrow");
			Singleton<GameManager>.Instance.EventManager.CallOnHideGoldenArrow (eData1);

			if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed (TutorialConsts.TUTORIAL_1)) {
				EventData eData2 = new EventData ("OnTutorialNeededEvent");
				eData2.Data ["id"] = TutorialConsts.TUTORIAL_1;
				eData2.Data ["obj"] = transform.root.Find("/UICanvas/ButtonPlayNextLevel/ButtonPlayNextLevel").gameObject;
				Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent (eData2);
			}
		}

		LeanTween.move( myRect, _closePos, UIConsts.HIDE_TWEEN_TIME * 0.5f ).setOnComplete(() => {
			_opened = false;
			_animating = false;
			additionalArea.SetActive(true);
		});
		// The arrow may reappear one second after closing starts.
		_timerForArrow = Time.time + 1.0f;
	}
	#endregion

	#region ListControl
	private int GetFirstElementId(){
		return _currentItemIndex;
	}

	private void SetFirstElementId( int index ){
		_currentItemIndex = index;
	}

	private void SnapTo(){
		RectTransform controllerTransform = _upgradesList[ _currentItemIndex ].GetComponent< RectTransform >();
		Vector2 current = _scrollView.content.anchoredPosition;
		Vector2 target = controllerTransform.anchoredPosition;
		// The content moves to the negated item x minus the item rect's x offset, keeping y; an
		// item at x 300 with rect.x -50 gives content x -250.
		Vector2 pos = new Vector2( -target.x - controllerTransform.rect.x, current.y );

		LeanTween.value(_scrollView.gameObject, current, pos, UIConsts.SHOW_TWEEN_TIME * 0.5f).setOnUpdate( ( Vector2 val ) => {
			_scrollView.content.anchoredPosition = val;
		}).setOnComplete(() =>
		{
			// The exact target is set at the end, and hints are refreshed because the visible
			// window has changed.
			_scrollView.content.anchoredPosition = pos;

			RefreshHint();
		});

	}

	public void ButtonLeftOnClick(){
		ScrollUpgradesList( -1 );
	}

	public void ButtonRightOnClick(){
		ScrollUpgradesList( 1 );
	}

	private void ScrollUpgradesList( int dir ){
		HideHintParticles();
		// The index moves by dir; ScrollUpgradesToIndex clamps its own target, and
		// UpdateUpgradesButtons hides the arrows at the ends.
		SetFirstElementId( GetFirstElementId() + dir );
		SnapTo();
		MusicManager.playSound("upgrades_scroll");
		UpdateUpgradesButtons();
	}

	private void ScrollUpgradesToIndex( int index ){
		int first = GetFirstElementId();
		if( first != index )
		{
			// The target is clamped to 0..Count-1 and turned into a relative step; first 0, index
			// 7, Count 5 clamps to 4, giving a step of 4.
			ScrollUpgradesList( Mathf.Max( 0, Mathf.Min( _upgradesList.Count - 1, index ) ) - first );
		}
	}

	public void UpdateUpgradesButtons(){
		_buttonLeft.SetActive( GetFirstElementId() > 0 );
		// With 6 items and 4 visible, the right button shows for first index 0 and 1 and hides at
		// 2.
		_buttonRight.SetActive( GetFirstElementId() < _upgradesList.Count - _visibleItems );
	}
	#endregion

	IEnumerator PlayNewUpgradeAnim( GameData.UpgradeName upgrade ){

		// Rebuilding gives the new upgrade an item; one frame passes before item positions are
		// used.
		InitPanel();
		yield return null;
		// Falls back to the last item when no item matches.
		int index = _upgradesList.Count - 1;
		for (int i = 0; i < _upgradesList.Count; i++) {
			if( _upgradesList[ i ].Type == upgrade )
			{
				index = i;
				break;
			}
		}
		RefreshHint();
		SlideOpen();

		// Waits for the slide-open tween to finish before scrolling.
		yield return new WaitForSeconds( UIConsts.SHOW_TWEEN_TIME * 0.5f );

		// Putting the first visible index three before the item places it in the fourth visible
		// slot; index 5 gives first index 2, showing items 2 to 5, and low indexes clamp to 0.
		ScrollUpgradesToIndex( index - 3 );

		yield return new WaitForSeconds( UIConsts.SHOW_TWEEN_TIME * 0.5f );

		_upgradesList[ index ].PlayParticles();

		EventData dataBigText = new EventData ("OnBigTextConfirmEvent");
		dataBigText.Data ["message"] = "UI.NewUpgradeAchived";
		Singleton<GameManager>.Instance.EventManager.CallOnBigTextConfirmEvent (dataBigText);
	}

	public GameObject GetItemByIndex( int index ){
		// Returns null for an index at or past the end of the list.
		if( _upgradesList.Count <= index ){
			return null;
		}
		return _upgradesList[ index ].gameObject;
	}

	private void RefreshHint(){
		_isAnyAvailableToPruchase = false;
		for (int i = 0; i < _upgradesList.Count; i++) {
			// Passing true hides the hint, as in HideHintParticles; only items from the current
			// index to three past it keep hints, so with current 2 items 2 to 5 show them.
			_upgradesList [i].RefresHintParticle (i > _currentItemIndex + 3 || i < _currentItemIndex);
			// Once one item is available, later items are not queried, though their hints are
			// still refreshed.
			if(_isAnyAvailableToPruchase == false)
			{
				_isAnyAvailableToPruchase = _upgradesList[i].IsAvailableToPurchase();
			}
		}
	}

	private void RefreshArrow() {
		// When nothing is purchasable or a tutorial, window or slot tutorial blocks it, a visible
		// arrow is hidden and the timer parked; otherwise the timer is set one second ahead and
		// Update applies the remaining checks.
		if( _isAnyAvailableToPruchase == false || Tutorials.Instance.CurrentTutorials.Count > 0 || Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || isSlotMachineTutorial) {
			if( _arrow.Group.alpha > 0 )
			{
				_timerForArrow = float.MaxValue;
				_arrow.HideArrow(false);
			}
		}
		else
		{
			_timerForArrow = Time.time + 1.0f;
		}
	}

	private void HideHintParticles()
	{
		for (int i = 0; i < _upgradesList.Count; i++) {
			_upgradesList[i].RefresHintParticle(true);
		}
	}

	private void TryShowUpgradeMessage()
	{

	}

	private void ShowUpgradeMessage()
	{

	}

	public void ShownDialogue()
	{
		// Slide calls are ignored while a hide or another animation is in progress.
		if(_isHiding || _animating)
		{
			return;
		}
		
		// The restore is skipped on level two, leaving the panel where HideOnDialogue moved it.
		if( Singleton<GameManager>.Instance.Player.CurrentLevelNumber != Consts.TWO )
		{
			_slidedOut = false;
			_animating = true;
			RefreshArrow();
			
			if( myRect != null )
			{
				_isHiding = true;
				_animating = false;
				LeanTween.move( myRect, _beforeSlideOutPosition, UIConsts.SHOW_TWEEN_TIME).setOnComplete(() => {
					_isHiding = false;
					_animating = false;
				});
			}
		}
	}

	public void HideOnDialogue()
	{
		if(_isHiding || _animating)
		{
			return;
		}
		
		// Slides out only once; the current position is saved first so ShownDialogue can restore
		// it.
		if( _slidedOut == false && myRect != null )
		{
			_animating = true;
			_isHiding = true;
			_arrow.HideArrow(false);
			_beforeSlideOutPosition = myRect.anchoredPosition;
			LeanTween.move( myRect, _slideOutPosition, UIConsts.HIDE_TWEEN_TIME).setOnComplete(() => {
				_arrow.HideArrow(false);
				_animating = false;
				_slidedOut = true;
				_isHiding = false;
			});
		}
	}
	#region Evetns
	private void OnTutorialCloseNeededEvent( EventData e )
	{
		RefreshArrow();
	}

	private void OnTutorialNeededEvent( EventData e )
	{
		RefreshArrow();
	}

	private void OnOpenFormNeededEvent( EventData e )
	{
		RefreshArrow();
	}

	private void OnHideWindowEvent( EventData e )
	{
		RefreshArrow();
	}

	private void OnCustomTutorialShown( EventData e )
	{
		// slotShow sets the flag and slotTutorialHided clears it; if both keys are present the
		// flag ends up cleared, since that check runs second.
		if( e.Data.ContainsKey( "slotShow" ) )
		{
			isSlotMachineTutorial = true;
		}
		if( e.Data.ContainsKey( "slotTutorialHided" ) )
		{
			isSlotMachineTutorial = false;
		}
		RefreshArrow();
	}
    #endregion
}
