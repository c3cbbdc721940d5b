/*
 * Holds references for a cursor selection entry: the selection and cursor images, a name, and
 * state flags.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomCursorSelector : MonoBehaviour {

	public Image Selection { get; set;}
	public Image CursorSelected { get; set; }
	public Image CursorUnselected { get; set; }
	public string CursorName;

	private bool _isSelected;
	private bool _isHided;

	private EventTrigger _eventTrigger;
}
