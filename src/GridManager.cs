/*
 * Builds and runs a Unity UI grid of single cells that hold fruit and of 2x2 slots that hold
 * shops, and saves it with BinaryFormatter. Start first decides whether to restore a save file or
 * start fresh. It then builds both grids from the children of gridParent and gridParent2x2 and
 * replays saved unlocks, fruits and shops, moving every timer forward by the seconds elapsed since
 * the last save. The lists of all, available and occupied single cells, plus the list of free 2x2
 * slots, are shared state that each placement, move, merge, unlock or clear must keep in step.
 * Each cell is given its entry from savedGameData in gridCellSaveData, and game actions write to
 * that entry, which SaveData serializes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;

public class GridManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other components can reach it from their Start; Start here in turn needs
    /// GameManager.instance, CustomerManager.instance and LoadingScript.instance to be set already.
    /// </summary>
    public static GridManager instance;

    public GameObject gridParent;

    /// <summary>
    /// Unlocked cells holding neither a fruit nor part of a shop. Fruit placement picks from here
    /// at random, and FindAvailableGridCells2x2 tries each one as a top-left corner.
    /// </summary>
    List<GridCell> availableGridCells = new List<GridCell>();
    /// <summary>
    /// Cells holding a fruit, added on placement, load or tutorial setup; cells covered by a shop
    /// are not added, so HighlightFruits only reads cells with a fruit.
    /// </summary>
    List<GridCell> occupiedGridCells = new List<GridCell>();
    /// <summary>
    /// Every initialized cell in row-major order, filled by InitializeGridCells; GetGridCellInList
    /// indexes straight into it, so its order must match the gridX/gridY values assigned there.
    /// </summary>
    List<GridCell> allGridCells = new List<GridCell>();

    /// <summary>
    /// 2x2 slots whose four cells are all unlocked and empty; rebuilt by FindAvailableGridCells2x2
    /// and trimmed by Remove2x2CellsThatContainGridCell after each placement.
    /// </summary>
    List<GridCell2x2> availableGridCells2x2 = new List<GridCell2x2>();
    /// <summary>
    /// All 2x2 slots in child order under gridParent2x2; a saved shop finds its slot again by
    /// listIndex in this list.
    /// </summary>
    List<GridCell2x2> allGridCells2x2 = new List<GridCell2x2>();

    public GameObject movingFruitParent;

    public Sprite emptySprite;

    /// <summary>
    /// numRows is copied from this value, and numColumns comes from an integer division of the
    /// child count by it: 100 children and 5 rows give 20 columns.
    /// </summary>
    public int maxNumRows;
    int numRows;
    int numColumns;

    /// <summary>
    /// Column/row cursor shared by both initialization loops; each loop resets it to 0 before use.
    /// </summary>
    int gridX;
    int gridY;

    /// <summary>
    /// When set, both init loops stop before row maxNumRows-1, and the 2x2 and neighbour searches
    /// treat that row as outside the grid.
    /// </summary>
    public bool ignoreLastRow;

    public GameObject machineTestPrefab;

    public Transform gridParent2x2;
    public GridCell2x2 currentlySelectedShop;
    public GridCell currentlySelectedFruitCell;

    /// <summary>
    /// Starts as a new, empty save. LoadData replaces it when a file exists; otherwise the init
    /// methods append fresh cell entries to it.
    /// </summary>
    public SavedGameData savedGameData = new SavedGameData();

    /// <summary>
    /// Set at the top of Start, before the init methods read it to choose between reusing saved
    /// entries and creating new ones.
    /// </summary>
    bool doesSaveFileExist;

    public string SaveFileName;

    /// <summary>
    /// Seconds between savedGameData.timeLastSaved and the moment Start ran; stays 0 without a save
    /// file, and the load methods subtract it from every saved timer.
    /// </summary>
    double timePassedSinceLastPlayed;

    /// <summary>
    /// Becomes true only at the end of Start; OnApplicationPause checks it so a pause during
    /// startup does not write a half-built grid.
    /// </summary>
    bool isInitialzed;

    /// <summary>
    /// Fixed cells that InstantiateTutorialFruits fills with apples.
    /// </summary>
    public GridCell tutorialGridCell1, tutorialGridCell2;
    public GameObject groundScrollView;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        Debug.Log("x:" + savedGameData.totalFruitsInStorage.Length);
        //Check if save data exists

        if(File.Exists(Application.persistentDataPath + "/" + SaveFileName))
        {
            doesSaveFileExist = true;
            // The save is read before the grid is built, because the init methods link each scene
            // cell to its saved entry when doesSaveFileExist is true.
            LoadData();
            CustomerManager.instance.LoadCustomers();
            // Economy state goes into GameManager straight from the loaded save;
            // CheckIfCanUnlockShops runs only after coins and level are set.
            GameManager.instance.totalFruitsAvailable = savedGameData.totalFruitsInStorage;
            GameManager.instance.totalJuiceAvailable = savedGameData.totalJuiceAvailable;
            GameManager.instance.SetCoins(savedGameData.totalAvailableCoins);
            GameManager.instance.SetLevelAndPoints(savedGameData.currentLevelNumber, savedGameData.currentLevelPoints);
            GameManager.instance.CheckIfCanUnlockShops();
        }
        else
        {
            doesSaveFileExist = false;
            // First launch: coins start at GameManager.startCoins and are mirrored into the save,
            // while level and points come from the defaults of a new SavedGameData.
            GameManager.instance.SetCoins(GameManager.instance.startCoins);
            savedGameData.totalAvailableCoins = GameManager.instance.startCoins;
            GameManager.instance.SetLevelAndPoints(savedGameData.currentLevelNumber, savedGameData.currentLevelPoints);
            CustomerManager.instance.CreateFirst10Customers();
        }
        
        // Single cells must be built first: the 2x2 pass ends in FindAvailableGridCells2x2, which
        // reads availableGridCells and numColumns set here.
        InitializeGridCells();
        InitializeGridCells2x2();

        if(doesSaveFileExist)
        {
            // Elapsed time uses local DateTime.Now at both save and load; a save written 330
            // seconds earlier gives timePassedSinceLastPlayed = 330.
            System.DateTime currentTime = System.DateTime.Now;
            System.TimeSpan difference = currentTime.Subtract(savedGameData.timeLastSaved);
            Debug.Log("Time passed:" + difference.TotalSeconds);
            timePassedSinceLastPlayed = difference.TotalSeconds;
            Debug.Log("Data exists");
            // A permanent boost stored in PlayerPrefs as "Yes" takes precedence and is applied
            // further down, so the timed boost is resumed only when that flag holds anything else.
            if (PlayerPrefs.GetString("PermanentDoubleHarvest") == "Yes")
            {

            }
            else if (savedGameData.doubleHarvestOn)
            {
                Debug.Log("Onnnnnnnnn");
                Debug.Log("Time:" + savedGameData.doubleHarvestTimeLeft);
                // Remaining boost time is the saved remainder minus time away: 600 s left at save
                // and 250 s away resumes with 350 s; after 600 s or more away the boost is not
                // resumed.
                float timeLeft = savedGameData.doubleHarvestTimeLeft - (float)timePassedSinceLastPlayed;
                if (timeLeft > 0)
                    GameManager.instance.ResumeDoubleHarvest(timeLeft);
            }

            if (PlayerPrefs.GetString("PermanentDoubleSeeds") == "Yes")
            {

            }
            else if (savedGameData.fruits2xOn)
            {
                Debug.Log("Onnnnnnnnn2");
                Debug.Log("Time2:" + savedGameData.fruits2xOn);
                // Same catch-up as the harvest boost, using fruits2xTimeLeft.
                float timeLeft = savedGameData.fruits2xTimeLeft - (float)timePassedSinceLastPlayed;
                if (timeLeft > 0)
                    GameManager.instance.Resume2xFruits(timeLeft);
            }


            // Replays each saved cell onto the scene grid: cells unlocked in an earlier session
            // are unlocked through their GridUnlockHandler, and occupied ones get their fruit
            // rebuilt with timers advanced.
            for (int i = 0; i < savedGameData.allGridCellsData.Count; i++)
            {
                GridCell gridCell = GetGridCellInList(savedGameData.allGridCellsData[i].gridX, savedGameData.allGridCellsData[i].gridY);
                // Only cells that are locked in the freshly built grid but unlocked in the save
                // need this; the starting cells were already unlocked by InitializeGridCells.
                if (!savedGameData.allGridCellsData[i].isLocked && gridCell.isLocked)
                {
                    Debug.Log("unlocking:" + gridCell.name);
                    gridCell.GetComponent<GridUnlockHandler>().UnlockGridCell();
                }
                if (savedGameData.allGridCellsData[i].occupied)
                {
                    LoadFruitToGrid(savedGameData.allGridCellsData[i]);
                }
            }
        }
        else
        {
            Debug.Log("Data doesn't exist");
        }

        if (doesSaveFileExist)
        {
            // Shops are restored after all fruit, each on the 2x2 slot at its saved listIndex.
            for (int i = 0; i < savedGameData.allGridCellsData2x2.Count; i++)
            {
                if (savedGameData.allGridCellsData2x2[i].occupied)
                {
                    LoadShopToGrid(savedGameData.allGridCellsData2x2[i]);
                }
            }
        }
        else
        {
            Debug.Log("Data doesn't exist");
        }
        

        // Permanent boosts are applied on every start, whether or not a save file exists.
        if(PlayerPrefs.GetString("PermanentDoubleHarvest")=="Yes")
        {
            GameManager.instance.PermanentDoubleHarvest();
        }

        if (PlayerPrefs.GetString("PermanentDoubleSeeds") == "Yes")
        {
            GameManager.instance.PermanentDoubleSeeds();
        }

        LoadingScript.instance.InstatiateBuyFruitPrefabs();


        isInitialzed = true;
    }

    /// <summary>
    /// Rebuilds one saved fruit on its cell and moves its timers forward by
    /// timePassedSinceLastPlayed, writing the advanced values back into the same save entry so a
    /// later save does not count the elapsed time again. It relies on Start having computed the
    /// elapsed seconds and built the grids.
    /// </summary>
    public void LoadFruitToGrid(GridSaveData _gridSaveData)
    {
        GridCell cell = GetGridCellInList(_gridSaveData.gridX, _gridSaveData.gridY);
        cell.enabled = true;
        Fruit fruitToLoad = new Fruit(_gridSaveData.fruitData.fruitType, _gridSaveData.fruitData.numFruits);
        fruitToLoad.numOfFruits = _gridSaveData.fruitData.numFruits;
        if (_gridSaveData.fruitData.underConstruction)
        {
            fruitToLoad.constructionInProgress = true;
            Debug.Log("Under construction");
            // Construction countdown minus time away; zero or below means the build finished while
            // the game was closed.
            float timeLeft = _gridSaveData.fruitData.constructionTimeLeft - (float)timePassedSinceLastPlayed;
            if (timeLeft <= 0)
            {
                fruitToLoad.constructionInProgress = false;
                _gridSaveData.fruitData.underConstruction = false;
                // Time past the construction end counts toward production: with 30 s of
                // construction left and 50 s away, timeLeft is -20, so 20 s come off the fill time
                // that StartProduction leaves in timeToMaxCapacity.
                float timePassedAfterConstructed = Mathf.Abs(timeLeft);
                fruitToLoad.StartProduction();
                float timeLeft2 = fruitToLoad.timeToMaxCapacity - timePassedAfterConstructed;
                // When the leftover time covers the whole fill time, the fruit is loaded full.
                if(timeLeft2<=0)
                {
                    fruitToLoad.timeToMaxCapacity = 0;
                    fruitToLoad.harvestableAmount = fruitToLoad.storageCapacity;
                    fruitToLoad.maxCapacity = true;
                    _gridSaveData.fruitData.maxCapacity = true;
                }
                else
                {
                    fruitToLoad.timeToMaxCapacity = timeLeft2;
                    // The harvestable amount grows linearly as the fill timer runs down: with
                    // productionRate 2, storageCapacity 10 and 6 s still to go, (2*10 - 6)/2 = 7;
                    // at 0 s it reaches storageCapacity.
                    fruitToLoad.harvestableAmount = (fruitToLoad.productionRate * fruitToLoad.storageCapacity - fruitToLoad.timeToMaxCapacity) / fruitToLoad.productionRate;

                    _gridSaveData.fruitData.timeToMaxCapacity = fruitToLoad.timeToMaxCapacity;
                    _gridSaveData.fruitData.harvestableAmount = fruitToLoad.harvestableAmount;
                }

                
            }
            else
            {
                // Still building: the shortened countdown goes into both the fruit and its save
                // entry.
                fruitToLoad.constructionTimeLeft = timeLeft;
                _gridSaveData.fruitData.constructionTimeLeft = timeLeft;

            }
        }
        else
        {
            // A fruit saved as full stays full and gets the full-storage animation, except Leaf,
            // which is not marked full here.
            if(_gridSaveData.fruitData.maxCapacity)
            {
                if(fruitToLoad.type != COMMON.FruitType.Leaf)
                {
                    fruitToLoad.maxCapacity = true;
                    fruitToLoad.harvestableAmount = fruitToLoad.storageCapacity;
                    cell.fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", true);
                }
                
            }
            else
            {
                // Not full at save time: the fill countdown is advanced by the time away, and the
                // fruit becomes full once the countdown reaches zero.
                float timeLeftToReachMaxCapacity = _gridSaveData.fruitData.timeToMaxCapacity - (float)timePassedSinceLastPlayed;
                if(timeLeftToReachMaxCapacity>0)
                {
                    fruitToLoad.timeToMaxCapacity = timeLeftToReachMaxCapacity;
                    fruitToLoad.harvestableAmount = (fruitToLoad.productionRate * fruitToLoad.storageCapacity - fruitToLoad.timeToMaxCapacity) / fruitToLoad.productionRate;
                    _gridSaveData.fruitData.timeToMaxCapacity = fruitToLoad.timeToMaxCapacity;
                    _gridSaveData.fruitData.harvestableAmount = fruitToLoad.harvestableAmount;
                }
                else
                {
                    fruitToLoad.timeToMaxCapacity = 0;
                    fruitToLoad.harvestableAmount = fruitToLoad.storageCapacity;
                    fruitToLoad.maxCapacity = true;
                    _gridSaveData.fruitData.maxCapacity = true;
                }
                    


            }
        }

        

        // The fruit goes onto the cell only after all the timer maths; the cell then leaves the
        // free list, and every 2x2 candidate using it is dropped.
        cell.LoadFruitData(fruitToLoad);

        Remove2x2CellsThatContainGridCell(cell);

        occupiedGridCells.Add(cell);
        availableGridCells.Remove(cell);
        
    }

    /// <summary>
    /// Restores one saved shop on the 2x2 slot at its saved listIndex, advances its construction
    /// and production timers by the time away, and then claims its four covered cells the same way
    /// PlaceShop2x2 does.
    /// </summary>
    public void LoadShopToGrid(GridSaveData2x2 _gridSaveData2x2)
    {
        GridCell2x2 cell = allGridCells2x2[_gridSaveData2x2.listIndex];
        cell.enabled = true;
        cell.isOccupied = true;
        cell.GetComponent<UnityEngine.UI.Image>().enabled = true;
        Shop shopToLoad = new Shop(_gridSaveData2x2.shopData.shopType);
        shopToLoad.constructionInProgress = _gridSaveData2x2.shopData.underConstruction;
        shopToLoad.constructionTimeLeft = _gridSaveData2x2.shopData.constructionTimeLeft;

        if(shopToLoad.constructionInProgress)
        {
            // Construction finishes if the time away covers what was left; otherwise the countdown
            // is shortened in both the shop and its save entry.
            float timeLeft = shopToLoad.constructionTimeLeft - (float)timePassedSinceLastPlayed;
            if (timeLeft <= 0)
            {
                shopToLoad.constructionInProgress = false;
                _gridSaveData2x2.shopData.underConstruction = false;
            }
            else
            {
                shopToLoad.constructionTimeLeft = timeLeft;
                _gridSaveData2x2.shopData.constructionTimeLeft = timeLeft;

            }
        }
        // Production catches up by at most one cycle. If the cycle ended while away,
        // juiceQuantityPerCycle is added once to the saved ready amount and production stops,
        // however long the absence: 3 ready, 5 per cycle, cycle ended gives 8.
        if (_gridSaveData2x2.shopData.isProducing)
        {
            float timeLeft = _gridSaveData2x2.shopData.timeLeftToProduce - (float)timePassedSinceLastPlayed;
            if (timeLeft <= 0)
            {
                shopToLoad.isProducing = false;
                shopToLoad.quantityOfJuiceReady = _gridSaveData2x2.shopData.quantityJuiceReady + shopToLoad.juiceQuantityPerCycle;
                _gridSaveData2x2.shopData.isProducing = false;
                _gridSaveData2x2.shopData.quantityJuiceReady = shopToLoad.quantityOfJuiceReady;
            }
            else
            {
                shopToLoad.isProducing = true;
                shopToLoad.timeLeftForProduction = timeLeft;
                _gridSaveData2x2.shopData.timeLeftToProduce = shopToLoad.timeLeftForProduction;

            }
        }

        // Read back from the save entry, which the finished-cycle branch has just updated, so both
        // paths end with the saved ready amount; containsJuice is true when that amount is above
        // zero.
        shopToLoad.quantityOfJuiceReady = _gridSaveData2x2.shopData.quantityJuiceReady;
        shopToLoad.containsJuice = shopToLoad.quantityOfJuiceReady > 0;

        cell.SetShop(shopToLoad);
        // Marks the four covered cells as taken, removes them from the single-cell free list, and
        // then drops every other 2x2 candidate that overlaps any of them.
        cell.SetNeighouringGridCells(true);

        availableGridCells.Remove(cell.bottomGridCell);
        availableGridCells.Remove(cell.mainGridCell);
        availableGridCells.Remove(cell.rightGridCell);
        availableGridCells.Remove(cell.bottomRightGridCell);

        Remove2x2CellsThatContainGridCell(cell.mainGridCell);

        Remove2x2CellsThatContainGridCell(cell.rightGridCell);

        Remove2x2CellsThatContainGridCell(cell.bottomGridCell);

        Remove2x2CellsThatContainGridCell(cell.bottomRightGridCell);


    }

    /// <summary>
    /// Walks gridParent's children in hierarchy order and gives them gridX/gridY row by row. It
    /// locks every cell except the nine named ones and links each cell to a save entry, looked up
    /// by coordinates when a save exists and created otherwise. Hierarchy order therefore defines
    /// the layout and has to match between sessions for saved coordinates to land on the same
    /// cells.
    /// </summary>
    void InitializeGridCells()
    {
        // Returns early, leaving all three single-cell lists empty.
        if (gridParent == null)
        {
            Debug.LogError("gridParent not assigned in GridManager");
            return;
        }

        numRows = maxNumRows;
        numColumns = gridParent.transform.childCount / numRows;

        allGridCells = new List<GridCell>();
        availableGridCells = new List<GridCell>();
        occupiedGridCells = new List<GridCell>();

        gridX = 0;
        gridY = 0;


        for (int i=0; i< gridParent.transform.childCount; i++)
        {
            // Cells with no sprite get the placeholder sprite and a fully transparent colour.
            if(gridParent.transform.GetChild(i).transform.GetComponent<Image>().sprite==null)
            {
                gridParent.transform.GetChild(i).transform.GetComponent<Image>().sprite = emptySprite;
                gridParent.transform.GetChild(i).transform.GetComponent<Image>().color = Color.clear;
            }

            GridCell cell =  gridParent.transform.GetChild(i).GetComponent<GridCell>();
            cell.GetComponent<GridUnlockHandler>().InitializeUnlockProperties();
            allGridCells.Add(cell);

            bool is2x2Cell = false;
            // Only cells with these nine exact GameObject names start unlocked and available;
            // renaming them in the scene changes the starting area.
            if(cell.name=="GridCell (48)" ||
                cell.name == "GridCell (49)" ||
                cell.name == "GridCell (50)" ||
                cell.name == "GridCell (68)" ||
                cell.name == "GridCell (69)" ||
                cell.name == "GridCell (70)" ||
                cell.name == "GridCell (88)" ||
                cell.name == "GridCell (89)" ||
                cell.name == "GridCell (90)")
            {
                is2x2Cell = true;
            }
            else
            {
                is2x2Cell = false;
            }

            cell.Position = gridParent.transform.GetChild(i).position;
            cell.gridX = gridX;
            cell.gridY = gridY;

            // Locked cells stay out of availableGridCells until UnlockGridCell adds them; both
            // branches leave the component disabled until a fruit is placed on the cell.
            if(!is2x2Cell)
            {
                cell.SetLocked(true);
                cell.enabled = false;
            }
            else
            {
                cell.UpdateGroundSprite();
                availableGridCells.Add(cell);
                cell.SetLocked(false);
                cell.enabled = false;
            }

            
            

            // With a save, the entry is found by coordinates inside savedGameData; without one, a
            // new entry is created, marked locked or unlocked to match the cell, and appended.
            if (doesSaveFileExist)
            {
                cell.gridCellSaveData = savedGameData.GetGridCellInList(cell.gridX, cell.gridY);
            }
            else
            {
                GridSaveData tempGridSaveData = new GridSaveData(gridX, gridY, gridParent.transform.GetChild(i).name);

                if (cell.isLocked)
                {
                    tempGridSaveData.isLocked = true;
                }
                else
                {
                    tempGridSaveData.isLocked = false;
                }

                savedGameData.Add(tempGridSaveData);
                cell.gridCellSaveData = tempGridSaveData;
            }

            // Row-major advance: after numColumns cells x returns to 0 and y increases, so with 20
            // columns child 23 gets (3, 1).
            gridX++;
            if (gridX>= numColumns)
            {
                gridX = 0;
                gridY++;
            }
            // Stops once the cursor reaches the bottom row, so that row's children get no
            // coordinates, no save entry and no place in allGridCells.
            if(ignoreLastRow)
            {
                if(gridY >= maxNumRows-1)
                    break;
            }
        }
    }

    /// <summary>
    /// Gives each child of gridParent2x2 its coordinates and listIndex, registers it in
    /// allGridCells2x2, disables it and ties it to a save entry by index. Rows here are
    /// numColumns-1 wide, because a square anchored in the last column would run off the grid;
    /// GetGridCell2x2InList relies on that width.
    /// </summary>
    void InitializeGridCells2x2()
    {

        
        gridX = 0;
        gridY = 0;


        for (int i = 0; i < gridParent2x2.childCount; i++)
        {
            GridCell2x2 cell = gridParent2x2.GetChild(i).GetComponent<GridCell2x2>();
            cell.gridX = gridX;
            cell.gridY = gridY;
            cell.listIndex = i;

            allGridCells2x2.Add(gridParent2x2.GetChild(i).GetComponent<GridCell2x2>());
            gridParent2x2.GetChild(i).GetComponent<GridCell2x2>().enabled = false;

            if(doesSaveFileExist)
            {
                // Saved 2x2 entries are matched only by position, so the child count and order
                // under gridParent2x2 must match the save.
                cell.gridCellSaveData2x2 = savedGameData.allGridCellsData2x2[cell.listIndex];
            }
            else
            {
                GridSaveData2x2 tempGridSaveData2x2 = new GridSaveData2x2(gridX, gridY, gridParent2x2.GetChild(i).name, i);
                savedGameData.Add(tempGridSaveData2x2);
                cell.gridCellSaveData2x2 = tempGridSaveData2x2;
            }


            gridX++;
            // With 20 single-cell columns a row holds 19 slots, so slot 19 starts row 1.
            if (gridX >= numColumns-1)
            {
                gridX = 0;
                gridY++;
            }
            if (ignoreLastRow)
            {
                if (gridY >= maxNumRows-1)
                    break;
            }
        }

        FindAvailableGridCells2x2();
    }

    /// <summary>
    /// Rebuilds the shop candidate list from scratch. Each available cell is tried as a top-left
    /// corner, and the 2x2 slot at the same coordinates is accepted when the cells to its right,
    /// below and below-right exist, are unlocked and are not occupied. Set then ties the slot to
    /// those four cells, which the placement and move code reads as mainGridCell, rightGridCell,
    /// bottomGridCell and bottomRightGridCell.
    /// </summary>
    public void FindAvailableGridCells2x2()
    {
        availableGridCells2x2.Clear();
        for(int i=0;i<availableGridCells.Count;i++)
        {
            int currentX = availableGridCells[i].gridX;
            int currentY = availableGridCells[i].gridY;
            // Corners in the last column or last row have no room for a square.
            if (currentX + 1 >= numColumns || currentY + 1 >= numRows)
                continue;

            GridCell rightGridCell = GetGridCellInList(currentX + 1, currentY);
            if (rightGridCell.isLocked || rightGridCell.isOccupied)
            {
                continue;
            }
            // With the bottom row ignored, a square whose lower half would lie in that row is
            // skipped too.
            if (ignoreLastRow)
            {
                if(currentY+1 >=  maxNumRows-1)
                    continue;
            }

            GridCell bottomGridCell = GetGridCellInList(currentX, currentY + 1);
            if (bottomGridCell.isLocked || bottomGridCell.isOccupied)
            {
                continue;
            }
            GridCell bottomRightGridCell = GetGridCellInList(currentX + 1, currentY + 1);
            if (bottomRightGridCell.isLocked || bottomRightGridCell.isOccupied)
            {
                continue;
            }

            // A 2x2 slot shares the coordinates of its top-left single cell.
            GridCell2x2 gridCell2x2 = GetGridCell2x2InList(availableGridCells[i].gridX, availableGridCells[i].gridY);
            gridCell2x2.Set(availableGridCells[i], rightGridCell, bottomGridCell, bottomRightGridCell);
            availableGridCells2x2.Add(gridCell2x2);
        }
    }

    /// <summary>
    /// Scratch list reused across calls; matches are collected first and removed afterwards,
    /// because removing while indexing forward would skip the element after each removal.
    /// </summary>
    List<GridCell2x2> cells2x2ToRemove = new List<GridCell2x2>();
    void Remove2x2CellsThatContainGridCell(GridCell cell)
    {
        cells2x2ToRemove.Clear();
        for (int i=0;i<availableGridCells2x2.Count;i++)
        {
            if(availableGridCells2x2[i].ContainsGridCell(cell))
            {
                cells2x2ToRemove.Add(availableGridCells2x2[i]);
            }
        }
        for(int i=0;i<cells2x2ToRemove.Count;i++)
        {
            availableGridCells2x2.Remove(cells2x2ToRemove[i]);
        }
    }

    /// <summary>
    /// Puts a new shop under construction on a random free 2x2 slot and claims its four cells;
    /// returns false without changing anything when no slot is free.
    /// </summary>
    public bool PlaceShop2x2(COMMON.ShopType type)
    {
        if(availableGridCells2x2.Count==0)
        {
            Debug.Log("Not enough space to place machine");
            return false;
        }
        GridCell2x2 cell = availableGridCells2x2[Random.Range(0, availableGridCells2x2.Count)];
        cell.enabled = true;
        cell.isOccupied = true;
        cell.GetComponent<UnityEngine.UI.Image>().enabled = true;
        Shop shopToCreate = new Shop(type);
        cell.StartShopConstruction(shopToCreate);
        cell.SetNeighouringGridCells(true);

        // The save entry records only the shop type and that construction is underway.
        SaveShopData saveShopData = new SaveShopData();
        saveShopData.shopType = type;
        saveShopData.underConstruction = true;
        cell.gridCellSaveData2x2.shopData = saveShopData;
        cell.gridCellSaveData2x2.occupied = true;


        cell.StartShopConstruction(shopToCreate);

        // Same claiming sequence as in LoadShopToGrid.
        availableGridCells.Remove(cell.bottomGridCell);
        availableGridCells.Remove(cell.mainGridCell);
        availableGridCells.Remove(cell.rightGridCell);
        availableGridCells.Remove(cell.bottomRightGridCell);

        Remove2x2CellsThatContainGridCell(cell.mainGridCell);

        Remove2x2CellsThatContainGridCell(cell.rightGridCell);

        Remove2x2CellsThatContainGridCell(cell.bottomGridCell);

        Remove2x2CellsThatContainGridCell(cell.bottomRightGridCell);

        return true;
    }

    /// <summary>
    /// Moves a shop between 2x2 slots. The old footprint's four cells are released first, with
    /// Contains checks keeping duplicates out of the free list. The shop and its save data then go
    /// to the target and the target's footprint is claimed, and only after that is the shop removed
    /// from the old slot. Because releasing happens before claiming, cells shared by overlapping
    /// footprints end up taken.
    /// </summary>
    public void MoveShop2x2(Shop shop, GridCell2x2 draggedCell, GridCell2x2 droppedCell)
    {
        draggedCell.SetNeighouringGridCells(false);
        if (!availableGridCells.Contains(draggedCell.bottomGridCell))
        {
            availableGridCells.Add(draggedCell.bottomGridCell);
        }
        if (!availableGridCells.Contains(draggedCell.mainGridCell))
        {
            availableGridCells.Add(draggedCell.mainGridCell);
        }
        if (!availableGridCells.Contains(draggedCell.rightGridCell))
        {
            availableGridCells.Add(draggedCell.rightGridCell);
        }
        if (!availableGridCells.Contains(draggedCell.bottomRightGridCell))
        {
            availableGridCells.Add(draggedCell.bottomRightGridCell);
        }

        Debug.Log(droppedCell.name);
        droppedCell.SetShop(shop);
        // Puts the shop's first child at the same (0, 15) offset that SwapShop2x2 uses.
        droppedCell.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15);

        // The shop's save data moves to the target slot's entry, and that entry is flagged
        // occupied.
        droppedCell.gridCellSaveData2x2.shopData = draggedCell.gridCellSaveData2x2.shopData;
        droppedCell.gridCellSaveData2x2.occupied = true;






        droppedCell.SetNeighouringGridCells(true);
        droppedCell.isOccupied = true;
        availableGridCells.Remove(droppedCell.bottomGridCell);
        availableGridCells.Remove(droppedCell.mainGridCell);
        availableGridCells.Remove(droppedCell.rightGridCell);
        availableGridCells.Remove(droppedCell.bottomRightGridCell);

        draggedCell.RemoveShop();

    }

    /// <summary>
    /// Exchanges shops and their save data between two occupied slots; both footprints stay taken,
    /// so the free lists do not change.
    /// </summary>
    public void SwapShop2x2(GridCell2x2 draggedCell, GridCell2x2 droppedCell)
    {
        Shop shop1 = draggedCell.shop;
        draggedCell.SetShop(droppedCell.shop);
        draggedCell.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15);

        droppedCell.SetShop(shop1);
        droppedCell.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15);

        SaveShopData temp = draggedCell.gridCellSaveData2x2.shopData;
        draggedCell.gridCellSaveData2x2.shopData = droppedCell.gridCellSaveData2x2.shopData;
        droppedCell.gridCellSaveData2x2.shopData = temp;
    }

    /// <summary>
    /// True only for a slot that holds no shop and is still in availableGridCells2x2.
    /// </summary>
    public bool Is2x2GridCellAvailableAndEmpty(GridCell2x2 cell2x2)
    {
        if(cell2x2.isOccupied)
        {
            return false;
        }
        if(availableGridCells2x2.Contains(cell2x2))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Candidate test alone, without the isOccupied check of Is2x2GridCellAvailableAndEmpty.
    /// </summary>
    public bool Is2x2GridCellAvailable(GridCell2x2 cell2x2)
    {
        
        if (availableGridCells2x2.Contains(cell2x2))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Releases a shop's four cells into the free list while the shop stays on its slot;
    /// SetCoveredGridCellsToOccupied claims them again. Neither method rebuilds
    /// availableGridCells2x2.
    /// </summary>
    public void SetCoveredGridCellsToEmptyTemporarily(GridCell2x2 cell2x2)
    {
        cell2x2.SetNeighouringGridCells(false);
        if (!availableGridCells.Contains(cell2x2.bottomGridCell))
        {
            availableGridCells.Add(cell2x2.bottomGridCell);
        }
        if (!availableGridCells.Contains(cell2x2.mainGridCell))
        {
            availableGridCells.Add(cell2x2.mainGridCell);
        }
        if (!availableGridCells.Contains(cell2x2.rightGridCell))
        {
            availableGridCells.Add(cell2x2.rightGridCell);
        }
        if (!availableGridCells.Contains(cell2x2.bottomRightGridCell))
        {
            availableGridCells.Add(cell2x2.bottomRightGridCell);
        }
    }
    public void SetCoveredGridCellsToOccupied(GridCell2x2 cell2x2)
    {
        cell2x2.SetNeighouringGridCells(true);

        availableGridCells.Remove(cell2x2.bottomGridCell);
        availableGridCells.Remove(cell2x2.mainGridCell);
        availableGridCells.Remove(cell2x2.rightGridCell);
        availableGridCells.Remove(cell2x2.bottomRightGridCell);

    }

    /// <summary>
    /// Shows each current shop candidate by enabling its component and its Image.
    /// </summary>
    public void TurnOnAvailable2x2Cells()
    {
        for(int i=0;i< availableGridCells2x2.Count;i++)
        {
            availableGridCells2x2[i].enabled = true;
            availableGridCells2x2[i].GetComponent<UnityEngine.UI.Image>().enabled = true;
        }
    }
    /// <summary>
    /// Hides every slot without a shop; slots holding a shop stay visible.
    /// </summary>
    public void TurnOffAvailable2x2Cells(GridCell2x2 cell2x2)
    {
        for (int i = 0; i < allGridCells2x2.Count; i++)
        {
            if (!allGridCells2x2[i].isOccupied)
            {
                allGridCells2x2[i].enabled = false;
                allGridCells2x2[i].GetComponent<UnityEngine.UI.Image>().enabled = false;
            }
        }
    }

    /// <summary>
    /// True when at least one single cell is free; this says nothing about room for a 2x2 shop.
    /// </summary>
    public bool IsEnoughSpaceAvailable()
    {
        if (availableGridCells.Count == 0)
            return false;
        return true;
    }

    /// <summary>
    /// Seeds the two tutorial cells with Apple, placed directly with Set rather than through
    /// construction, and records them in save data and the cell lists like any other placement.
    /// </summary>
    public void InstantiateTutorialFruits()
    {
        COMMON.FruitType fruitType = COMMON.FruitType.Apple;
        Fruit fruitToInstantiate = new Fruit(COMMON.FruitType.Apple);
        fruitToInstantiate.fruitName = fruitType.ToString();

        SaveFruitData fruitData = new SaveFruitData();
        fruitData.fruitType = fruitType;
        fruitData.numFruits = fruitToInstantiate.numOfFruits;

        

        
        tutorialGridCell1.Set(fruitToInstantiate);
        // The 0.1 s fill time is set on the fruit after Set has already put it on the cell.
        fruitToInstantiate.timeToMaxCapacity = 0.1f;


        fruitData.underConstruction = false;
        fruitData.constructionTimeLeft = 0;

        tutorialGridCell1.gridCellSaveData.fruitData = fruitData;
        tutorialGridCell1.gridCellSaveData.occupied = true;

        tutorialGridCell1.enabled = true;

        Remove2x2CellsThatContainGridCell(tutorialGridCell1);

        occupiedGridCells.Add(tutorialGridCell1);
        availableGridCells.Remove(tutorialGridCell1);

        fruitType = COMMON.FruitType.Apple;
        Fruit fruitToInstantiate2 = new Fruit(COMMON.FruitType.Apple);
        fruitToInstantiate2.fruitName = fruitType.ToString();

        SaveFruitData fruitData2 = new SaveFruitData();
        fruitData2.fruitType = fruitType;
        fruitData2.numFruits = fruitToInstantiate2.numOfFruits;




        tutorialGridCell2.Set(fruitToInstantiate2);
        fruitToInstantiate2.timeToMaxCapacity = 0.1f;


        fruitData2.underConstruction = false;
        fruitData2.constructionTimeLeft = 0;

        tutorialGridCell2.gridCellSaveData.fruitData = fruitData2;
        tutorialGridCell2.gridCellSaveData.occupied = true;

        tutorialGridCell2.enabled = true;

        Remove2x2CellsThatContainGridCell(tutorialGridCell2);

        occupiedGridCells.Add(tutorialGridCell2);
        availableGridCells.Remove(tutorialGridCell2);
    }

    /// <summary>
    /// Places a new fruit of the given type on a random free cell and does nothing when none is
    /// free. Leaf goes straight in with Set; any other type starts construction and saves its full
    /// totalConstructionTime as the countdown.
    /// </summary>
    public void InstantiateFruitOnGrid(COMMON.FruitType type)
    {
        if(availableGridCells.Count==0)
        {
            Debug.Log("No grid cells available to place fruit");
            return;
        }

        // rand is used for every access below, so the cell must leave availableGridCells last;
        // removing it earlier would shift the list and point availableGridCells[rand] at another
        // cell.
        int rand = Random.Range(0, availableGridCells.Count);

        Fruit fruitToInstantiate = new Fruit(type);
        fruitToInstantiate.fruitName = type.ToString();

        SaveFruitData fruitData = new SaveFruitData();
        fruitData.fruitType = type;
        fruitData.numFruits = fruitToInstantiate.numOfFruits;

        if (type == COMMON.FruitType.Leaf)
        {
            availableGridCells[rand].Set(fruitToInstantiate);
            fruitData.underConstruction = false;
            fruitData.constructionTimeLeft = 0;
        }
        else
        {
            availableGridCells[rand].StartConstruction(fruitToInstantiate);
            fruitData.underConstruction = true;
            fruitData.constructionTimeLeft = fruitToInstantiate.totalConstructionTime;
        }

        availableGridCells[rand].gridCellSaveData.fruitData = fruitData;
        availableGridCells[rand].gridCellSaveData.occupied = true;

        availableGridCells[rand].enabled = true;

        Remove2x2CellsThatContainGridCell(availableGridCells[rand]);
        
        
        occupiedGridCells.Add(availableGridCells[rand]);
        availableGridCells.Remove(availableGridCells[rand]);
    }





    /// <summary>
    /// A drop target must be unlocked and hold nothing.
    /// </summary>
    public bool isEmptyAndUnlocked(GridCell droppedCell)
    {
        if (droppedCell.isLocked == true)
            return false;

        if (droppedCell.isOccupied)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Moves a fruit to an empty target. The target gets the fruit and the source's fruit save data
    /// and is flagged occupied, and the source returns to the free list before the target leaves
    /// it.
    /// </summary>
    public void PlaceFruit(GridCell draggedCell, GridCell droppedCell, Fruit fruit)
    {
        draggedCell.enabled = false;
        droppedCell.enabled = true;

        droppedCell.Set(fruit);
        droppedCell.gridCellSaveData.fruitData = draggedCell.gridCellSaveData.fruitData;
        droppedCell.gridCellSaveData.occupied = true;

        

        availableGridCells.Add(draggedCell);
        occupiedGridCells.Remove(draggedCell);

        Remove2x2CellsThatContainGridCell(droppedCell);

        occupiedGridCells.Add(droppedCell);
        availableGridCells.Remove(droppedCell);
    }

    /// <summary>
    /// Greys out, with (120, 120, 120), each other occupied cell that cannot take the given fruit,
    /// so only possible merge partners stay bright; HighlightAllCells restores white.
    /// </summary>
    public void HighlightFruits(Fruit fruit)
    {
        for(int i=0;i<occupiedGridCells.Count;i++)
        {
            if(occupiedGridCells[i].fruit==fruit)
            {
                continue;
            }

            // A fruit still under construction can merge with nothing, so every other cell is
            // dimmed.
            if(fruit.constructionInProgress)
            {
                occupiedGridCells[i].fruitChild.GetComponent<Image>().color = new Color32(120, 120, 120, 255);
                continue;
            }
            

            // A Leaf stays bright next to another Leaf with the same numOfFruits, without the
            // level cap or construction tests applied below.
            if (fruit.type==COMMON.FruitType.Leaf && 
                occupiedGridCells[i].fruit.type == COMMON.FruitType.Leaf && occupiedGridCells[i].fruit.numOfFruits == fruit.numOfFruits)
            {
                continue;
            }


            // Any other cell stays bright only under the same tests as isMergePossible: same type,
            // same numOfFruits, that count below maxLevel-1, and no construction in progress.
            if (!(occupiedGridCells[i].fruit.type == fruit.type &&
                occupiedGridCells[i].fruit.numOfFruits == fruit.numOfFruits &&
                fruit.numOfFruits < fruit.maxLevel-1 && !occupiedGridCells[i].fruit.constructionInProgress))
            {
                occupiedGridCells[i].fruitChild.GetComponent<Image>().color = new Color32(120, 120, 120, 255);
            }

            Debug.Log("Grid: " + GetGridCellInList(occupiedGridCells[i].gridX, occupiedGridCells[i].gridY));
        }
    }
    public void HighlightAllCells()
    {
        for (int i = 0; i < occupiedGridCells.Count; i++)
        {
            occupiedGridCells[i].fruitChild.GetComponent<Image>().color = Color.white;
        }
    }

    /// <summary>
    /// Two distinct occupied cells can merge only when neither fruit is under construction and both
    /// have the same type and the same numOfFruits, below maxLevel-1. With maxLevel 5, counts 0 to
    /// 3 can merge and 4 cannot.
    /// </summary>
    public bool isMergePossible(GridCell draggedCell, GridCell droppedCell)
    {
        if (draggedCell == droppedCell)
        {
            Debug.Log("You dropped it on the same grid");
            return false;
        }

        if (!draggedCell.isOccupied || !droppedCell.isOccupied)
        {
            Debug.Log("One of the grid cells is empty");
            return false;
        }

        if (draggedCell.fruit.constructionInProgress || droppedCell.fruit.constructionInProgress)
        {
            Debug.Log("One of the fruits is under construction");
            return false;
        }

        if (draggedCell.fruit.type == droppedCell.fruit.type)
        {
            if (draggedCell.fruit.numOfFruits == droppedCell.fruit.numOfFruits)
            {
                if (draggedCell.fruit.numOfFruits < draggedCell.fruit.maxLevel - 1)
                    return true;
                else
                    return false;
            }
            else
            {
                Debug.Log("Fruits of same type but different number of fruits");
                return false;
            }
        }
        else
        {
            Debug.Log("Fruits not of the same type");
            return false;
        }
    }

    /// <summary>
    /// Combines two matching fruits in the dropped cell. Both cells first move their harvest to
    /// storage, with particles only for the dropped one; the dropped fruit is then upgraded, and
    /// the dragged cell is emptied and returned to the free list. It repeats the type and count
    /// tests but not the construction or level tests of isMergePossible.
    /// </summary>
    public void MergeFruits(GridCell draggedCell, GridCell droppedCell)
    {
        

        if (!draggedCell.isOccupied || !droppedCell.isOccupied)
        {
            Debug.Log("One of the grid cells is empty");
            return;
        }

        if (draggedCell.fruit.type == droppedCell.fruit.type)
        {
            if (draggedCell.fruit.numOfFruits == droppedCell.fruit.numOfFruits)
            {
                draggedCell.StoreFruitsToStorageWithoutParticles();
                draggedCell.enabled = false;
                droppedCell.enabled = true;

                droppedCell.StoreFruitsToStorage();
                droppedCell.Upgrade();
                
                draggedCell.RemoveFruit();
                occupiedGridCells.Remove(draggedCell);
                availableGridCells.Add(draggedCell);

                // During the tutorial, a completed merge advances it to step 3.
                if(TutorialManager._instance.isTutorialOn)
                {
                    TutorialManager._instance.Step2CompleteMoveToStep3();
                }
            }
            else
            {
                Debug.Log("Fruits of same type but different number of fruits");
            }
        }
        else
        {
            Debug.Log("Fruits not of the same type");
        }
    }

    /// <summary>
    /// Consumes the dragged cell and starts a random new fruit under construction on the dropped
    /// cell, with a fresh fruit save entry.
    /// </summary>
    public void MergeSeeds(GridCell draggedCell, GridCell droppedCell)
    {
        draggedCell.enabled = false;
        droppedCell.enabled = true;

        draggedCell.RemoveFruit();
        // Random.Range with ints excludes the upper bound, so the enum value is drawn from 1 to
        // currentLevelOfGame+1; at level 2 that is 1, 2 or 3.
        int rand = Random.Range(1, GameManager.instance.currentLevelOfGame+2);
        Fruit newFruit = new Fruit((COMMON.FruitType)rand);
        newFruit.fruitName = newFruit.type.ToString();


        droppedCell.StartConstruction(newFruit);
        droppedCell.gridCellSaveData.fruitData = new SaveFruitData();
        droppedCell.gridCellSaveData.fruitData.fruitType = newFruit.type;
        droppedCell.gridCellSaveData.fruitData.numFruits = newFruit.numOfFruits;
        droppedCell.gridCellSaveData.fruitData.underConstruction = true;
        droppedCell.gridCellSaveData.fruitData.constructionTimeLeft = newFruit.totalConstructionTime;

        occupiedGridCells.Remove(draggedCell);
        availableGridCells.Add(draggedCell);
    }

    /// <summary>
    /// Exchanges fruit and fruit save data between two cells; occupancy flags and lists stay as
    /// they are.
    /// </summary>
    public void SwapFruits(GridCell draggedCell, GridCell droppedCell)
    {
        Fruit cellACache = draggedCell.fruit;
        draggedCell.Set(droppedCell.fruit);
        droppedCell.Set(cellACache);

        SaveFruitData temp = draggedCell.gridCellSaveData.fruitData;
        draggedCell.gridCellSaveData.fruitData = droppedCell.gridCellSaveData.fruitData;
        droppedCell.gridCellSaveData.fruitData = temp;
    }

    /// <summary>
    /// Row-major lookup: y*(numColumns-1) + x + y equals y*numColumns + x, so (3, 2) with 20
    /// columns gives 43. There is no bounds check; the callers in this class test bounds first.
    /// </summary>
    GridCell GetGridCellInList(int cellX, int cellY)
    {
        int index = (cellY * (numColumns-1)) + cellX + cellY;
        return allGridCells[index];
    }
    /// <summary>
    /// Same layout for 2x2 slots, whose rows are numColumns-1 wide: y*(numColumns-2) + x + y equals
    /// y*(numColumns-1) + x, so (3, 2) with 20 columns gives 41.
    /// </summary>
    GridCell2x2 GetGridCell2x2InList(int cellX, int cellY)
    {
        int index = (cellY * (numColumns - 2)) + cellX + cellY;
        return allGridCells2x2[index];
    }

    /// <summary>
    /// Makes a cell usable: the save entry is unlocked, the cell joins the free list, its ground
    /// sprite is refreshed, locked neighbours are offered for purchase, and shop candidates are
    /// recomputed to include squares the new cell completes.
    /// </summary>
    public void UnlockGridCell(GridCell gridCell)
    {
        gridCell.gridCellSaveData.isLocked = false;
        availableGridCells.Add(gridCell);
        gridCell.SetLocked(false);
        gridCell.UpdateGroundSprite();
        CheckNearbuyCellsCanBuyNow(gridCell);
        FindAvailableGridCells2x2();
    }


    /// <summary>
    /// Empties a fruit cell back into the free list and recomputes shop candidates so the cell can
    /// complete a square again.
    /// </summary>
    public void ClearGridCell(GridCell _cell)
    {
        _cell.RemoveFruit();
        _cell.enabled = false;
        availableGridCells.Add(_cell);
        occupiedGridCells.Remove(_cell);
        FindAvailableGridCells2x2();
    }

    /// <summary>
    /// Acts on currentlySelectedShop, which must be set; OnShopPropertiesClosed clears it. On
    /// success the panels swap, production starts and the recipe's fruits are taken from
    /// GameManager's stock; otherwise a popup reports the missing fruit.
    /// </summary>
    public void OnClickCreateJuice()
    {
        if(GameManager.instance.CheckIfCanMakeJuice(currentlySelectedShop.shop))
        {
            UIManager._instance.shopPropertiesScreen.notProducingJuicePanel.SetActive(false);
            UIManager._instance.shopPropertiesScreen.producingJuicePanel.SetActive(true);
            currentlySelectedShop.StartProduction();
            GameManager.instance.DecrementFruits(currentlySelectedShop.shop.numFruitsRequiredToMakeJuice, currentlySelectedShop.shop.shopType);
        }
        else
        {
            UIManager._instance.ShowNotEnoughFruitsPopup();
            Debug.Log("Not enough fruits available to make juice");
        }
    }
    /// <summary>
    /// Clears the selection flag on the shop before dropping the reference.
    /// </summary>
    public void OnShopPropertiesClosed()
    {
        currentlySelectedShop.isCurrentlySelected = false;
        currentlySelectedShop = null;
    }


    /// <summary>
    /// Marks up to four locked orthogonal neighbours of a newly unlocked cell as purchasable,
    /// skipping those already marked. The Bottom and Top labels below refer to y-1 and y+1.
    /// </summary>
    void CheckNearbuyCellsCanBuyNow(GridCell gridCell)
    {
        int x = gridCell.gridX;
        int y = gridCell.gridY;

        List<GridCell> nearbyGridCells = new List<GridCell>();

        GridCell tempGridCell;
        //Left
        int cellX = x - 1;
        if (cellX >= 0)
        {
            tempGridCell = GetGridCellInList(cellX,  y);
            if (tempGridCell.isLocked && !tempGridCell.canBuy)
            {
                nearbyGridCells.Add(tempGridCell);
            }
        }

        //right
        cellX = x + 1;
        if (cellX < numColumns)
        {
            tempGridCell = GetGridCellInList(cellX, y);
            if (tempGridCell.isLocked && !tempGridCell.canBuy)
            {
                nearbyGridCells.Add(tempGridCell);
            }
        }

        //Bottom
        int cellY = y - 1;
        if (cellY >= 0)
        {
            tempGridCell = GetGridCellInList(x, cellY);
            if (tempGridCell.isLocked && !tempGridCell.canBuy)
            {
                nearbyGridCells.Add(tempGridCell);
            }
        }

        //Top
        cellY = y + 1;
        // With ignoreLastRow the upward step must stay above the bottom row, which has no entries
        // in allGridCells.
        bool canGo = false;
        if(ignoreLastRow)
        {
            if(cellY < numRows-1)
            {
                canGo = true;
            }
        }
        else
        {
            if (cellY < numRows)
            {
                canGo = true;
            }
        }
        if (canGo)
        {
            tempGridCell = GetGridCellInList(x,  cellY);
            Debug.Log(x + "," + cellY);
            if (tempGridCell.isLocked && !tempGridCell.canBuy)
            {
                nearbyGridCells.Add(tempGridCell);
            }
        }
        

        // Neighbours are collected first and updated afterwards.
        for(int i=0;i< nearbyGridCells.Count;i++)
        {
            nearbyGridCells[i].SetGridCellToCanBuy();
        }
    }

    /// <summary>
    /// Reads the whole SavedGameData with BinaryFormatter. The finally block closes the file even
    /// when deserialization throws, and savedGameData is replaced only after a successful read; the
    /// exception passes on to the caller.
    /// </summary>
    public void LoadData()
    {
        if (File.Exists(Application.persistentDataPath + "/" + SaveFileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/" + SaveFileName, FileMode.Open);
            SavedGameData data;
            try
            {
                data = (SavedGameData)bf.Deserialize(file);
            }
            finally
            {
                file.Close();
            }

            // Logs each occupied cell's coordinates, fruit type and count without changing
            // anything.
            for(int i=0;i<data.allGridCellsData.Count;i++)
            {
                if(data.allGridCellsData[i].occupied)
                {
                    Debug.Log("Cell:" + data.allGridCellsData[i].gridX + "," + data.allGridCellsData[i].gridY);
                    Debug.Log("occupied/name:" + data.allGridCellsData[i].occupied + "," + data.allGridCellsData[i].fruitData.fruitType + "," + data.allGridCellsData[i].fruitData.numFruits);
                }
            }

            savedGameData = data;
            
        }
    }

    /// <summary>
    /// Stamps timeLastSaved with the current local time, which the next Start subtracts from, then
    /// overwrites the file with the serialized savedGameData.
    /// </summary>
    public void SaveData()
    {
        Debug.Log("saving data at : " + Application.persistentDataPath + "/" + SaveFileName);

        savedGameData.timeLastSaved = System.DateTime.Now;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/" + SaveFileName);

        bf.Serialize(file, savedGameData);
        file.Close();

        Debug.Log("saved data");
    }

    /// <summary>
    /// Saves when the app is paused but not when it resumes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!isInitialzed)
            return;

        Debug.Log("Pause:" + pauseStatus);
        if (pauseStatus)
        {
            SaveData();
        }
        
    }

    /// <summary>
    /// Deletes the save and reloads scene 0; with the file gone, the next GridManager.Start takes
    /// the first-launch path.
    /// </summary>
    public void ResetProgress()
    {
        File.Delete(Application.persistentDataPath + "/" + SaveFileName);
        SceneManager.LoadScene(0);
    }
}
