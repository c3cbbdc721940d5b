/*
 * Turns an arrow toward a rune cell's rock item, seen from the main camera's position. Aiming
 * events carry the cell, and spin events set a flag. While the flag is set, Update rotates the
 * arrow 10° per frame and ignores aiming. The spin rotation is stored, so a later spin continues
 * from where the last one stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class Compass : MonoBehaviour
{
    public Transform arrow;
    Cell runeCell;
    Camera cam;
    bool spin;
    float timer;
    bool startOfSpinning;
    Quaternion pos;
    void Awake()
    {
        EventManager.OnCompasArrowEvent += OncompassArrowEvent;
        EventManager.OnCompasArrowSpin += OnCompassArrowSpin;
        spin = false;
        startOfSpinning = true;
    }
    void OnDestroy()
    {
        EventManager.OnCompasArrowEvent -= OncompassArrowEvent;
        EventManager.OnCompasArrowSpin -= OnCompassArrowSpin;
    }

    void OncompassArrowEvent(EventData e)
    {
        if (e.Data.ContainsKey("cell"))
        {
            // The "cell" entry must be a Cell with an ItemInRockGameObject, or the position read
            // throws.
            runeCell = e.Data["cell"] as Cell;
            var relativePos = runeCell.ItemInRockGameObject.transform.position - Camera.main.transform.position;
            // Subtracting 90 aims the arrow's up axis: a target straight to the right gives atan2
            // 0, so -90°, and a target straight above gives 0°.
            var angle = Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg - 90; // Calculate the angle.
            // While spinning, the new direction is computed but not applied.
            if (!spin)
            {
                arrow.transform.rotation = Quaternion.Euler(new Vector3(0f,0f,angle)); // Rotate the arrow.
            }
        }
    }

    void OnCompassArrowSpin(EventData eData)
    {
        if (eData.Data.ContainsKey("spin"))
        {
            spin = (bool)eData.Data["spin"];
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (spin)
        {
            // On the first spinning frame the rotation saved from the previous spin is restored,
            // so the spin resumes rather than starting from the aimed direction.
            if (startOfSpinning)
            {
                startOfSpinning = false;
                arrow.localRotation = pos;
            }
            // The step is per frame, so the spin speed depends on the frame rate.
            arrow.localRotation *= Quaternion.AngleAxis(10f, Vector3.back);
            pos = arrow.localRotation;
        }
        else
        {
            startOfSpinning = true;
        }
    }
}
