/*
 * Fills a flash-sale card. SetIconAndName finds the item name in IconsNames, shows the sprite at
 * the same index in IconsSprites, and sets a localized name whose key is "ShopItemName" followed
 * by the item name. The price, amount and counter fields are exposed for other code to fill.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FlashSale : MonoBehaviour
{
    [SerializeField]
    public TextMeshProUGUI NameText;

    [SerializeField]
    public TextMeshProUGUI Amount;

    [SerializeField]
    public TextMeshProUGUI OldPrice;

    [SerializeField]
    public TextMeshProUGUI PriceNow;

    [SerializeField]
    public TextMeshProUGUI CounterText;

    [SerializeField]
    public RectTransform newPrice;

    [SerializeField]
    public Image ItemImage;

    /// <summary>
    /// Parallel to IconsSprites: entry i of one list matches entry i of the other.
    /// </summary>
    public List<string> IconsNames;

    public List<Sprite> IconsSprites;


    public void SetIconAndName(string itemName)
    {

        ItemImage.sprite = GetDescrSprite(itemName);

        NameText.text = Localer.GetText("ShopItemName" + itemName);
    }

    /// <summary>
    /// Case-insensitive linear search where the first match wins; an unknown name returns null,
    /// which clears the image's sprite.
    /// </summary>
    private Sprite GetDescrSprite(string str)
    {
        for (int i = 0; i < IconsNames.Count; i++)
        {
            if (IconsNames[i].ToLower() == str.ToLower())
            {
                return IconsSprites[i];
            }
        }

        return  null;
    }
}
