/*
 * Lays out one light beam as a stretched UI rectangle, either between two board slots or from a
 * slot to a fixed edge coordinate in one direction. Both entry points turn board positions into
 * canvas points through the LightCaveBoard, name the object after its endpoints, and hand off to
 * InitBeam for placement.
 */
using UnityEngine;

namespace minigames {
  public class LightCaveBeem : MonoBehaviour {

    // inspector    
    public GameObject AGameObject;
    public RectTransform ATransform;

    public void InitBeamWithDirection(LightCaveBoard board, BoardPos slotA, BoardPos dir) {
      Vector3 posA = board.GetPositionOfSlot(slotA.x, slotA.y);
      Vector3 posB = posA;

      // Only one axis is used, and x is checked first, so a direction with both components set
      // extends along x.
      if (dir.x == 1) posB.x = 680f;
      else if (dir.x == -1) posB.x = -680f;
      else if (dir.y == 1) posB.y = 385f;
      else if (dir.y == -1) posB.y = -385f;

      // The name encodes the start slot and direction for identification in the hierarchy.
      string aname = "beam_" + slotA.x.ToString() + "_" + slotA.y.ToString() + "->" + dir.ToString();

      InitBeam(aname, posA, posB);
    }

    public void InitBeamBetweenSlots(LightCaveBoard board, BoardPos slotA, BoardPos slotB) {
      Vector3 posA = board.GetPositionOfSlot(slotA.x, slotA.y);
      Vector3 posB = board.GetPositionOfSlot(slotB.x, slotB.y);

      string aname = "beam_" + slotA.x.ToString() + "_" + slotA.y.ToString() + "_" + slotB.x.ToString() + "_" + slotB.y.ToString();

      InitBeam(aname, posA, posB);
    }

    private void InitBeam(string aname, Vector3 posA, Vector3 posB) {
      AGameObject.name = aname;
      ATransform.SetAsLastSibling();

      // set position in the middle
      ATransform.anchoredPosition = (posB + posA) / 2;

      // rotate depening on the positon of end points
      if (posB.x == posA.x) ATransform.eulerAngles = new Vector3(0, 0, 0);
      else ATransform.eulerAngles = new Vector3(0, 0, 90);

      // set the height with the distance between points
      ATransform.sizeDelta = new Vector2(ATransform.sizeDelta.x, Vector2.Distance(posA, posB));
    }
  }
}
