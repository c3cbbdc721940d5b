/*
 * Initialises the viewer on Start and, half a second later, requests the dialogue named in
 * m_dialogsName.
 */
using UnityEngine;

public class TestDialogsScript : MonoBehaviour
{
    public DialogsViewer m_Viewer;
    public string m_dialogsName = "dialog_1";

    // Start is called before the first frame update
    void Start()
    {
        m_Viewer.InitDialogsViewer();        
        Invoke("ShowDialog", 0.5f);
    }

    protected void ShowDialog()
    {
        m_Viewer.TryShowDialogue(m_dialogsName);
    }
}
