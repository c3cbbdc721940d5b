/*
 * Plays a bag opening and closing animation by showing one Image frame at a time, with only the
 * current frame opaque. An add-item event opens the bag, stepping forward one frame every `Speed`
 * seconds. It also extends the close timer to the longest time requested. Once fully opened,
 * Update counts the timer down and then steps back to frame 0. When closed, the bag group is
 * hidden and the buttons group is shown again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagOpener : MonoBehaviour
{
    public float Speed = 0.025f;
    private BagState _state;
    private float _timeToClose;
    public CanvasGroup ButtonsGroup;
    private int _currentFrame;
    public List<Image> Frames;
    public CanvasGroup Group;
    private void Awake()
    {
        EventManager.OnNeedAddItemToBagEvent += OnNeedAddItemToBag;
        CloseBagForce();
    }

    private void OnDestroy()
    {
        EventManager.OnNeedAddItemToBagEvent -= OnNeedAddItemToBag;
    }

    private void OnNeedAddItemToBag(EventData e)
    {
        // The "time" entry must hold a boxed float, or the cast throws.
        float time = (float)e.Data["time"];
        if (_state == BagState.Closed || _state == BagState.Closing)
            OpenBag();
        // Keeps the longest request, e.g. 2 s left and a 1 s request leaves 2 s. OpenBag has just
        // zeroed the timer, so a reopen uses only the new time.
        _timeToClose = Mathf.Max(time, _timeToClose);
    }

    private void Update()
    {
        if (_state == BagState.Opened)
        {
            // The countdown runs only in Opened, so time spent opening does not shorten the open
            // period.
            _timeToClose -= Time.deltaTime;
            if (_timeToClose <= 0)
            {
                CloseBag();
            }
        }
        // The T key also restarts opening from the current frame, whatever the state.
        if (Input.GetKeyDown(KeyCode.T))
        {
            OpenBag();
        }
    }

    private void CloseBagForce()
    {
        _state = BagState.Closed;
        LeanTween.cancel(ButtonsGroup.gameObject);

        ButtonsGroup.alpha = 0.0f;
        SetFrameForce(0);
        _timeToClose = 0;

        ButtonsGroup.alpha = 1.0f;
        Group.alpha = 0.0f;
    }

    private void CloseBag()
    {
        _state = BagState.Closing;
        // Stops a pending opening step so the two Invoke chains never run together; closing
        // resumes from whatever frame is showing.
        CancelInvoke();
        _timeToClose = 0;
        PlayingClosing();
    }

    private void OpenBag()
    {
        _state = BagState.Opening;
        _timeToClose = 0;
        // Cancels pending closing steps, so an interrupted close reverses from its current frame.
        CancelInvoke();
        PlayingOpening();

        ButtonsGroup.alpha = 0.0f;
        Group.alpha = 1.0f;
    }

    private void SetFrameForce(int f)
    {
        _currentFrame = f;
        for (int i = 0; i < Frames.Count; ++i)
        {
            LeanTween.cancel(Frames[i].gameObject);
            Color c = Frames[i].color;
            if (f == i)
                c.a = 1.0f;
            else
                c.a = 0.0f;

            Frames[i].color = c;
        }
    }
    private void PlayingClosing()
    {
        // Frame 0 reached: the bag counts as closed and the buttons become visible again.
        if (_currentFrame == 0)
        {
            _state = BagState.Closed;
            ButtonsGroup.alpha = 1.0f;
            Group.alpha = 0.0f;
            return;
        }
        Helpers.SetImageAlpha(Frames[_currentFrame], 0.0f);
        --_currentFrame;
        Helpers.SetImageAlpha(Frames[_currentFrame], 1.0f);
        Invoke("PlayingClosing", Speed);
    }

    private void PlayingOpening()
    {
   
        // At the last frame the chain stops and the Update countdown begins.
        if (_currentFrame == Frames.Count - 1)
        {
            _state = BagState.Opened;
            return;
        }

        Helpers.SetImageAlpha(Frames[_currentFrame], 0.0f);
        ++_currentFrame;
        Helpers.SetImageAlpha(Frames[_currentFrame], 1.0f);

        Invoke("PlayingOpening", Speed);
    }
}
