/*
 * Special chip kinds start at 6, so SCT_Amphora is 6 and SCT_Bomb is 7.
 */
using UnityEngine;
using UnityEngine.UI;


public enum SpecialChipType
{
    SCT_Amphora = 6,
    SCT_Bomb,
};
