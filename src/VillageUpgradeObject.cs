/*
 * Drives one village building through a state machine with integer codes: -1 before the first
 * Init, 0 default (plain building shown), 1 highlighted (upgraded art blinking with pooled hint
 * particles) and 99 upgraded. Init and SetState route to the matching Set...State method, and each
 * checks _currentState, so repeating a state does nothing and state 99 is never left. Update runs
 * the blink every frame while highlighted and advances the ZActionWorker that moves the unlock
 * particles. Those particles are spawned by a global event that names this object's Type, and they
 * fly along a spline from a given canvas position toward each upgrade particle anchor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VillageUpgradeObject : MonoBehaviour
{
    [SerializeField]
    GameObject _unlockParticlePrefab;
    public GameData.UpgradeName Type;
    [SerializeField]
    Transform defTransform;
    [SerializeField]
    Transform upgTransform;
    [SerializeField]
    Transform upgParticles;

    /// <summary>
    /// Blink colour: white whose alpha is overwritten on every Blink call.
    /// </summary>
    Color _color;
    List<SpriteRenderer> _blinkSprites;
    ZActionWorker _worker;
    List<GameObject> _particles;
    int _currentState = -1;

    void Awake()
    {
        _particles = new List<GameObject>();
        _color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        _blinkSprites = new List<SpriteRenderer>();
        _worker = new ZActionWorker();
        // Subscribes to a static event; OnDestroy removes the handler so the event never calls a
        // destroyed object.
        EventManager.OnSpawnUpgradeUnlockParticlesEvent += OnSpawnUpgradeUnlockParticles;
    }
    void OnDestroy()
    {
        EventManager.OnSpawnUpgradeUnlockParticlesEvent -= OnSpawnUpgradeUnlockParticles;
    }

    void Update()
    {
        if (_currentState == 1)
        { 
            Blink();
        }
        // The worker runs every frame in any state, so flights already started finish even after
        // the state changes.
        _worker.UpdateActions(Time.deltaTime);
    }
    void OnSpawnUpgradeUnlockParticles(EventData eData)
    {
        // Both keys are required; events for None or for another building's Type are ignored.
        if (eData.Data.ContainsKey("upgrade") && eData.Data.ContainsKey("startPos"))
        {
            var upgrade = (GameData.UpgradeName)eData.Data["upgrade"];
            var startPos = (Vector3)eData.Data["startPos"];
            if (upgrade != GameData.UpgradeName.None)
            {
                if (upgrade == Type)
                {
                    SpawnUnlockParticles(startPos);
                }
            }
        }
    }
    /// <summary>
    /// Sends one particle for each direct child of upgParticles, from startPos toward that child's
    /// place on the canvas.
    /// </summary>
    void SpawnUnlockParticles(Vector3 startPos)
    {
        if (upgParticles != null)
        {
            foreach (Transform child in upgParticles)
            {
                var canvas = transform.root.Find("/UICanvas");
                var canvasRect = canvas.GetComponent<RectTransform>();

                Vector3 viewportPosition = Camera.main.WorldToScreenPoint(child.position);
                // Screen pixels are scaled to canvas units and shifted by half the canvas size,
                // giving coordinates measured from the canvas middle: with a 1920-pixel screen and
                // a 1080-unit canvas, x = 960 becomes 960 × 0.5625 − 540 = 0.
                viewportPosition.x = (viewportPosition.x * (canvasRect.rect.width / Screen.width)) - (canvasRect.rect.width / 2);
                viewportPosition.y = (viewportPosition.y * (canvasRect.rect.height / Screen.height)) - (canvasRect.rect.height / 2);
                GameObject unlockParticle = Instantiate(_unlockParticlePrefab, canvas, false);
                unlockParticle.transform.localPosition = startPos;

                var action1Spline = Singleton<GameManager>.Instance.GameData.XMLSplineData["ItemMoveOutOfInventory"];
                // The flight takes 0.5 seconds less than VILLAGE_FLYPARTICLE_TIME, and the object
                // is destroyed 0.5 seconds after that time, so it stays about one second after it
                // lands.
                MoveSplineAction itemFly1 = new MoveSplineAction(unlockParticle, action1Spline, startPos, viewportPosition, UIConsts.VILLAGE_FLYPARTICLE_TIME - 0.5f);
                _worker.AddParalelAction(itemFly1);

                Destroy(unlockParticle, UIConsts.VILLAGE_FLYPARTICLE_TIME + 0.5f);
            }
        }
    }

    /// <summary>
    /// Shows the plain building and hides the upgraded art and hint particles; it does nothing in
    /// state 99.
    /// </summary>
    void SetDefaultState()
    {
        if (_currentState != 0)
        {
            if (_currentState == 99)
            {
                return;
            }
            if(_currentState == 1)
            {
                StopBlink();
            }

            if (defTransform != null)
            {
                if (_currentState == -1)
                {
                    defTransform.gameObject.SetActive(true);
                }
                else
                {
                    defTransform.gameObject.SetActive(true);
                }
            }
            if (upgTransform != null)
            {
                upgTransform.gameObject.SetActive(false);
                RemoveHintParticles();
            }
            _currentState = 0;
        }
    }
    /// <summary>
    /// Shows only the upgraded art and drops any blink and hint particles; once set, state 99
    /// stays.
    /// </summary>
    void SetUpgradedState()
    {
        if (_currentState != 99)
        {
            if (_currentState == 1)
            {
                StopBlink();
            }
            if (defTransform != null)
            {
                defTransform.gameObject.SetActive(false);
            }
            if (upgTransform != null)
            {
                if (_currentState == -1)
                {
                    upgTransform.gameObject.SetActive(true);
                    RemoveHintParticles();
                }
                else
                {
                    upgTransform.gameObject.SetActive(true);
                    RemoveHintParticles();
                }
            }
            _currentState = 99;
        }
    }
    /// <summary>
    /// Hides the plain building and makes the upgraded art blink with hint particles; it is skipped
    /// when already highlighted or upgraded.
    /// </summary>
    void SetHiglightState()
    {
        if ((_currentState != 1) && (_currentState != 99))
        { 
            if (defTransform != null)
            {
                defTransform.gameObject.SetActive(false);
            }
            if (upgTransform != null)
            {
                StartBlink(upgTransform);
                CreateHintParticles();
            }
            _currentState = 1;
        }
    }

    /// <summary>
    /// For each direct child with a SpriteRenderer, takes a pooled particle system and shapes its
    /// emission to that sprite.
    /// </summary>
    void CreateHintParticles()
    {
        if (upgTransform != null)
        {
            foreach (Transform child in upgTransform)
            {
                var sprite = child.GetComponent<SpriteRenderer>();
                if (sprite != null)
                {
                    var particleObj = Singleton<GameManager>.Instance.VillageParticlesPool.GetPooledObject();
                    var shape = particleObj.GetComponent<ParticleSystem>().shape;
                    shape.shapeType = ParticleSystemShapeType.SpriteRenderer;
                    shape.meshShapeType = ParticleSystemMeshShapeType.Sprite;
                    shape.sprite = sprite.sprite;

                    // The object sits at the sprite's bounds centre, and the shape is offset by
                    // the negated centre, so the emission outline lines up with the sprite drawn
                    // at the child's position.
                    particleObj.transform.position = child.position + sprite.sprite.bounds.center;
                    shape.position = new Vector3(-sprite.sprite.bounds.center.x, -sprite.sprite.bounds.center.y, sprite.sprite.bounds.center.z);
                    particleObj.SetActive(true);
                    _particles.Add(particleObj);
                }
            }
        }
    }
    /// <summary>
    /// Deactivates every tracked particle object and forgets it.
    /// </summary>
    void RemoveHintParticles()
    {
        if (_particles != null)
        {
            for (int i = 0; i < _particles.Count; i++)
            {
                _particles[i].SetActive(false);
            }
            _particles.Clear();
        }
    }
    /// <summary>
    /// Clears any earlier blink list first, then collects the direct child sprites whose alpha
    /// Blink will drive.
    /// </summary>
    void StartBlink(Transform transf)
    {
        if (_blinkSprites != null && _blinkSprites.Count > 0)
        {
            StopBlink();
        }
        transf.gameObject.SetActive(true);
        foreach (Transform child in transf)
        {
            var sprite = child.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                _blinkSprites.Add(sprite);
            }
        }
    }
    /// <summary>
    /// Passes each blinking sprite to Helpers.FadeInSprite with 0.2 seconds, then empties the list
    /// so Blink stops changing it.
    /// </summary>
    void StopBlink()
    {
        if (_blinkSprites != null && _blinkSprites.Count > 0)
        {
            for (int i = 0; i < _blinkSprites.Count; i++)
            {
                Helpers.FadeInSprite(_blinkSprites[i], 0.2f);
            }
            _blinkSprites.Clear();
        }
    }
    void Blink()
    {
        if (_blinkSprites != null && _blinkSprites.Count > 0)
        {
            // PingPong gives 0 to 0.35, so tmp runs from 0.3 to 0.65 and alpha from 0.65 to 1.0;
            // at Time.time 0.25 the value is 0.15, so tmp is 0.45 and alpha 0.8.
            float tmp = Mathf.PingPong(Time.time * 0.6f, 0.65f - 0.3f) + 0.3f;
            _color.a = tmp + 0.35f;
            for (int i = 0; i < _blinkSprites.Count; i++)
            {
                _blinkSprites[i].color = _color;
            }
        }
    }
    /// <summary>
    /// Codes other than 0, 1 and 99 fall back to the default state.
    /// </summary>
    public void Init(int state)
    {
        switch (state)
        {
            case 0:
                SetDefaultState();
                break;
            case 1:
                SetHiglightState();
                break;
            case 99:
                SetUpgradedState();
                break;
            default:
                SetDefaultState();
                break;
        }
    }
    public void SetState(int state)
    {
        Init(state);
    }
}
