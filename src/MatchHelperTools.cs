/*
 * Static helpers for the match board. They pick random resource pots, insta-chargers and resource
 * types, map power-ups to their insta-charger items and back, and list power-ups whose state is
 * non-negative and whose counter is below one. They also roll percentage chances, size resource
 * pots by level number, and run LeanTween alpha fades. Several helpers read player or settings
 * data from the GameManager singleton, so that singleton must be set up before they are called.
 * The class derives from MonoBehaviour, but every member is static.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using static GameData;


public class MatchHelperTools : MonoBehaviour
{
	public static ItemType GetRandomResourcePot()
	{
		List<ItemType> possibleType = new List<ItemType>()
		{
			ItemType.RP_gold, ItemType.RP_stone, ItemType.RP_wood
		};
		// The int overload of Random.Range excludes its upper bound, so indices 0 to 2 are drawn
		// and each pot type is equally likely.
		return possibleType[UnityEngine.Random.Range(0, possibleType.Count)];
	}

	public static ItemType GetRandomInstaCharger()
    {
        List<ItemType> possibleType = new List<ItemType>()
        {
            ItemType.Insta_jump, ItemType.Insta_bomb, ItemType.Insta_zoom,
            ItemType.Insta_lightning, ItemType.Insta_morningstar, ItemType.Insta_tornado, ItemType.Insta_wind
        };
        // This picks uniformly among the seven insta-charger types. The universal charger is not
        // in the list.
        return possibleType[UnityEngine.Random.Range(0, possibleType.Count)];
	}

    /// <summary>
    /// This uses the same filter as GetUnfilledPowerups but converts each power-up to its item. A
    /// power-up without a mapping in GetInstaForPowerUp adds ItemType.None to the list.
    /// </summary>
    public static List<ItemType> GetNeededInstaCharges()
    {
        List<ItemType> ret = new List<ItemType>();

        foreach (var powerup in Singleton<GameManager>.Instance.Player.PowerUpsState)
        {
            if (powerup.Value >= 0 && Singleton<GameManager>.Instance.Player.PowerUpCounter[powerup.Key] < 1)
            {
                ret.Add(GetInstaForPowerUp(powerup.Key));
            }
        }

        return ret;
    }

    public static ItemType GetUniversalInstacharger()
    {
        return ItemType.Insta_universal;
    }

    /// <summary>
    /// This is the inverse of GetPowerUpForInsta over the same seven pairs (Boots pairs with
    /// Insta_jump). Any other value gives None.
    /// </summary>
    public static ItemType GetInstaForPowerUp(PowerUpType powerup)
    {
        if (powerup == PowerUpType.Boots)
            return ItemType.Insta_jump;
        if (powerup == PowerUpType.Bomb)
            return ItemType.Insta_bomb;
        if (powerup == PowerUpType.Lightning)
            return ItemType.Insta_lightning;
        if (powerup == PowerUpType.Morningstar)
            return ItemType.Insta_morningstar;
        if (powerup == PowerUpType.Tornado)
            return ItemType.Insta_tornado;
        if (powerup == PowerUpType.Zoom)
            return ItemType.Insta_zoom;
        if (powerup == PowerUpType.Wind)
            return ItemType.Insta_wind;
        return ItemType.None;
    }

    /// <summary>
    /// Insta_universal and every other item not listed return PowerUpType.None.
    /// </summary>
    public static PowerUpType GetPowerUpForInsta(ItemType insta)
    {
        if (insta == ItemType.Insta_jump)
            return PowerUpType.Boots;
        if (insta == ItemType.Insta_bomb)
            return PowerUpType.Bomb;
        if (insta == ItemType.Insta_lightning)
            return PowerUpType.Lightning;
        if (insta == ItemType.Insta_morningstar)
            return PowerUpType.Morningstar;
        if (insta == ItemType.Insta_tornado)
            return PowerUpType.Tornado;
        if (insta == ItemType.Insta_zoom)
            return PowerUpType.Zoom;
        if (insta == ItemType.Insta_wind)
            return PowerUpType.Wind;
        return PowerUpType.None;
    }

    /// <summary>
    /// The rect holds inclusive bounds as (minX, minY, maxX, maxY) in x, y, z, w. For example, with
    /// rect (2,3,5,6) the point (5,3) is inside and (6,3) is outside.
    /// </summary>
    public static bool IsPointInRect(BoardPos point, Vector4 rect)
    {
        return point.x >= rect.x && point.x <= rect.z && point.y >= rect.y && point.y <= rect.w;
    }

    public static LTDescr FadeInCanvasGroup(CanvasGroup group, float time = 1.0f)
    {
        // The tween starts from the group's current alpha, so a half-faded group only travels the
        // remaining distance. It is attached to the group's GameObject, and the descriptor is
        // returned so the caller can chain or cancel it.
        return LeanTween.value(group.gameObject, group.alpha, 1, time).setOnUpdate
        (
            delegate (float val)
            {
                group.alpha = val;
            }
        );
    }

    public static LTDescr FadeOutCanvasGroup(CanvasGroup group, float time = 1.0f)
    {
        return LeanTween.value(group.gameObject, group.alpha, 0, time).setOnUpdate
        (
            delegate (float val)
            {
                group.alpha = val;
            }
        );
    }

    /// <summary>
    /// This starts the same alpha tween on obj and then, depth first, on every descendant.
    /// </summary>
    public static void LeanTweenAlphaRecursive(GameObject obj, float alpha, float time)
    {
        LeanTween.alpha(obj, alpha, time);
        foreach (Transform t in obj.transform)
        {
            LeanTweenAlphaRecursive(t.gameObject, alpha, time);
        }
    }

    public static bool IsAnyPowerupUnlocked()
    {
        // Unlike GetNeededInstaCharges, this reads Settings.User rather than Player. It returns at
        // the first non-negative state and returns false for an empty collection.
        foreach (var powerup in Singleton<GameManager>.Instance.Settings.User.PowerUpsState)
        {
            if (powerup.Value >= 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A single generator is reused across all calls rather than created per call.
    /// </summary>
    private static readonly System.Random chanceRandom = new System.Random();

    public static bool GetChance(int percent)
    {
        System.Random rnd = chanceRandom;
        // NextDouble returns a value in [0,1). With percent 25, the roll succeeds when the value
        // is below 0.25. A percent of 0 or less never succeeds, and 100 or more always succeeds.
        double randomValue = percent/100.0;
        double value = rnd.NextDouble();

        return value < randomValue;
    }

    public static int GetResourceCountForPot()
    {
		// The base amount grows by 3 per level and is capped at 300, then 0 to 9 is added. Level
		// 10 gives 80 to 89. Level 83 has a base of 299, and from level 84 on the base is capped
		// at 300, so the result never exceeds 309.
		return Mathf.Min(300, 50 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber*3) + UnityEngine.Random.Range(0, 10);
    }

    public static ResourceType GetRandomResourceType()
    {
        List<ResourceType> possibleType = new List<ResourceType>()
        {
            ResourceType.Gold, ResourceType.Wood, ResourceType.Stone
        };
        return possibleType[UnityEngine.Random.Range(0, possibleType.Count)];
    }

    public static List<PowerUpType> GetUnfilledPowerups()
    {
        List<PowerUpType> ret = new List<PowerUpType>();

        foreach (var powerup in Singleton<GameManager>.Instance.Player.PowerUpsState)
        {
            // An entry qualifies when its state is non-negative and its PowerUpCounter entry is
            // below 1.
            if (powerup.Value >= 0 && Singleton<GameManager>.Instance.Player.PowerUpCounter[powerup.Key] < 1)
            {
                ret.Add(powerup.Key);
            }
        }

        return ret;
    }
}
