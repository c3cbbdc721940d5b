/*
 * Lists per-cell flags; 0 to 4 run in order, then values jump to 7 through 13, leaving 5 and 6
 * without a name.
 */
using UnityEngine;

public enum CellAttribute
{
    CA_Normal,
    CA_DontMove,
    CA_Key,
    CA_SpecialChecked,
    CA_DontDelete,
    CA_GlowingPiece7 = 7,
  	CA_GlowingPieceX = 8,
    CA_OB_OpenOnRepair = 9,
    CA_TC_Start = 10,
    CA_OB_Accessible = 11,
    CA_RV_Accessible = 12,
    CA_NoPopup = 13,
};
