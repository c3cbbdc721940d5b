/*
 * Drives a villager that wanders between random checkpoints on a navigation mesh. Update watches
 * for arrival; on arrival the villager either picks a new point at once or runs a coroutine that
 * stops the agent, plays the checkpoint's directional clip, waits and then moves on. LateUpdate
 * turns movement into animator direction values and sets sprite sorting from the tile underneath.
 * The _playAnimation flag is shared state: while it is set, arrival checks, facing and sorting
 * updates all pause. A global event can fade the villager in or out and stop or resume its agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(NavMeshAgent))]
public class PersLocomotion : MonoBehaviour {

    [SerializeField]
    private float _minChangeDirectionTimer;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Transform _spriteTransform;
    [SerializeField]
    private Tilemap _tilemap;
    [SerializeField]
    private SpriteRenderer _avatarSprite;
    [SerializeField]
    private SpriteRenderer _avatarShadow;
    [SerializeField]
    private NavMeshAgent _navAgent;
    [SerializeField]
    private VillageNavigation _navigation;

    /// <summary>
    /// Set for the whole arrival coroutine; it keeps Update from firing another arrival while the
    /// agent sits at its point.
    /// </summary>
    private bool _playAnimation;
    private NavigationCheckPoint _navDestination;

    private const string _speedX = "speedX";
    private const string _speedY = "speedY";

    private const string _animType = "animType";

    private Vector3 _prevPosition;
    private float _lastRotateTime;
    private float _difX;
    private float _difY;

    private int _valueX;
    private int _valueY;

    private const string _placeLayerName1 = "place_layer_1";
    private const string _placeLayerName2 = "place_layer_2";
    private const string _placeLayerName3 = "place_layer_3";
    private const string _placeLayerName4 = "place_layer_4";
    private const string _placeLayerName5 = "place_layer_5";

    private const int _placeLayerNumber1 = 136;
    private const int _placeLayerNumber2 = 117;
    private const int _placeLayerNumber3 = 81;
    private const int _placeLayerNumber4 = 63;
    private const int _placeLayerNumber5 = 55;

    private const float _minMotionDist = 0.0f;

    void Awake()
    {
        // Subscribing in Awake and unsubscribing in OnDestroy keeps the handler registered for
        // exactly the object's lifetime, including while it is inactive.
        EventManager.OnPersSetActiveEvent += OnPersSetActiveEvent;
    }

    void Start()
    {
        // The first direction sample is measured from the spawn position.
        _prevPosition = this.transform.position;
        _lastRotateTime = Time.time;
        SetNextDestination();
    }

    private void Update()
    {
        if (!_playAnimation)
        {
            CheckDestPoint();
        }
    }

    private void LateUpdate()
    {
        if (!_playAnimation)
        {
            CorrectRotation();
            CorrectOrderLayer();
        }
    }

    void OnDestroy()
    {
        EventManager.OnPersSetActiveEvent -= OnPersSetActiveEvent;
    }

    /// <summary>
    /// Expects a "persName" string and a "state" bool in the event data, and reacts only when the
    /// name matches this object's name in any letter case.
    /// </summary>
    private void OnPersSetActiveEvent(EventData eData)
    {
        if ((((string)eData.Data["persName"]).ToLower() == gameObject.name.ToLower()))
        {
            bool state = (bool)eData.Data["state"];
            SetActivePers(state);
        }
    }

    private void CheckDestPoint()
    {
        // Arrival means within 0.1 units of the target along the agent's path.
        if (!_navAgent.pathPending &&
            _navAgent.remainingDistance < 0.1f &&
            !_playAnimation)
        {
            OnArrivedToDestination();
        }
    }

    private void OnArrivedToDestination()
    {
        if (_navDestination.AnimationType == 0)
        {
            SetNextDestination();
        }
        else
        {
            StartCoroutine(PlayAnimation());
        }
    }

    IEnumerator PlayAnimation()
    {
        // Set before anything else, so no further arrival can start while this coroutine runs.
        _playAnimation = true;

        StopNavAgent();

        _animator.SetInteger(_animType, _navDestination.AnimationType);

        // For example, an object named "Pers" at a type-2 point while facing down, with AnimDown
        // set to "down", asks for the clip "pers_2_down".
        string animName = this.gameObject.name.ToLower() + "_" + _navDestination.AnimationType + "_" + GetAnimPrefix();

        float animTime = ClipLenght(animName);

        if (animTime > 0)        
            _animator.Play(animName);
        else
            _animator.Play("UnknownState");

        // Waits for the longer of the configured length and the clip length; a missing clip
        // returns -1, so only AnimationLenght counts.
        yield return new WaitForSeconds(Mathf.Max(_navDestination.AnimationLenght, animTime));

        SetNextDestination();

        _playAnimation = false;
    }

    /// <summary>
    /// Searches every clip in the controller by name, ignoring case, and returns -1 when none
    /// matches.
    /// </summary>
    private float ClipLenght(string clipName)
    {
        float lenght = -1;        

        foreach (var clip in _animator.runtimeAnimatorController.animationClips)
        {
            if (clip.name.ToLower().Equals(clipName.ToLower()))
            {
                lenght = clip.length;
                break;
            }
        }

        return lenght;
    }

    
    private void SetNextDestination()
    {
        // The current destination is passed in, so the navigation component can take the previous
        // point into account when it chooses the next one.
        _navDestination = _navigation.GetRandomCheckPoint(_navDestination);
        _animator.SetInteger(_animType, 1);

        // The agent is stopped during an arrival animation and must be resumed before a new
        // destination can move it.
        if (_navAgent.isStopped)
            ResumeNavAgent();

        _navAgent.SetDestination(_navDestination.transform.position);
    }

    private void CorrectRotation()
    {
        // Facing changes only once _minChangeDirectionTimer has passed since the last real change.
        // _prevPosition is updated only when this branch runs, so the delta covers the whole
        // interval and small jitter does not flip the sprite.
        if (this.transform.position != _prevPosition &&
            Time.time > _lastRotateTime + _minChangeDirectionTimer)
        {
            _difX = this.transform.position.x - _prevPosition.x;
            _difY = this.transform.position.y - _prevPosition.y;

            // Only the sign of each axis is kept, giving -1, 0 or 1 for the animator's speedX and
            // speedY.
            if (_difX > 0)
            {                
                SetDirectionX(1);
            }
            else if (_difX < 0)
            {
                SetDirectionX(-1);
            }
            else
            {
                SetDirectionX(0);
            }

            if (_difY > 0)
            {
                SetDirectionY(1);
            }
            else if (_difY < 0)
            {
                SetDirectionY(-1);
            }
            else
            {
                SetDirectionY(0);
            }

            _prevPosition = this.transform.position;            
        }


        // Runs every frame, even when no direction was updated.
        _spriteTransform.rotation = Quaternion.FromToRotation(this.transform.rotation.eulerAngles, Vector3.zero);
    }

    private void SetDirectionX(int val)
    {
        // The timestamp is refreshed only on an actual change, so the delay counts from the last
        // real turn.
        if (_valueX != val)
        {
            _lastRotateTime = Time.time;
            _animator.SetInteger(_speedX, val);
            _valueX = val;
        }
    }

    private void SetDirectionY(int val)
    {
        if (_valueY != val)
        {
            _lastRotateTime = Time.time;
            _animator.SetInteger(_speedY, val);
            _valueY = val;
        }
    }

    /// <summary>
    /// Picks a fixed sorting order from the name of the tile under the villager; an empty cell or
    /// an unlisted tile name leaves the previous order in place.
    /// </summary>
    private void CorrectOrderLayer()
    {
        if (_tilemap != null)
        {
            Vector3Int pos = _tilemap.WorldToCell(transform.position);
            TileBase tile = _tilemap.GetTile(pos);
            if (tile != null)
            {
                if (tile.name == _placeLayerName1)
                {
                    SetOrderLayer(_placeLayerNumber1);
                }
                else if (tile.name == _placeLayerName2)
                {
                    SetOrderLayer(_placeLayerNumber2);
                }
                else if (tile.name == _placeLayerName3)
                {
                    SetOrderLayer(_placeLayerNumber3);
                }
                else if (tile.name == _placeLayerName4)
                {
                    SetOrderLayer(_placeLayerNumber4);
                }
                else if (tile.name == _placeLayerName5)
                {
                    SetOrderLayer(_placeLayerNumber5);
                }
            }
        }
    }

    private void SetOrderLayer(int orderNum)
    {
        _avatarSprite.sortingOrder = orderNum;
        // The shadow sits one step below the sprite so it always draws behind it.
        _avatarShadow.sortingOrder = orderNum - 1;
    }

    private void StopNavAgent()
    {
        _navAgent.isStopped = true;
    }

    private void ResumeNavAgent()
    {
        _navAgent.isStopped = false;
    }

    /// <summary>
    /// Maps the last direction pair to one of the checkpoint's eight clip suffixes. For example,
    /// (1, -1) gives AnimDownRight; (0, 1), and (0, 0) when standing still, both fall through to
    /// AnimTop.
    /// </summary>
    private string GetAnimPrefix()
    {
        if (_valueX == 0 && _valueY == -1)
        {
            return _navDestination.AnimDown;
        }
        
        if (_valueX == -1 && _valueY == 0)
        {
            return _navDestination.AnimLeft;
        }
        
        if (_valueX == 1 && _valueY == 0)
        {
            return _navDestination.AnimRight;
        }
        
        if (_valueX == 1 && _valueY == 1)
        {
            return _navDestination.AnimTopRight;
        }
        
        if (_valueX == 1 && _valueY == -1)
        {
            return _navDestination.AnimDownRight;
        }
        
        if (_valueX == -1 && _valueY == 1)
        {
            return _navDestination.AnimTopLeft;
        }
        
        if (_valueX == -1 && _valueY == -1)
        {
            return _navDestination.AnimDownLeft;
        }
        
        return _navDestination.AnimTop;        
    }

    /// <summary>
    /// Showing resumes the agent and hiding stops it at once; the fade then follows over half of
    /// SHOW_TWEEN_TIME.
    /// </summary>
    private void SetActivePers(bool state)
    {
        float alphaNum = 0;

        if (state)
        {
            alphaNum = 1f;
            ResumeNavAgent();
        }
        else
        {
            alphaNum = 0f;
            StopNavAgent();
        }

        // The tween is skipped when the sprite already has the target alpha.
        if (alphaNum != _avatarSprite.color.a)
        {
            // Starting from white means any tint on the sprite or the shadow is replaced by plain
            // white with the tweened alpha.
            Color col = Color.white;

            LeanTween.value(this.gameObject, _avatarSprite.color.a, alphaNum, UIConsts.SHOW_TWEEN_TIME * 0.5f).setOnUpdate((float val) =>
            {
                col.a = val;
                _avatarSprite.color = col;
                _avatarShadow.color = col;
            });
        }
    }
}
