/*
 * An empty MonoBehaviour whose explicit constructor does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventoryController : MonoBehaviour
{
    public InventoryController()
    {
    }
}
