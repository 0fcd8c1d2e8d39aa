/*
 * Plain serializable records of a saved game. SavedGameData holds one list entry per 1x1 cell and
 * one per 2x2 spot, plus storage counts, coins, level progress, the last customer number, the save
 * time and each booster's on flag with its remaining time. Cell entries can carry a SaveFruitData
 * and spot entries a SaveShopData; the constructors leave both null until they are filled. Records
 * are appended through the two Add overloads, and a 1x1 cell is read back by its coordinates.
 */
using System.Collections.Generic;

/// <summary>
/// Everything GridManager writes to the save file: the grid, the shops, the customers, storage,
/// coins, level and the running boosters.
/// </summary>
[System.Serializable]
public class SavedGameData
{
    public List<GridSaveData> allGridCellsData = new List<GridSaveData>();
    public List<GridSaveData2x2> allGridCellsData2x2 = new List<GridSaveData2x2>();
    public List<CustomerData> savedCustomerData = new List<CustomerData>();

    /// <summary>
    /// Indexed like CustomerData.numFruitsRequired; juice like CustomerManager.coinsForJuice
    /// (ShopType - 1).
    /// </summary>
    public int[] totalFruitsInStorage = new int[COMMON.totalNumOfFruits];
    public int[] totalJuiceAvailable = new int[3];

    public int totalAvailableCoins;
    public int currentLevelNumber;
    public int currentLevelPoints;
    public int lastCustomerNumber;
    public System.DateTime timeLastSaved;

    public bool doubleHarvestOn;
    public float doubleHarvestTimeLeft;
    public bool fruits2xOn;
    public float fruits2xTimeLeft;

    public void Add(GridSaveData gridSaveData)
    {
        allGridCellsData.Add(gridSaveData);
    }

    public void Add(GridSaveData2x2 gridSaveData2x2)
    {
        allGridCellsData2x2.Add(gridSaveData2x2);
    }

    public GridSaveData GetGridCellInList(int x, int y)
    {
        // Linear search by coordinates. It gives null when no entry matches. Add does not check
        // for duplicates, so if two entries share the same coordinates this returns the first one.
        return allGridCellsData.Find(cell => cell.gridX == x && cell.gridY == y);
    }
}

[System.Serializable]
public class GridSaveData
{
    public int gridX;
    public int gridY;
    public string name;
    public bool isLocked;
    public bool occupied;
    /// <summary>
    /// The constructor leaves this null, so check it before reading the fruit state.
    /// </summary>
    public SaveFruitData fruitData;

    public GridSaveData(int x, int y, string _name)
    {
        gridX = x;
        gridY = y;
        name = _name;
    }
}

[System.Serializable]
public class GridSaveData2x2
{
    public int gridX;
    public int gridY;
    public string name;
    public int listIndex;
    public bool occupied;
    public SaveShopData shopData;

    public GridSaveData2x2(int x, int y, string _name, int _listIndex)
    {
        gridX = x;
        gridY = y;
        name = _name;
        listIndex = _listIndex;
    }
}

[System.Serializable]
public class SaveFruitData
{
    public COMMON.FruitType fruitType;
    public int numFruits;
    public bool underConstruction;
    public float constructionTimeLeft;
    public bool maxCapacity;
    public float timeToMaxCapacity;
    public float harvestableAmount;
}

[System.Serializable]
public class SaveShopData
{
    public COMMON.ShopType shopType;
    public bool underConstruction;
    public float constructionTimeLeft;
    public bool isProducing;
    public float timeLeftToProduce;
    public int quantityJuiceReady;
}
