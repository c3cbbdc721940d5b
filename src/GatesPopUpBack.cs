/*
 * Forwards pointer enter and exit on a popup backing to Transf's parent as OnOver and OnExit
 * messages.
 */
using UnityEngine;
/////********* Script on Back static Block point for  ButtonClose, off/On pointer ************
public class GatesPopUpBack : MonoBehaviour
{
    public Transform Transf;
    public void OnOver() 
    {
        Transf.parent.SendMessage("OnOver");
    }
	public void OnExit()
    {
        Transf.parent.SendMessage("OnExit");
    }
}
