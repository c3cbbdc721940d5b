/*
 * This row of a friend list sends each checkbox change to the parent SelectFriendsScript when one
 * is set, and its row button flips the checkbox.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendElementController : MonoBehaviour
{
    public Text FriendName;
    public Toggle CheckBox;
    public SelectFriendsScript Parent;

    public void OnCheckBoxChangeState(bool state)
    {
        if (Parent != null)
        {
            Parent.OnItemStateChanged(this, state);
        }
    }

    public void ModeButtonOnClick()
    {
        CheckBox.isOn = !CheckBox.isOn;
    }
    
}
