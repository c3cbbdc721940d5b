/*
 * Component with empty Awake and OnDestroy; it holds no state.
 */
using UnityEngine;


public class ReshuffleAnimation : MonoBehaviour
{


	void Awake()
    { }

    private void OnDestroy()
    {
    }

}
