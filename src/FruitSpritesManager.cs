/*
 * Supplies sprites for fruit plots, juice shops and juice items through a static instance set in
 * Awake. Fruit sprite arrays are indexed by (int)type - 1 and then by level. FruitSpritesExist
 * guards these lookups, so a missing or misordered entry logs an error and yields nullSprite or a
 * count of 0. Shop and juice sprites come from fixed fields, one per shop type.
 */
using UnityEngine;

public class FruitSpritesManager : MonoBehaviour
{
    [System.Serializable]
    public struct FruitSprite
    {
        public COMMON.FruitType type;
        public Sprite[] Sprites;
        public Sprite constructionSprite;
    }
    [System.Serializable]
    public struct FruitSprites
    {
        public FruitSprite[] allFruits;
    }
    public FruitSprites fruitSprites;

    [System.Serializable]
    public struct ShopSprites
    {
        public Sprite Orange;
        public Sprite Blackcurrant;
        public Sprite Pomegranate;
        public ShopJuiceSprites juiceSprites;
    }

    [System.Serializable]
    public struct ShopJuiceSprites
    {
        public Sprite Orange;
        public Sprite Blackcurrant;
        public Sprite Pomegranate;
    }

    public Sprite[] leafSprites; 
    public Sprite nullSprite;
    public Sprite[] greenGround, brownGround;

    public Sprite buyGridCellSprite, buyGridPriceSprite;

    public Color debugColor;

    public static FruitSpritesManager instance;
    public Sprite harvest2xSprite;

    public ShopSprites shopSprites;
    public Sprite shopConstructionSprite;

    public Sprite doubleHarvestBaskedsprite,normalBasketSprite;

    void Awake()
    {
        instance = this;
        Debug.Log("E:1");
    }

    /// <summary>
    /// This count also serves as the fruit's maxLevel in Fruit.
    /// </summary>
    public int GetFruitSpriteCount(COMMON.FruitType type)
    {
        if (!FruitSpritesExist(type))
            return 0;

        return fruitSprites.allFruits[(int)type-1].Sprites.Length;
    }

    public Sprite GetFruitSprite(COMMON.FruitType type, int index)
    {
        // Only the type is validated, so callers keep index below GetFruitSpriteCount(type).
        if (!FruitSpritesExist(type))
            return nullSprite;

        return fruitSprites.allFruits[(int)type-1].Sprites[index];
    }

    public Sprite GetFruitConstructionSprite(COMMON.FruitType type)
    {
        if (!FruitSpritesExist(type))
            return nullSprite;

        return fruitSprites.allFruits[(int)type-1].constructionSprite ;
    }

    /// <summary>
    /// Makes two checks. First, a slot exists for this type. Second, the entry in that slot
    /// declares the same type, which catches an inspector array in the wrong order. With 4 entries,
    /// a type valued 5 fails the first check.
    /// </summary>
    bool FruitSpritesExist(COMMON.FruitType type)
    {
        if ((int)type > fruitSprites.allFruits.Length)
        {
            Debug.LogError("Sprites of type" + type + " not assigned in FruitSpritesManager");
            return false;
        }

        if (type != fruitSprites.allFruits[(int)type - 1].type)
        {
            Debug.LogError("Fruit Sprites not setup properly");
            return false;
        }

        return true;
    }

    public Sprite GetShopSprite(COMMON.ShopType shopType)
    {
        // Unknown shop types log an error and fall back to nullSprite. GetJuiceSprite follows the
        // same pattern with the nested juice sprites.
        if (shopType == COMMON.ShopType.Orange)
        {
            return shopSprites.Orange;
        }

        if (shopType == COMMON.ShopType.Blackcurrant)
        {
            return shopSprites.Blackcurrant;
        }

        if (shopType == COMMON.ShopType.Pomegranate)
        {
            return shopSprites.Pomegranate;
        }

        Debug.LogError("Sprites of type" + shopType + " not assigned in FruitSpritesManager");
        return nullSprite;
    }

    public Sprite GetJuiceSprite(COMMON.ShopType type)
    {
        if (type == COMMON.ShopType.Orange)
        {
            return shopSprites.juiceSprites.Orange;
        }

        if (type == COMMON.ShopType.Blackcurrant)
        {
            return shopSprites.juiceSprites.Blackcurrant;
        }

        if (type == COMMON.ShopType.Pomegranate)
        {
            return shopSprites.juiceSprites.Pomegranate;
        }

        Debug.LogError("Sprites of type" + type + " not assigned in FruitSpritesManager");
        return nullSprite;
    }

    public Sprite GetFruitSpriteForJuiceShop(COMMON.ShopType shopType)
    {
        // Pairs a shop with a fruit by identical enum member names and returns that fruit's
        // level-0 sprite. A shop with no fruit of the same name logs an error and returns
        // nullSprite.
        foreach (COMMON.FruitType fruitType in System.Enum.GetValues(typeof(COMMON.FruitType)))
        {
            if (fruitType.ToString() == shopType.ToString())
            {
                return fruitSprites.allFruits[(int)fruitType - 1].Sprites[0];
            }
        }

        Debug.LogError("Fruit sprite for juice doesnt exist");
        return nullSprite;
    }

    public Sprite GetShopConstructionSprite(COMMON.ShopType shopType)
    {
        // Every shop type shares the single shopConstructionSprite.
        return shopConstructionSprite;
    }
}
