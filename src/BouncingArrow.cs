/*
 * Moves an object back and forth between its starting local X and 20 units to the right, taking 1
 * s each way. Each tween's completion callback starts the next one, so the loop runs until
 * OnDestroy cancels the tweens.
 */
using UnityEngine;

public class BouncingArrow : MonoBehaviour
{
    private float _startPositionX;
    private const float BOUNCING_MOVE_MAX = 20f;

    // Use this for initialization
    void Start()
    {
        _startPositionX = transform.localPosition.x;        
        Invoke("MoveRight", 0.1f);
    }

    public void MoveRight()
    {
        LeanTween.moveLocalX(gameObject, _startPositionX + BOUNCING_MOVE_MAX, 1f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
        {
            MoveLeft();
        });
    }

    private void MoveLeft()
    {
        LeanTween.moveLocalX(gameObject, _startPositionX, 1f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            MoveRight();
        });
    }

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
