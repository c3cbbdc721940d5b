/*
 * Outside the match-3 scene, replaces the raw image's texture with the main-menu sprite's texture
 * at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Map_tutor_2 : MonoBehaviour
{
    public Sprite imgForMainMenu;
    public RawImage image;
	// Use this for initialization
	void Start ()
    {
		if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() != UIConsts.SCENE_ID.MATCH3)
        {
            image.texture = imgForMainMenu.texture;
        }
	}
	
}
