/*
 * Draws one lightning branch: a main bolt plus a few shorter side bolts forking from it.
 * Initialize builds every bolt at once. The owner then calls UpdateBranch and Draw each frame, and
 * drops the branch once IsComplete reports that every bolt is finished and destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

internal class BranchLightning : MonoBehaviour
{
    List<GameObject> boltsObj = new List<GameObject>();

    public bool IsComplete
    {
        get
        {
            // True once UpdateBranch has removed every bolt.
            return boltsObj.Count == 0;
        }
    }

    public Vector2 Start { get; private set; }

    public Vector2 End { get; private set; }

    public void Initialize(Vector2 start, Vector2 end, GameObject boltPrefab)
    {
        Start = start;
        End = end;

        var newObj = Object.Instantiate<GameObject>(boltPrefab);
        var lightningBolt = newObj.GetComponent<LightningBolt>();
        lightningBolt.Initialize(5);
        lightningBolt.ActivateBolt(start, end, Color.white, 1f);
        boltsObj.Add(newObj);

        // Integer Random.Range excludes the upper bound, so each branch gets 3, 4 or 5 side bolts.
        int sub_branch_cnt = Random.Range(3, 6);
        var bolt_dir = end - start;
        List<float> betweens = new List<float>();
        for (int i = 0; i < sub_branch_cnt; i++)
            betweens.Add(Random.value);
        // Sorted fractions place the fork points in order along the main bolt.
        betweens.Sort();

        for (int branch = 0; branch < betweens.Count; branch++)
        {
            Vector2 point = lightningBolt.GetPoint(betweens[branch]);
            // Each side bolt starts on the main bolt at fraction t. It points along the main bolt,
            // turned 30° one way or the other in turn about the Z axis, and is 0.5–0.75 as long as
            // what remains of the main bolt. Example: a main bolt of (0,6) with t = 0.5 and a
            // factor of 0.6 gives a side bolt of length 1.8.
            Vector2 endPoint = (Vector2)(Quaternion.AngleAxis(30 * (branch % 2 == 0 ? 1 : -1), new Vector3(0, 0, 1))
                * (Vector3)(Random.Range(0.5f, 0.75f) * bolt_dir * (1 - betweens[branch]))) + point;

            var newObj1 = Object.Instantiate<GameObject>(boltPrefab);
            var lightningBolt1 = newObj1.GetComponent<LightningBolt>();
            lightningBolt1.Initialize(5);
            lightningBolt1.ActivateBolt(point, endPoint, Color.white, 1f);
            boltsObj.Add(newObj1);
        }
    }

    public void UpdateBranch()
    {
        // Goes backwards so that removing a finished bolt does not skip the next one.
        for (int i = boltsObj.Count - 1; i >= 0; i--)
        {
            GameObject boltObj = boltsObj[i];
            var lBolt = boltObj.GetComponent<LightningBolt>();
            lBolt.UpdateBolt();

            if (lBolt.IsComplete)
            {
                boltsObj.RemoveAt(i);
                Object.Destroy(boltObj);
            }
        }
    }

    public void Draw()
    {
        foreach (var boltObj in boltsObj)
        {
            var lBolt = boltObj.GetComponent<LightningBolt>();
            lBolt.Draw();
        }
    }
}
