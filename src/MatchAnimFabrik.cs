/*
 * Creates board objects from prefabs. Every method builds a prefab name from its arguments and
 * passes it to InstantiateObjectWithName, which looks in the PrefabsCache, then in Resources, and
 * places the copy under the parent. Chip prefabs and sprites include the player's upgrade level
 * for ordinary chip types.
 */
using UnityEngine;

public class MatchAnimFabrik {
    public static GameObject InstantiateObjectWithName(string name, GameObject parent, bool transformParent = true, bool keepPrefabPosition = false) {
        // Without keepPrefabPosition the object is created at the parent's world position, or at
        // the origin when there is no parent.
        Vector3 parentPostion = Vector3.zero;
        if (parent != null)
            parentPostion = parent.transform.position;

        GameObject prefab = GameManager.Instance.PrefabsCache.GetPrefab(name);
        if (prefab == null) {
            prefab = Resources.Load<GameObject>(name);
        }

        if (prefab == null) {
            Debug.LogError("Prefab - " + name + " is not in PrefabsCache list or Resources folder!!!!!");
        }
        GameObject resObj = Object.Instantiate(prefab, keepPrefabPosition ? prefab.transform.position : parentPostion,
                                                                              prefab.transform.rotation);
        if (parent != null) {
            // transformParent is passed as worldPositionStays, so true keeps the world position
            // just set, and false reuses the current position values as local ones.
            resObj.transform.SetParent(parent.transform, transformParent);
        }

        return resObj;
    }

    public static GameObject InstantiateChipObject(int chipType, GameObject parent) {
        string prefabName = "";
        // Chip types are 1-based, so ChipUpgrades is read at chipType - 1, and the level is
        // written 1-based: type 3 at upgrade 0 gives "Chip_3_1". Types above MaxChipsCount have no
        // level part.
        if (chipType <= MatchConsts.MaxChipsCount) {
            int level = GameManager.Instance.Player.ChipUpgrades[chipType - 1];
            prefabName = string.Format("Chip_{0}_{1}", chipType, level + 1);
        } else {
            prefabName = string.Format("Chip_{0}", chipType);
        }
        return InstantiateObjectWithName(prefabName, parent, true);
    }

    public static GameObject InstantiateEmptyTileObject(BoardPos boardPos, GameObject parent) {
        // Picks a checkerboard tile: the variant flips with each step in x or y, so (0,0) gets
        // BaseTile_1 and (1,0) gets BaseTile_2.
        bool flag = boardPos.x % 2 == 0;
        if (boardPos.y % 2 == 0) flag = !flag;

        GameObject go = InstantiateObjectWithName(string.Format("BaseTile_{0}", flag ? 2 : 1), parent);
        go.name = "BaseTile";
        return go;
    }

    public static GameObject InstantiateIceObject(MatchBoard board, int ice, GameObject parent) {
        return InstantiateObjectWithName(string.Format("IceTile_{0}", ice), parent);
    }
    public static GameObject InstantiateChainObject(MatchBoard board, int ice, GameObject parent) {
        return InstantiateObjectWithName(string.Format("ChainTile_{0}", ice), parent);
    }

    public static GameObject InstantiateBackground(MatchBoard board, string backname, GameObject parent) {
        return InstantiateObjectWithName(string.Format("{0}", backname), parent);
    }

    public static GameObject InstantiateBoardEffect(MatchBoard board, string name, GameObject parent) {
        return InstantiateObjectWithName(name, parent);
    }

    public static GameObject InstantiateInventoryItem(GameData.ItemType item, GameObject parent) {
        string strItem = GameData.GetStringFromInventoryItem(item);
        // Builds a bare object with a SpriteRenderer at the parent's position rather than from a
        // prefab; parent must not be null.
        GameObject go = new GameObject {
            name = "Item:" + strItem,
            transform ={
                             position = parent.transform.position,
                             parent = parent.transform
                         }
        };
        go.AddComponent<SpriteRenderer>().sprite = InstantiateInventoryItemSprite(strItem);
        return go;
    }

    public static Sprite InstantiateInventoryItemSprite(string itemName) {
        return GameManager.Instance.PrefabsCache.GetItemSprite(itemName);
    }

    public static GameObject InstantiateRockItem(string itemName, GameObject parent) {
        return InstantiateObjectWithName(itemName, parent);
    }

    public static GameObject InstantiateObstacleUnlockAnim(MatchBoard board, string obName, GameObject parent) {
        return InstantiateObjectWithName(obName, parent);
    }

	public static GameObject InstantiateLanternFader(MatchBoard board, int lanternUpgrade, GameObject parent)
	{
		//keepPrefabPosition must be true !!!
        return InstantiateObjectWithName(string.Format("lantern_{0}_board", lanternUpgrade), parent, true, true);
	}
    
	/// <summary>
	/// Uses the same naming as InstantiateChipObject but in lowercase, and looks the result up as a
	/// sprite in the PrefabsCache.
	/// </summary>
	public static Sprite GetChipSprite(int chipType) {
        string prefabName = "";
        if (chipType <= MatchConsts.MaxChipsCount) {
            int level = GameManager.Instance.Player.ChipUpgrades[chipType - 1];
            prefabName = string.Format("chip_{0}_{1}", chipType, level + 1);
        } else {
            prefabName = string.Format("chip_{0}", chipType);
        }
        return GameManager.Instance.PrefabsCache.GetChipSprite(prefabName);
    }
}
