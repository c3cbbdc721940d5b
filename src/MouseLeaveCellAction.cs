/*
 * Hover-out animation: ends any pending hover action on the cell and takes its place as
 * MouseOverAction. It then eases the chip back to local y 0 over the same time the raise uses, and
 * End clears the cell's reference.
 */
using UnityEngine;

class MouseLeaveCellAction : ZAction
{
    private Cell _cell;

    public MouseLeaveCellAction(Cell cell)
    {
        _cell = cell;
    }

    public override void Start()
    {
        if (_cell.MouseOverAction != null)
        {
            _cell.MouseOverAction.SetComplete();
            _cell.MouseOverAction = null;
        }

        _cell.MouseOverAction = this;
        if (_cell != null && _cell.ChipGameObject != null)
        {
            LeanTween.moveLocalY(_cell.ChipGameObject, 0f, MouseEnterCellAction.CHIP_MOUSE_OVER_ANIM_TIME).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                () => { SetComplete(); });
        }
    }

    public override void End()
    {
        _cell.MouseOverAction = null;
    }
}
