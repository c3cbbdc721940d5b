 /*
  * Holds references assigned in the inspector for a power-up refill window: sprite lists, caption,
  * icon, cost text and two buttons, with no behaviour of its own.
  */
 using LeanTween3D;
 using System.Collections.Generic;
 using TMPro;
 using UnityEngine;
 using UnityEngine.UI;
 
 public class PowerUpsRefillWindow : MonoBehaviour
 {
     public List<Sprite> _powerUpSprites;
     public List<Sprite> iconSprites;
 
     public Image x2;
     public TextMeshProUGUI _caption;
     public Image _icon;
     public Button gemsButton;
     public Button watchAddButton;
     public TextMeshProUGUI cost;
 }
