/*
 * Models one fruit plot as plain serializable data. Its level, numOfFruits, selects the sprite,
 * storage and seconds-per-fruit from two singleton data managers. Production accrues while
 * ProduceFruits is called each frame, until storage is full. StartProduction resets the timer to
 * storage times rate seconds, and both collecting and upgrading restart it.
 */
using UnityEngine;

[System.Serializable]
public class Fruit
{
    public string fruitName;
    public COMMON.FruitType type;
    public int numOfFruits;
    public Sprite sprite;

    public int storageCapacity;
    public int productionRate;

    public float harvestableAmount;

    /// <summary>
    /// Cleared by StopProduction and set again only by StartProduction.
    /// </summary>
    bool isProducing;
    public bool maxCapacity;
    public float timeToMaxCapacity;

    public int maxLevel;
    public float totalConstructionTime;
    public float constructionTimeLeft;
    public bool constructionInProgress;

    public Fruit(COMMON.FruitType fruitType)
    {
        // Leaf plots start at level 0; every other type starts at COMMON.startLevelOfFruits.
        if (fruitType == COMMON.FruitType.Leaf)
        {
            numOfFruits = 0;
        }
        else
        {
            numOfFruits = COMMON.startLevelOfFruits;
        }

        type = fruitType;
        sprite = FruitSpritesManager.instance.GetFruitSprite(type, numOfFruits);

        storageCapacity = FruitProductionData.instance.GetStorage(type, numOfFruits);
        productionRate = FruitProductionData.instance.GetProductionRateInSeconds(type, numOfFruits);
        
        StartProduction();

        // Overrides the 0.1 that StartProduction just set, so a new plot starts empty.
        harvestableAmount = 0;

        maxLevel = FruitSpritesManager.instance.GetFruitSpriteCount(type);

        totalConstructionTime = FruitProductionData.instance.GetConstructionTime(type);
    }

    public Fruit(COMMON.FruitType fruitType, int nFruits)
    {
        numOfFruits = nFruits;
        type = fruitType;
        sprite = FruitSpritesManager.instance.GetFruitSprite(type, numOfFruits);

        storageCapacity = FruitProductionData.instance.GetStorage(type, numOfFruits);
        productionRate = FruitProductionData.instance.GetProductionRateInSeconds(type, numOfFruits);

        StartProduction();

        harvestableAmount = 0;

        maxLevel = FruitSpritesManager.instance.GetFruitSpriteCount(type);

        totalConstructionTime = FruitProductionData.instance.GetConstructionTime(type);

        fruitName = type.ToString();
    }

   /// <summary>
   /// Restarts production, so any amount not collected before upgrading is discarded.
   /// </summary>
   public void Upgrade()
    {
        numOfFruits++;
        sprite = FruitSpritesManager.instance.GetFruitSprite(type, numOfFruits);
        storageCapacity = FruitProductionData.instance.GetStorage(type, numOfFruits);
        productionRate = FruitProductionData.instance.GetProductionRateInSeconds(type, numOfFruits);

        StartProduction();
    }

    public int  CollectAvailableFruits()
    {
        // Only whole units are paid: 2.7 earns 2. An amount below 1 returns 0 without restarting,
        // so partial progress is kept; otherwise the fraction is lost on restart.
        int willEarn = (int)harvestableAmount;
        if (willEarn == 0)
            return 0;

        StartProduction();
        return willEarn;
    }

    public void StartProduction()
    {
        harvestableAmount = 0.1f;
        maxCapacity = false;

        isProducing = true;
        // Example: storage 8 at 5 seconds each gives 40 seconds to fill.
        timeToMaxCapacity = storageCapacity * productionRate;
    }

    public void StopProduction()
    {
        isProducing = false;
    }

    public void ProduceFruits() //This should be only called in update only
    {
        if (maxCapacity || !isProducing)
        {
            return;
        }

        timeToMaxCapacity -= Time.deltaTime;
        harvestableAmount += Time.deltaTime/ productionRate;

        // Recomputed from elapsed time in whole units of productionRate seconds, overriding the
        // increment above. Example: rate 10, 120 total, 55 left, gives (120-55)/10 = 6.
        harvestableAmount = (int)(((storageCapacity * productionRate)-timeToMaxCapacity) / productionRate);

        // Once full, the amount is pinned to storageCapacity, and maxCapacity stops further
        // updates until StartProduction runs.
        if (timeToMaxCapacity <= 0)
        {
            maxCapacity = true;
            timeToMaxCapacity = 0;
            harvestableAmount = storageCapacity;
        }
    }
}
