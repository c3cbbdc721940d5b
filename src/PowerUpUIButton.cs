 /*
  * Turns pointer events into a SendMessage to an ancestor object, naming the method as this
  * object's name plus "OnClick" or "OnDragged". Each send can play a click sound and then blocks
  * further sends until a timeout, invoked by name, sets _active back to true. Enable respects that
  * lockout, and IsActive requires both the lockout to be over and the button to be interactable.
  */
 using UnityEngine;
 using UnityEngine.EventSystems;
 using UnityEngine.UI;
 
 public class PowerUpUIButton : MonoBehaviour
 {
     bool _active = true;
     Button _btn;
 
     void Awake()
     {
         _btn = GetComponent<Button>();
 
         //========== Turn off long selection on first button
 
         var nav = _btn.navigation;
         // Turning navigation off stops the button from keeping a selected state.
         nav.mode = Navigation.Mode.None;
         _btn.navigation = nav;
     }
 
     public bool ClickSound = true;
     public int CascadeLevel = 1;
 
     public void PointerDown( BaseEventData data = null)
     {
     }
 
     private void SendMessageToHandler(string message)
     {
         if (!_active)
         {
             return;
         }
 
         if (ClickSound)
         {
             MusicManager.playSound("button_click");
         }
 
         _active = false;
         // antiMuliClick is invoked by name after the timeout and sets _active back to true.
         Invoke("antiMuliClick", UIConsts.ANTI_MULTI_CKLICK_TIMEOUT);
 
         var parent = transform.parent;
         // CascadeLevel 1 targets the direct parent; 3 climbs two more levels, to the
         // great-grandparent.
         if (CascadeLevel > 1)
         {
             for (int i = 1; i < CascadeLevel; i++)
             {
                 parent = parent.parent;
             }
         }
         // For an object named "Bomb", a click sends "BombOnClick"; RequireReceiver makes Unity
         // report an error if no component handles it.
         parent.SendMessage(name + message, null, SendMessageOptions.RequireReceiver);
     }
 
     public void PointerBeginDrag(BaseEventData data = null)
     {
         SendMessageToHandler("OnDragged");
     }
 
     public void PointerClick(BaseEventData data = null)
     {
         SendMessageToHandler("OnClick");
     }
 
     private void antiMuliClick()
     {
         _active = true;
     }
 
     public void Disable()
     {
         _btn.interactable = false;
     }
 
     public void Enable()
     {
         // While the lockout is running, Enable leaves the button non-interactable.
         if (_active)
         {
             _btn.interactable = true;
         }
     }
 
     public bool IsActive()
     {
         return (_active && _btn.interactable);
     }
 
 }
