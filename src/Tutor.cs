/*
 * Makes tutorial arrows: CreateArrow puts a hidden arrow under the parent, a UI arrow (an Image,
 * for objects under a canvas) or a world arrow (a SpriteRenderer, for the board), each with its
 * picture on the child "Image".
 */
using UnityEngine;

public static class Tutor
{
    private const string UI_ARROW_VIEW = "Prefabs/UI/tutor/Arrow";
    private const string WORLD_ARROW_VIEW = "Prefabs/UI/tutor/ArrowWorld";

    public static ArrowScript CreateArrow(bool isUI, Transform parent)
    {
        GameObject arrow = Object.Instantiate(Resources.Load<GameObject>(isUI ? UI_ARROW_VIEW : WORLD_ARROW_VIEW), parent, false);
        arrow.name = "Arrow";
        ArrowScript arrowScript = arrow.GetComponent<ArrowScript>();
        arrowScript.HideArrowForce();
        return arrowScript;
    }
}
