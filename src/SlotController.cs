/*
 * One reel of the slot machine. Awake reads the item height and stacks the items in a random
 * cyclic order. After StartTween, Update moves every item down each frame and wraps any item that
 * falls three heights below zero to just above the highest one. Speed eases down over spinTime;
 * once it is below minSpeed and the win item wraps, the reel brakes until the win item sits near y
 * 0, then calls OnStopSpin on the machine controller. Blink then flashes the win item's Glow
 * image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotController : MonoBehaviour {

    public float maxSpeed;
    public float minSpeed;

    public float spinTime;
    public int winPosition;

    public List<GameObject> objectsInSlot;

    public float currentSpeed;

    private float offset;
    private float currentTime;
    private float itemHeight;
    public int itemOnTop;


    private bool needStop;

    public bool isTween;

    private SlotMachineController _slotMachineController;

    Transform myTransform;
    /// <summary>
    /// Caches base.transform on first access and returns the cached value after that.
    /// </summary>
    public new Transform transform
    {
        get
        {
            if (myTransform == null)
            {
                myTransform = base.transform;
            }
            return myTransform;
        }
    }

    #region Unity lifecycle

    void Awake()
    {
        // Every item is spaced by the first item's height.
        itemHeight = objectsInSlot[0].GetComponent<RectTransform>().sizeDelta.y;

        InitializeSlot();
    }

    void Update()
    {
        if (isTween)
            RotateCylinder();
    }

    #endregion

    #region  ---------------- PUBLIC METHODS ----------------
    private void InitializeSlot()
    {
        isTween = false;
        // For example, with 5 items and a random start of 3, items 3, 4, 0, 1 and 2 get y values
        // of 3h, 2h, h, 0 and -h.
        var randomItem = Random.Range(0, objectsInSlot.Count);

        for (int i = 0; i < objectsInSlot.Count; i++)
        {
            SetYPosition(objectsInSlot[randomItem], (objectsInSlot.Count - i - 2) * itemHeight);
            randomItem = randomItem < objectsInSlot.Count - 1 ? randomItem + 1 : 0;
        }

    }

    public void StartTween(SlotMachineController slotMachineController)
    {
        _slotMachineController = slotMachineController;

        // A call during a spin only updates the callback target; it does not restart the spin.
        if (isTween == false)
        {
            currentSpeed = maxSpeed;
            isTween = true;

            needStop = false;
            currentTime = 0;
        }

    }

    private void RotateCylinder()
    {
        if (currentSpeed > minSpeed)
        {
            // Speed goes from maxSpeed at time 0 to minSpeed-1 at spinTime, so it falls below
            // minSpeed and this branch stops. For example, with max 2000, min 500 and spinTime 2,
            // at t=1 the speed is lerp(499, 2000, 0.5) = 1249.5. Each frame's step is clamped
            // between 1 and one item height.
            currentSpeed = Mathf.Lerp(minSpeed - 1, maxSpeed, 1 - (currentTime / spinTime));
            offset = Mathf.Clamp(Time.deltaTime * currentSpeed, 1, itemHeight);

            currentTime += Time.deltaTime;
        }

        if (needStop == true)
        {
            // The win item counts as aligned when its y is within about 5 units of zero. This
            // check runs before this frame's move.
            if (Mathf.Round(objectsInSlot[winPosition].transform.localPosition.y / 10f) == 0)
            {
                isTween = false;

                _slotMachineController.OnStopSpin();
            }

            // Brakes at 280 units per second squared down to a floor of 20, with a step of at
            // least 1 per frame, so the reel keeps creeping until it is aligned.
            currentSpeed = Mathf.Clamp(currentSpeed - Time.deltaTime * 280, 20, float.PositiveInfinity);
            offset = Mathf.Clamp(Time.deltaTime * currentSpeed, 1, float.PositiveInfinity);
        }

        for (int i = 0; i < objectsInSlot.Count; i++)
        {
            objectsInSlot[i].transform.localPosition -= new Vector3(0, offset, 0);
            if (objectsInSlot[i].transform.localPosition.y <= -itemHeight * 3)
            {
                MoveToTop(objectsInSlot[i]);
                // The stop phase only begins when the win item wraps after the slowdown, so it
                // starts from the top of the stack.
                if (currentSpeed < minSpeed && i == winPosition)
                {
                    needStop = true;
                }
            }
        }
    }

    #endregion

    #region ---------------- PRIVATE METHODS ----------------
    private void MoveToTop(GameObject item)
    {
        // The wrapped item is the lowest one, so the maximum comes from the others; placing it one
        // height above keeps the spacing without gaps.
        var maxItemYPosition = objectsInSlot[0].transform.localPosition.y;
        for (int i = 1; i < objectsInSlot.Count; i++)
        {
            maxItemYPosition = Mathf.Max(maxItemYPosition, objectsInSlot[i].transform.localPosition.y);
        }

        SetYPosition(item, maxItemYPosition + itemHeight);
    }

    private void SetYPosition(GameObject item, float y)
    {
        item.transform.localPosition = new Vector3(item.transform.localPosition.x, y, item.transform.localPosition.z);
    }

    #endregion

    public void Blink()
    {
        var outline = objectsInSlot[winPosition].transform.Find("Glow").GetComponent<Image>();

        // The value runs from 7 to 1 over 2.4 seconds, and the glow shows while the truncated
        // value is even (6, 4, 2), giving about three flashes, then it ends off.
        LeanTween.value(gameObject, 7, 1, 2.4f)
            .setOnUpdate((float val) =>
            {
                outline.enabled = ((int) val % 2 == 0);
            }).setOnComplete(() =>
            {
                outline.enabled = false;
            });
    }
}
