/*
 * Represents one mirror or crystal on the light-cave board, tracking its slot, facing and lit
 * state. The board calls Init when placing it and asks TryReflectBeam how a beam leaves it. During
 * a trace the board sets NewHighlight, then calls TryHighlight, which animates only when the lit
 * state changes. A click on its Button is forwarded up the hierarchy as MirrorOnClick, and Rotate
 * turns a mirror a quarter step with a short tween.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Core;
using DG.Tweening;

namespace minigames
{
	public class LightCaveObject : MonoBehaviour
	{
		public GameObject AGameObject;
		/// <summary>
		/// IsHighlighted is the lit state shown now; NewHighlight is set by the beam trace and
		/// applied by TryHighlight.
		/// </summary>
		[HideInInspector] public bool IsHighlighted;
		[HideInInspector] public int X;
		[HideInInspector] public int Y;
		[HideInInspector] public bool NewHighlight;
		
		public RectTransform ATransform;
        public CanvasGroup HighlightGroup;
        public GameObject HighlightObject;
		/// <summary>
		/// Fade time in seconds for a crystal's highlight.
		/// </summary>
		public float HighlightTime = -1;
		
		public ECaveObjectType ObjectType;
		
		/// <summary>
		/// Facing 0 to 3 in quarter turns. -1 means no facing, which crystals placed by the editor
		/// have, and skips rotation.
		/// </summary>
		private int _direction = -1;
		private const float ROTATION_TIME = 0.2f;
		
		private Button _btn;
		/// <summary>
		/// Number of parent steps OnClick climbs to find the receiver of MirrorOnClick; 2 means the
		/// grandparent.
		/// </summary>
		private int _cascadeLevel = 2;
		
		private bool _inRotation;
		/// <summary>
		/// Wires the Button to OnClick and turns off its keyboard navigation; skipped in the
		/// build-index-0 scene.
		/// </summary>
		void Awake()
		{
			if (SceneManager.GetActiveScene().buildIndex == 0) //CoreScene
        	{
            	return;
        	}
			
			_btn = GetComponent<Button>();
			
			if(_btn != null){
				_btn.onClick.AddListener(delegate() {
					OnClick();
				});
				Navigation navigation = _btn.navigation;
				navigation.mode = Navigation.Mode.None;
				_btn.navigation = navigation;
			}
		}
		
		/// <summary>
		/// Clicks during a rotation tween are dropped, so a second turn cannot start mid-animation.
		/// </summary>
		void OnClick()
		{
			if (_inRotation)
				return;
			
			Transform parent = this.transform.parent;
			
            if (_cascadeLevel > 1)
            {
                for(int i = 1; i < _cascadeLevel; i++)
                {
                    parent = parent.parent;
                }
            }
            
            parent.SendMessage("MirrorOnClick", this);
		}
		
		/// <summary>
		/// Sets the slot, moves the object to its canvas position, draws it above its siblings,
		/// clears the highlight and names the object by type and slot. It then applies the facing
		/// without animation.
		/// </summary>
		public void Init(int direction, Vector3 pos, int x, int y)
		{
			_inRotation = false;
			
			X = x;
			Y = y;
			
			IsHighlighted = false;
			
			ATransform.anchoredPosition = pos;
			ATransform.SetAsLastSibling();
			UnHighlightForce();
			
			AGameObject.name = ObjectType.ToString() + "_" + X.ToString() + "_" + Y.ToString();
			
			SetDirectionForce(direction);
		}
		
		/// <summary>
		/// For facing 1, start is -90: the object snaps to 0 and tweens back to -90 over 0.2 s, so
		/// each step reads as a quarter turn. _inRotation is cleared when the tween completes.
		/// </summary>
		public void SetDirection(int direction)
		{
			_inRotation = true;
			_direction = direction;
			
			if (_direction >= 0)
			{
				float start = - _direction * Mathf.PI/2 * Mathf.Rad2Deg;
				
				float finish = start + 90;
				
				ATransform.eulerAngles = new Vector3(0, 0, finish);
				
				LeanTween.value(AGameObject, finish, start, ROTATION_TIME).setOnUpdate(
				  (float val) => {
				  	ATransform.eulerAngles = new Vector3(0, 0, val);
                }).setOnComplete(
				  delegate {
				  	
				  _inRotation = false;
                });
			}
		}
		
		/// <summary>
		/// Sets the rotation to -90 degrees per step with no tween; facing 2 gives -180.
		/// </summary>
		public void SetDirectionForce(int direction)
		{
			_direction = direction;
			
			if (_direction >= 0)
			{
				ATransform.eulerAngles = new Vector3(0,0, - _direction * Mathf.PI/2 * Mathf.Rad2Deg);
			}
		}
		
		public int GetDirection()
		{
			return _direction;
		}
        
		/// <summary>
		/// Animates only on a change: a mirror toggles HighlightObject, and a crystal fades
		/// HighlightGroup alpha after cancelling any running fade. NewHighlight is then copied into
		/// IsHighlighted and cleared for the next trace.
		/// </summary>
		public void TryHighlight()
		{
            if (NewHighlight)
            {
                if (!IsHighlighted)
                {
                    if (IsMirror())
                    {
                        HighlightObject.SetActive(true);
                    }
                    else
                    {
                        LeanTween.cancel(HighlightGroup.gameObject);
                        
                        LeanTween.value(
                        HighlightGroup.gameObject, 
                         
                        HighlightGroup.alpha,
                        1, 
                        HighlightTime) 
                        .setOnUpdate((float val) => {
		        			HighlightGroup.alpha = val;
		    			});
                    }
                }
            }
            else
            {
                if (IsHighlighted)
                {
                    if (IsMirror())
                    {
                        HighlightObject.SetActive(false);
                    }
                    else
                    {
                        LeanTween.cancel(HighlightGroup.gameObject);
	                    
	                    LeanTween.value(
	                    HighlightGroup.gameObject, 
	                     
	                    HighlightGroup.alpha,
	                    0, 
	                    HighlightTime) 
	                    .setOnUpdate((float val) => {
			        		HighlightGroup.alpha = val;
			    		});
                    }
                }
            }
            
			IsHighlighted = NewHighlight;
			NewHighlight = false;
		}
        
        /// <summary>
        /// Clears both flags and hides the highlight at once, cancelling a running fade.
        /// </summary>
        public void UnHighlightForce()
        {
			IsHighlighted = false;
			NewHighlight = false;
			
			if (IsMirror())
            {
                HighlightObject.SetActive(false);
            }
            else
            {
                LeanTween.cancel(HighlightGroup.gameObject);
                HighlightGroup.alpha = 0;
            }
		}
		
		public bool IsCrystal()
		{
			return (ObjectType == ECaveObjectType.Crystal);
		}
		
		public bool IsMirror()
		{
			return (ObjectType == ECaveObjectType.Mirror);
		}
		
		/// <summary>
		/// Steps the facing 0, 1, 2, 3 and back to 0, playing a click sound; from -1 the next
		/// facing is 0. Returns false for a crystal so the board skips the retrace.
		/// </summary>
		public bool Rotate()
		{
			if (IsCrystal())
			{
				return false;
			}
			
			int newDir = _direction + 1;
			
			if (newDir > 3)
			{
				newDir = 0;
			}
			
			MusicManager.playSound("LC_mirror_clicked");
			SetDirection(newDir);
			
			return true;
		}
		
		/// <summary>
		/// Returns the new beam direction, or (0,0) when the beam stops. Each facing turns two
		/// incoming directions. Facing 0 sends a downward beam right and a leftward beam up. Facing
		/// 1 turns up into right and left into down. Facing 2 turns up into left and right into
		/// down. Facing 3 turns down into left and right into up. Any other hit, and any crystal,
		/// blocks the beam.
		/// </summary>
		public BoardPos TryReflectBeam(BoardPos dir)
		{
			BoardPos result = new BoardPos(0,0);
			
			if (IsCrystal())
			{
				return result;
			}

			switch (_direction)
			{
			case 0:
				if (dir.y == -1)
				{
					return new BoardPos(1,0);
				}
				if (dir.x == -1)
				{
					return new BoardPos(0,1);
				}
				break;
			case 1:
				if (dir.y == 1)
				{
					return new BoardPos(1,0);
				}
				if (dir.x == -1)
				{
					return new BoardPos(0,-1);
				}
				break;
			case 2:
				if (dir.y == 1)
				{
					return new BoardPos(-1,0);
				}
				if (dir.x == 1)
				{
					return new BoardPos(0,-1);
				}
				break;
			case 3:
				if (dir.y == -1)
				{
					return new BoardPos(-1,0);
				}
				if (dir.x == 1)
				{
					return new BoardPos(0,1);
				}
				break;
			}

			return result;
		}
	}
}
