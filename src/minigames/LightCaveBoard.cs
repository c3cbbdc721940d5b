/*
 * Runs a grid puzzle on a 22 by 10 board. Mirrors and crystals sit in slots, and a light beam
 * enters from above the top row heading down. ReloadFromData places pooled objects from a level
 * asset. UpdateBeems then retraces the beam through CreateBeams, refreshes each object's highlight
 * and checks whether a lit crystal wins the level. Clicking a mirror rotates it and, through
 * MirrorOnClick, triggers a fresh trace. Awake must run first, since it creates the grid, beam map
 * and pools.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Core;
using DG.Tweening;

namespace minigames
{
	public class LightCaveBoard : MinigameBase
	{		
		/// <summary>
		/// Board size in slots. Every grid scan and bounds check uses these, so _objects indices
		/// run 0..21 by 0..9.
		/// </summary>
		private const int WIDTH = 22;
		private const int HEIGHT = 10;
		
		/// <summary>
		/// Slot pitch and the canvas position of slot (0,0); slot (21,9) lands at (530, 210).
		/// </summary>
		private const float SLOT_DX_DY = 50;
		private const float SLOT_START_X = -520;
		private const float SLOT_START_Y = -240;
		
		/// <summary>
		/// The beam origin sits above the board (y 12 with HEIGHT 10). The first downward scan
		/// therefore starts out of bounds, and the bounds check skips rows until it reaches 9.
		/// </summary>
		private const int BEAM_START_X = 10;
		private const int BEAM_START_Y = 12;
		
        /// <summary>
        /// When set, win checks are skipped and EditorWork handles the save, load and reset keys
        /// each frame.
        /// </summary>
        public static bool IS_EDITOR_MODE;
        
        private const float MIRROR_TOUCH_RADIUS = 0.25f;
        
        /// <summary>
        /// Indexed by the integer value of ECaveObjectType, so the list order must follow the enum.
        /// </summary>
        public List<GameObject> Prefabs;
        public GameObject BeemPrefab;
        public List<LightCaveLevelData> Levels;
        public LightCaveLevelData LevelData;
        
        /// <summary>
        /// One pool per object type. Awake adds only Mirror and Crystal, so other types have no
        /// entry.
        /// </summary>
        private Dictionary<ECaveObjectType, List<LightCaveObject>> _objectsPool;
        private List<LightCaveBeem> _beemsPool;
        
		/// <summary>
		/// Slot occupancy grid. An object stored at [x,y] also carries the same X and Y, which the
		/// beam trace reads back as the next start.
		/// </summary>
		private LightCaveObject[,] _objects;
        
		/// <summary>
		/// Beams shown for the current trace. Slot-to-slot segments are keyed by GetIdOfBeam; the
		/// segment running off the board is keyed "last_beam".
		/// </summary>
		private Dictionary<string, LightCaveBeem> _beems;
        
        public CanvasGroup LightGroup;
		/// <summary>
		/// Returns every placed object to its pool by deactivating it and empties the grid; beams
		/// are left for UpdateBeems to clear. Alpha goes back to 1 to undo the fade from
		/// PlayFinalAnimation.
		/// </summary>
		void ClearBoardForce()
		{
			for(int i = 0; i < WIDTH; i++)
			{
				for(int j = 0; j < HEIGHT; j++)
				{
					if (_objects[i,j] != null)
					{
						_objects[i,j].AGameObject.SetActive(false);
						_objects[i,j] = null;
					}
				}
			}
			
			LightGroup.alpha = 1;
		}
		
		/// <summary>
		/// Reuses the first inactive object of the type. Otherwise it instantiates
		/// Prefabs[(int)objectType] under Container and adds it to that type's pool. Callers must
		/// still call Init on the result.
		/// </summary>
		public LightCaveObject GetFreeCaveObject(ECaveObjectType objectType)
		{
			LightCaveObject result = null;
			
			List<LightCaveObject> currentObjectPool = _objectsPool[objectType];
			for(int i = 0; i < currentObjectPool.Count; i++)
			{
				if (!currentObjectPool[i].AGameObject.activeSelf)
				{
					result = currentObjectPool[i];
					result.AGameObject.SetActive(true);
					return result;
				}
			}
			
			GameObject slotGO = Object.Instantiate(Prefabs[(int)objectType], Vector3.zero, Quaternion.identity);
			slotGO.transform.SetParent(Container, false);
			result = slotGO.GetComponent<LightCaveObject>();
			_objectsPool[objectType].Add(result);
            
			return result;
		}
		
		/// <summary>
		/// Same pooling as GetFreeCaveObject, but for beams; the pool list is created on first use.
		/// </summary>
		public LightCaveBeem GetFreeBeem()
		{
			LightCaveBeem result = null;
			
			if(_beemsPool == null){
				_beemsPool = new List<LightCaveBeem>();
			}
			
			for(int i = 0; i < _beemsPool.Count; i++)
			{
				if (!_beemsPool[i].AGameObject.activeSelf)
				{
					result = _beemsPool[i];
					result.AGameObject.SetActive(true);
					return result;
				}
			}
			
			GameObject slotGO = Object.Instantiate(BeemPrefab, Vector3.zero, Quaternion.identity);
			slotGO.transform.SetParent(Container, false);
			result = slotGO.GetComponent<LightCaveBeem>();
            _beemsPool.Add(result);
            
			return result;
		}
		
		
        /// <summary>
        /// A null entry in Levels falls back to level 0.
        /// </summary>
        public override void ReloadFromData(int level)
        {
            LevelData = Levels[level];
			
            if (LevelData == null)
            {
                LevelData = Levels[0];
            }
            ReloadFromData();
        }
        
		/// <summary>
		/// Places objects at their DirectionStart, so a level opens unsolved, then traces the beam
		/// once so highlights and win state match the new layout.
		/// </summary>
		public void ReloadFromData()
		{
			ClearBoardForce();
			
            MinigameBase._completed = false;
            
            for(int i = 0; i < LevelData.CaveObjects.Count; i++)
            {
                LightCaveObjectData data = LevelData.CaveObjects[i];
                LightCaveObject newObject = GetFreeCaveObject(data.ObjectType);
                newObject.Init(data.DirectionStart, GetPositionOfSlot(data.X, data.Y), data.X, data.Y);
                _objects[data.X,data.Y] = newObject;
            }
			
			UpdateBeems();
		}
		
		/// <summary>
		/// Deactivates all current beams and marks every placed object unlit. CreateBeams then sets
		/// NewHighlight on the objects the beam touches, and each object animates only when its lit
		/// state changed.
		/// </summary>
		private void UpdateBeems()
		{
			List<LightCaveObject> highlightedObjects = new List<LightCaveObject>();
			
			foreach(KeyValuePair<string, LightCaveBeem> pair in _beems)
			{
				pair.Value.AGameObject.SetActive(false);
			}
			
			_beems.Clear();
			
			for(int i = 0; i < WIDTH; i++)
			{
				for(int j = 0; j < HEIGHT; j++)
				{					
					if (_objects[i,j] != null)
					{
						_objects[i,j].NewHighlight = false;
						highlightedObjects.Add( _objects[i,j] );
					}
				}
			}
			
			// Must run after NewHighlight is reset and before TryHighlight, which consumes and
			// clears that flag.
			CreateBeams();
			
			for(int i = 0; i < highlightedObjects.Count; i++)
			{
				highlightedObjects[i].TryHighlight();
			}
			
            CheckWinCondition(highlightedObjects);
		}
		
		/// <summary>
		/// Walks the beam one segment at a time: scan from the current start along dir for the
		/// nearest object, draw a segment to it, reflect, and repeat from that object. The walk
		/// ends when the scan finds nothing (a beam to the edge is drawn), when the object blocks
		/// the beam, or when the same segment would be drawn twice, which stops mirror loops.
		/// </summary>
		private void CreateBeams()
		{
			BoardPos dir = new BoardPos(0, -1);
			BoardPos start = new BoardPos(BEAM_START_X, BEAM_START_Y);
			
			LightCaveObject currentObject = null;
			
			do
			{
				currentObject = null;
				
				// Only one of dir.x and dir.y is nonzero, so exactly one branch scans; a zero
				// direction scans nothing.
				if (dir.x == 1)
				{
					for(int i = start.x + 1; i < WIDTH; i++)
					{
						if ((IsSlotInBoard(i, start.y)) && (_objects[i, start.y] != null))
						{
							currentObject = _objects[i, start.y];
							break;
						}
					}
				}
				else if (dir.x == -1)
				{
					for(int i = start.x - 1; i >= 0; i--)
					{
						if ((IsSlotInBoard(i, start.y)) && (_objects[i, start.y] != null))
						{
							currentObject = _objects[i, start.y];
							break;
						}
					}
				}
				else if (dir.y == 1)
				{
					for(int i = start.y + 1; i < HEIGHT; i++)
					{
						if ((IsSlotInBoard(start.x, i)) && (_objects[start.x, i] != null))
						{
							currentObject = _objects[start.x, i];
							break;
						}
					}
				}
				else if (dir.y == -1)
				{
					for(int i = start.y - 1; i >= 0; i--)
					{
						if ((IsSlotInBoard(start.x, i)) && (_objects[start.x, i] != null))
						{
							currentObject = _objects[start.x, i];
							break;
						}
					}
				}
				
				if (currentObject == null)
				{
					CreateBeamWithDirection(start, dir);
				}
				else
				{
					BoardPos end = new BoardPos(currentObject.X, currentObject.Y);
					
					// Example: start (10,12) to a mirror at (10,3) gives "10_10_3_12", the same
					// key as the reverse trip.
					string idOfBeam = GetIdOfBeam(start, end);
					
					if (_beems.ContainsKey(idOfBeam))
					{
						currentObject = null;
					}
					else
					{
						currentObject.NewHighlight = true;
						CreateBeamBetweenSlots(idOfBeam, start, end);
						
						// TryReflectBeam returns (0,0) for a crystal, or for a mirror hit from a
						// side it does not turn, which ends the loop below.
						dir = currentObject.TryReflectBeam(dir);
						start.x = currentObject.X;
						start.y = currentObject.Y;					
												
						if (dir.x == 0 && dir.y == 0)
						{
							currentObject = null;
						}
					}
				}				
			} while (currentObject != null);
		}
        
        /// <summary>
        /// Builds an order-independent key for a segment from the sorted x pair followed by the
        /// sorted y pair, so A-to-B and B-to-A collide in _beems.
        /// </summary>
        private string GetIdOfBeam(BoardPos slotA, BoardPos slotB){
            string result = "";
            
            if(slotA.x < slotB.x){
                result = slotA.x.ToString() + "_" + slotB.x.ToString() + "_";
            }else{                
                result = slotB.x.ToString() + "_" + slotA.x.ToString() + "_";
            }
            
            if(slotA.y < slotB.y){
                result = result + slotA.y.ToString() + "_" + slotB.y.ToString();
            }else{
                result = result + slotB.y.ToString() + "_" + slotA.y.ToString();
            }
            
            return result;
        }
		
		private void CreateBeamWithDirection(BoardPos start, BoardPos dir)
		{
			LightCaveBeem beem = GetFreeBeem();
			beem.InitBeamWithDirection(this, start, dir);
			
			// Added at most once per trace, since the walk ends right after a beam runs off the
			// board.
			_beems.Add("last_beam", beem);
		}
		
		private void CreateBeamBetweenSlots(string id, BoardPos slotA, BoardPos slotB)
		{
			LightCaveBeem beem = GetFreeBeem();
			beem.InitBeamBetweenSlots(this, slotA, slotB);
			
			_beems.Add(id, beem);
		}
		
		/// <summary>
		/// Maps a slot to canvas units; x 3, y 2 gives (-370, -140, 0).
		/// </summary>
		public Vector3 GetPositionOfSlot(int x, int y)
		{
			return new Vector3(SLOT_START_X + x * SLOT_DX_DY, SLOT_START_Y + y * SLOT_DX_DY, 0);			
		}

		private bool IsSlotInBoard(BoardPos pos)
		{
			return (pos.x >= 0 && pos.x < WIDTH && pos.y >= 0 && pos.y < HEIGHT);
		}
		
		private bool IsSlotInBoard(int x, int y)
		{
			return (x >= 0 && x < WIDTH && y >= 0 && y < HEIGHT);
		}
		
		/// <summary>
		/// Inverse of GetPositionOfSlot, rounded to the nearest slot. The half-pitch offset moves
		/// each boundary to the midpoint: x -496 gives floor(49/50) = 0 and x -494 gives 1. Results
		/// may lie outside the board.
		/// </summary>
		private BoardPos GetSlotByPosition(Vector2 pos)
		{
			BoardPos result;
			
			result.x = Mathf.FloorToInt((pos.x - SLOT_START_X + SLOT_DX_DY * 0.5f) / SLOT_DX_DY);
			result.y = Mathf.FloorToInt((pos.y - SLOT_START_Y + SLOT_DX_DY * 0.5f) / SLOT_DX_DY);
            
			return result;
		}
        
        /// <summary>
        /// Wins when any crystal is lit after TryHighlight has updated IsHighlighted; the break
        /// makes the sound play once.
        /// </summary>
        public void CheckWinCondition(List<LightCaveObject> aobjects)
        {
            if (IS_EDITOR_MODE)
            {
                return;
            }
            
            if (LevelData == null)
            {
                return;
            }
            
            if (_beems.Count == 0) //no beam -> no crystal
            {
                return;
            }
            
            for(int i = 0; i < aobjects.Count; i++)
            {                
                if ((aobjects[i].IsCrystal()) && (aobjects[i].IsHighlighted))
                {
                    MusicManager.playSound("LC_crystal");
                    MinigameBase._completed = true;
                    break;
                }
            }
            
            // Tested after the loop rather than inside it. A _completed flag set earlier, as
            // SkipMinigame does, therefore also starts the fade and the win call.
            if (MinigameBase._completed)
            {
                PlayFinalAnimation();
                OnWinMinigame();
            }
        }

		public override void RestartMinigame()
		{
			ReloadFromData();
		}

		/// <summary>
		/// Turns every object to its solution Direction with the rotation animation and retraces.
		/// Because _completed is already set, CheckWinCondition in that retrace runs the final fade
		/// and win call. Every slot listed in the level must still hold an object.
		/// </summary>
		public override void SkipMinigame()
		{
			_skipped = true;
			MinigameBase._completed = true;
			
			for(int i = 0; i < LevelData.CaveObjects.Count; i++)
            {
                LightCaveObjectData data = LevelData.CaveObjects[i];
                _objects[data.X,data.Y].SetDirection( data.Direction );
            }
			
			UpdateBeems();
		}
        
        /// <summary>
        /// Fades LightGroup from its current alpha to 0 over one second.
        /// </summary>
        private void PlayFinalAnimation()
        {
            LeanTween.value(LightGroup.gameObject, LightGroup.alpha, 0, 1f).setOnUpdate((float val) => {
                LightGroup.alpha = val;
            });
        }
        
        // Update is called once per frame
        void Update()
        {
			// Input is ignored in the build-index-0 scene and once the level is won or skipped.
			if (SceneManager.GetActiveScene().buildIndex == 0) //CoreScene
            {
                return;
            }
            if (MinigameBase._completed)
            {
                return;
            }
			UpdateInput();
        }
        
		protected void UpdateInput()
      	{          
            // Right click logs the raw mouse position.
            if (Input.GetMouseButtonDown(1))
            {
                Debug.Log("-> " + Input.mousePosition.ToString());
            }
            
          Vector2 screenPos = Input.mousePosition;
          Vector2 gamePos = ToGamePos(screenPos);
          // Compared against the previous frame before being overwritten, so movement is detected
          // frame to frame.
          bool posChanged = _downGamePosOld != gamePos;
          _downGamePosOld = gamePos;             

          // Press and release take priority over movement in the same frame.
          if (Input.GetMouseButtonDown(0))
              LeftMouseDownByPosition(gamePos);
          else if (Input.GetMouseButtonUp(0))
              LeftMouseUpByPosition(gamePos);
          else if (posChanged)
              OnPointMoved(gamePos);
              
          // Runs whether or not the mouse was pressed, so editor keys work at any time.
          if (IS_EDITOR_MODE)
          {
            EditorWork(gamePos);
          }
      	}
        
      /// <summary>
      /// Converts a screen point to viewport 0..1, scales by the canvas size and shifts so the
      /// canvas centre is 0. It then divides by the canvas scale factor to match the units of
      /// GetPositionOfSlot. The screen centre gives (0,0).
      /// </summary>
      Vector2 ToGamePos(Vector2 downScreenPos)
      {       
              Vector2 vector = _uiCamera.ScreenToViewportPoint(downScreenPos);             
              vector = new Vector2((vector.x * _canvasRect.sizeDelta.x - _canvasRect.sizeDelta.x * 0.5f) / _canvasScale, (vector.y * _canvasRect.sizeDelta.y - _canvasRect.sizeDelta.y * 0.5f) / _canvasScale);

              return vector;
      }
      
      void OnPointMoved(Vector2 pos)
      {
        return;
      }

      /// <summary>
      /// Edits the slot under the pointer while a key is held: D removes the object, M puts a
      /// mirror at facing 0, and C puts a crystal with no facing, each replacing what was there.
      /// The beam is not retraced here, so the change shows on the next UpdateBeems. A plain click
      /// does nothing here; mirror clicks arrive through MirrorOnClick.
      /// </summary>
      protected virtual void LeftMouseDownByPosition(Vector2 downGamePos, bool isFromUpdate = false)
      {		
        BoardPos slotIndex = GetSlotByPosition(downGamePos);
		
        if (IsSlotInBoard(slotIndex))
        {
			bool isObjectHere = (_objects[slotIndex.x,slotIndex.y] != null);
			
          if (Input.GetKey(KeyCode.D))
          {
			  if (isObjectHere)
			  {
				  _objects[slotIndex.x,slotIndex.y].AGameObject.SetActive(false);
				  _objects[slotIndex.x,slotIndex.y] = null;
			  }
          }
          else if (Input.GetKey(KeyCode.M)) //mirror
          {
			  if (isObjectHere)
			  {
				  _objects[slotIndex.x,slotIndex.y].AGameObject.SetActive(false);
				  _objects[slotIndex.x,slotIndex.y] = null;
			  }

			  LightCaveObject newMirror = GetFreeCaveObject(ECaveObjectType.Mirror);
			  newMirror.Init(0, GetPositionOfSlot(slotIndex.x, slotIndex.y), slotIndex.x, slotIndex.y);
			  _objects[slotIndex.x,slotIndex.y] = newMirror;
          }
          else if (Input.GetKey(KeyCode.C)) //crystal
          {
			  if (isObjectHere)
			  {
				  _objects[slotIndex.x,slotIndex.y].AGameObject.SetActive(false);
				  _objects[slotIndex.x,slotIndex.y] = null;
			  }

			  LightCaveObject newCrystal = GetFreeCaveObject(ECaveObjectType.Crystal);
			  newCrystal.Init(-1, GetPositionOfSlot(slotIndex.x, slotIndex.y), slotIndex.x, slotIndex.y);
			  _objects[slotIndex.x,slotIndex.y] = newCrystal;
          }
        }
      }
      
      protected virtual void LeftMouseUpByPosition(Vector2 downGamePos)
      {        
      }
      
      /// <summary>
      /// L reloads the level from the asset; the save and reset keys below need LevelData to be
      /// set.
      /// </summary>
      void EditorWork(Vector2 pos)
      {
        if (Input.GetKeyDown(KeyCode.L)) //load level
        {
          if (LevelData == null)
          {
            Debug.LogError("Select level!");
            return;           
          }
          ReloadFromData();
        }
        
        if (LevelData == null)
        {
          return;
        }
        
        if (Input.GetKeyDown(KeyCode.Alpha1)) //save level
        {
          // Rebuilds the level list from the grid in column order. Each object's current facing is
          // stored as both its solution and its start direction.
          LevelData.CaveObjects.Clear();
          
          for (int i = 0; i < WIDTH; i++)
          {
              for (int j = 0; j < HEIGHT; j++)
              {
                  if (_objects[i, j] != null)
                  {
                    LightCaveObjectData data;
                    data.X = i;
                    data.Y = j;
                    data.Direction = _objects[i, j].GetDirection();
                    data.DirectionStart = data.Direction;
                    data.ObjectType = _objects[i, j].ObjectType;                                 
                    
                    LevelData.CaveObjects.Add(data);
                  }
              }
          }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2)) //save start direction
        {
          // Updates only DirectionStart for list entries whose slot still holds an object. The
          // solution saved with key 1 is kept, and the current rotations become the starting ones.
          for (int i = 0; i < WIDTH; i++)
          {
              for (int j = 0; j < HEIGHT; j++)
              {
                  if (_objects[i, j] != null)
                  {
                    for(int k = 0; k < LevelData.CaveObjects.Count; k++)
                    {
                      if ((LevelData.CaveObjects[k].X == i) && (LevelData.CaveObjects[k].Y == j))
                      {
                        // LightCaveObjectData is a struct, so the list returns a copy that must be
                        // changed and written back.
                        LightCaveObjectData copy = LevelData.CaveObjects[k];
                        copy.DirectionStart = _objects[i, j].GetDirection();
                        LevelData.CaveObjects[k] = copy;
                      }
                    }                    
                  }
              }
          }
          
          Debug.Log("SAVED");
        }
        else if (Input.GetKeyDown(KeyCode.R)) //reset
        {
          // Snaps every object to its solution Direction without animation. It stops at the first
          // listed slot left empty, after earlier objects were already reset.
          for(int i = 0; i < LevelData.CaveObjects.Count; i++)
            {
                LightCaveObjectData data = LevelData.CaveObjects[i];
                LightCaveObject objectTest = _objects[data.X,data.Y];
				
				if (objectTest == null)
				{
					Debug.LogError("Can't restore - object was removed!");
					return;
				}
				
                objectTest.SetDirectionForce( data.Direction );
            }
			
			UpdateBeems();
        }
      }
      
      
    /// <summary>
    /// The build-index-0 scene skips setup, leaving the grid, beam map and pools null. When a
    /// GameManager exposes a UI camera, that camera is used; otherwise music and localisation are
    /// initialised here and the main camera is used. Either way, a scene object named "Canvas"
    /// supplies the scale and size for ToGamePos.
    /// </summary>
    void Awake()
	{
		if (SceneManager.GetActiveScene().buildIndex == 0) //CoreScene
        {
            return;
        }
        
        _objects = new LightCaveObject[WIDTH, HEIGHT];
		
		_beems = new Dictionary<string, LightCaveBeem>();
		
		_tempSlots = new List<GameObject>();
		
		_objectsPool = new Dictionary<ECaveObjectType, List<LightCaveObject>>();
        if(  Singleton<GameManager>.Instance != null
          && Singleton<GameManager>.Instance.GameFlow != null
          && Singleton<GameManager>.Instance.GameFlow.GetUICamera() != null){
          
          _uiCamera = Singleton<GameManager>.Instance.GameFlow.GetUICamera();
          
          Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
          _canvasScale = canvas.scaleFactor;
          _canvasRect = canvas.gameObject.GetComponent<RectTransform>();
        }else{
        	MusicManager.InitMusicManager();
        	Localer.Init();

          _uiCamera = Camera.main;
          Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
          _canvasScale = canvas.scaleFactor;
          _canvasRect = canvas.gameObject.GetComponent<RectTransform>();
         }
		
		_objectsPool.Add(ECaveObjectType.Mirror, new List<LightCaveObject>());
		_objectsPool.Add(ECaveObjectType.Crystal, new List<LightCaveObject>());
	}
	
	/// <summary>
	/// Builds one marker per slot, 220 in all, placed first among Container's children so they sit
	/// behind the pieces. Does nothing if markers already exist.
	/// </summary>
	private void CreateTempSlots()
	{
		if (_tempSlots.Count > 0)
		{
			return;
		}
		
		for(int i = 0; i < WIDTH; i++)
		{
			for(int j = 0; j < HEIGHT; j++)
			{
				GameObject slotGO = Object.Instantiate(TempSlotPrefab, Vector3.zero, Quaternion.identity);
				slotGO.transform.SetParent(Container, false);
				slotGO.transform.SetAsFirstSibling();
				slotGO.GetComponent<RectTransform>().anchoredPosition = GetPositionOfSlot(i, j);

				_tempSlots.Add(slotGO);
			}
		}
	}
	
	/// <summary>
	/// Destroys the markers and empties the list so CreateTempSlots can build them again.
	/// </summary>
	private void DestroyTempSlots()
	{
		for(int i = _tempSlots.Count - 1; i >= 0; i--)
		{
			Destroy(_tempSlots[i]);
		}
		
		_tempSlots.Clear();
	}
	
	/// <summary>
	/// Receives clicks forwarded by LightCaveObject.OnClick. A crystal refuses to rotate, so only a
	/// mirror turn retraces the beam.
	/// </summary>
	private void MirrorOnClick(Object mirrorObject)
	{
		if( (mirrorObject as LightCaveObject).Rotate() )
		{
			UpdateBeems();
		}
	}
	
	public RectTransform Container;
	public GameObject TempSlotPrefab;
	private List<GameObject> _tempSlots;
	
	/// <summary>
	/// Game-space pointer position from the last frame, used by UpdateInput to detect movement.
	/// </summary>
	private Vector2 _downGamePosOld;
	private bool _isTouchDevice = true;
	private int _currentTouchId = -1;
  	
  	/// <summary>
  	/// Set in Awake; ToGamePos relies on all three.
  	/// </summary>
  	private Camera _uiCamera;
  	private RectTransform _canvasRect;
  	private float _canvasScale;
  	}
}
