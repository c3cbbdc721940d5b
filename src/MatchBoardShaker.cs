/*
 * Shakes the object by jittering its local position randomly within plus or minus strength on x
 * and y for the given time, then snapping it back to zero.
 */
using UnityEngine;

public class MatchBoardShaker : MonoBehaviour
{
    public void ShakeBoard(float strength, float time)
    {
        // Cancelling first stops any earlier shake on this object.
        LeanTween.cancel(gameObject);        
        LeanTween.value(gameObject, 0, time, time)
            .setOnUpdate((float val) =>
            {
        transform.localPosition = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength));            
        })
            .setOnComplete(()=> {
                transform.localPosition = Vector3.zero;
            });

    }
}
