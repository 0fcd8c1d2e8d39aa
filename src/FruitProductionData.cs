/*
 * Holds per-fruit balancing tables in a singleton assigned in Awake: production seconds, storage
 * and sell price per level, plus a buy price and construction time. Fruit lookups use (int)type -
 * 1, so fruitData must be ordered by the enum's values starting at 1. Level-indexed getters log an
 * error and return 0 when the level is outside the table. Shop fruit counts come from three
 * separate fields.
 */
using UnityEngine;

public class FruitProductionData : MonoBehaviour
{
    [System.Serializable]
    public class FruitProuctionDatum
    {
        public COMMON.FruitType type;
        public int[] productionRateInSeconds;
        public int[] levelBasedStorage;
    }

    [System.Serializable]
    public class FruitProductionDatum
    {
        public COMMON.FruitType type;
        public int[] productionRateInSeconds;
        public int[] levelBasedStorage;
        public int[] sellPriceData;
        public int buyPrice;
        public int constructionTime;
    }

    [System.Serializable]
    public class AllFruitData
    {
        public FruitProductionDatum[] fruitData;
    }

    public AllFruitData allFruitData;
    public int orangeShopFruitsRequired;
    public int blackcurrantShopFruitsRequired;
    public int pomegranateShopFruitsRequired;

    public static FruitProductionData instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        
    }

    public int[] LevelUpPointsRequired;

    public int GetPointsRequiredToLevelUp(int currentLevel)
    {
        // A level at or past the end of the table logs and returns 0. With 5 entries, level 5
        // returns 0.
        if (currentLevel >= LevelUpPointsRequired.Length)
        {
            Debug.LogError("Level Data doesn't exist");
            return 0;
        }

        return LevelUpPointsRequired[currentLevel];
    }

    public int GetProductionRateInSeconds (COMMON.FruitType type,  int level )
    {
        // Example: a type whose value is 3 reads fruitData[2], and level 2 then reads
        // productionRateInSeconds[2].
        if (level < 0 || level >= allFruitData.fruitData[(int)type-1].productionRateInSeconds.Length )
        {
            Debug.LogError("Production rate data of type " + type + " doesn't exist");
            return 0;
        }    

        return allFruitData.fruitData[(int)type-1].productionRateInSeconds[level];
    }

    public int GetStorage(COMMON.FruitType type, int level)
    {
        if (level < 0 || level >= allFruitData.fruitData[(int)type - 1].levelBasedStorage.Length)
        {
            Debug.LogError("Storage data of type " + type + " doesn't exist");
            return 0;
        }

        return allFruitData.fruitData[(int)type - 1].levelBasedStorage[level];
    }

    public int GetBuyPrice(COMMON.FruitType type)
    {
        return allFruitData.fruitData[(int)type - 1].buyPrice;
    }

    public int GetConstructionTime(COMMON.FruitType type)
    {
        return allFruitData.fruitData[(int)type - 1].constructionTime;
    }

    public int GetSellPrice(Fruit fruit)
    {
        // The fruit's numOfFruits is its level, so the price table is indexed by it.
        if (fruit.numOfFruits < 0 || fruit.numOfFruits >= allFruitData.fruitData[(int)fruit.type - 1].sellPriceData.Length)
        {
            Debug.LogError("Sell price data of type " + fruit.type + " doesn't exist");
            return 0;
        }

        return allFruitData.fruitData[(int)fruit.type - 1].sellPriceData[fruit.numOfFruits];
    }

    public int GetNumFruitsForShop(COMMON.ShopType shopType)
    {

        if (shopType == COMMON.ShopType.Orange)
        {
            return orangeShopFruitsRequired;
        }

        if (shopType == COMMON.ShopType.Blackcurrant)
        {
            return blackcurrantShopFruitsRequired;
        }

        if (shopType == COMMON.ShopType.Pomegranate)
        {
            return pomegranateShopFruitsRequired;
        }

        // Shop types other than the three named ones log an error and return 0.
        Debug.LogError("Data of type" + shopType + " not assigned in FruitProductionData");
        return 0;
    }

    public float GetShopConstructionTime (COMMON.ShopType shopType)
    {
        // Returns 60 for every shop type; the argument is not read.
        return 60;
    }
}
