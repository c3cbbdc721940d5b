/*
 * Places gem chip objects into the first empty slot of a fixed list. A slot counts as free when
 * its transform has no children, and GetFreeSlot returns null if none is free. AttachGem animates
 * a gem from its board cell into the slot. AttachGemFromLoad sets the same final local position
 * and scale at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class PortalSlots : MonoBehaviour {

    public List<GameObject> Slots = new List<GameObject>();

    private GameObject GetFreeSlot() {
        
        // Slots are scanned in list order, so gems fill the earliest empty slot first.
        foreach (var slot in Slots) {
            int count = slot.transform.childCount;

            if (count == 0) {
                return slot;
            }
        }

        return null;
    }

    public void AttachGem(MatchBoard board, Cell gemCell) {
        var slot = GetFreeSlot();        

        var obj = MatchAnimFabrik.InstantiateChipObject(gemCell.ChipType, slot);

        var renderer = obj.GetComponent<SpriteRenderer>();
        renderer.sortingLayerName = "Obstacles_2";
        renderer.sortingOrder = 20000;

        Vector3 posSrc = gemCell.gameObject.transform.position;
        Vector3 posDst = slot.transform.position;

        // The starting local offset is the world difference between the gem cell and the slot. The
        // tweens then move it over 1 second to the resting position that AttachGemFromLoad uses,
        // and scale it to 0.6.
        obj.transform.localPosition = posSrc - posDst;


        LeanTween.moveLocal(obj, new Vector3(-0.01f, 0.03f), 1).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(obj, new Vector3(0.6f, 0.6f), 1);
    }

    public void AttachGemFromLoad(MatchBoard board, int gemType) {
        var slot = GetFreeSlot();
        var obj = MatchAnimFabrik.InstantiateChipObject(gemType, slot);

        var renderer = obj.GetComponent<SpriteRenderer>();
        renderer.sortingLayerName = "Obstacles_2";
        renderer.sortingOrder = 20000;

        obj.transform.localPosition = new Vector3(-0.01f, 0.03f);
        obj.transform.localScale = new Vector3(0.6f, 0.6f);
    }
}
