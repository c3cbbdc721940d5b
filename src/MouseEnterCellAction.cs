/*
 * Hover animation: the action registers itself as the cell's MouseOverAction so leave, select and
 * swap actions can end it, then eases the chip up to local y 0.05 and completes when the tween
 * ends.
 */
using UnityEngine;

class MouseEnterCellAction : ZAction
{
    /// <summary>
    /// Shared with MouseLeaveCellAction, so raising and lowering take the same 0.12 s.
    /// </summary>
    public static float CHIP_MOUSE_OVER_ANIM_TIME = 0.12f;

    private Cell _cell;

    public MouseEnterCellAction(Cell cell)
    {
        _cell = cell;
    }

    public override void Start()
    {
        _cell.MouseOverAction = this;
        if (_cell != null && _cell.ChipGameObject != null)
        {
            LeanTween.moveLocalY(_cell.ChipGameObject, 0.05f, CHIP_MOUSE_OVER_ANIM_TIME).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                () => { SetComplete(); });
        }
    }
    public override void End()
    {
        _cell.MouseOverAction = null;
    }
}
