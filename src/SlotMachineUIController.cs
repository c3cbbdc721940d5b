/*
 * Opens the slot machine form and ignores close requests while the child slot machine reports that
 * it is playing.
 */
using UnityEngine;

public class SlotMachineUIController : BaseUIController
{
    private SlotMachineController _slotMachine;

    private SlotMachineController SlotMachine
    {
        get
        {
            if (_slotMachine == null)
            {
                // Found lazily at "SlotMachineObj/SlotMachine". The property returns null if that
                // path has no SlotMachineController.
                _slotMachine = transform.Find("SlotMachineObj/SlotMachine")?.GetComponent<SlotMachineController>();
            }

            return _slotMachine;
        }
    }

    private void Start()
    {
        ReInit();

        if (!Dynamic)
            gameObject.SetActive(false);
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        gameObject.SetActive(true);

        return true;
    }

    public void ButtonCloseOnClick()
    {
        // While IsPlay is true, close clicks and blocker clicks do nothing.
        if (!SlotMachine.IsPlay)
        {
            Hide();
        }
    }

    public void RaycastBlockerOnClick()
    {
        ButtonCloseOnClick();
    }
}
