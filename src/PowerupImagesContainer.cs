/*
 * Holds an array of powerup sprites set in the Unity inspector.
 */
using UnityEngine;

public class PowerupImagesContainer : MonoBehaviour
{
    public Sprite[] PowerupImages;
}
