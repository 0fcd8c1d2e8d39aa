/*
 * A UI tile that stands for one 2x2 block of four grid cells and runs the shop placed on it. After
 * a shop is placed, Update counts down its construction and then each juice production cycle. Each
 * tick is copied into gridCellSaveData2x2, and the tile's indicators are redrawn through SetShop.
 * Pointer handlers let the player tap to select the shop, collect juice by dragging the basket
 * over it, or drag it onto another tile. GridManager then moves or swaps the shop there, or the
 * shop snaps back. GridManager and GameManager singletons hold the shared selection and
 * availability state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GridCell2x2 : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler
{
    /// <summary>
    /// Grid coordinates of this block; they are not read in this class.
    /// </summary>
    public int gridX;
    public int gridY;

    /// <summary>
    /// The four covered cells. FindCenterPos, SetNeighouringGridCells and ContainsGridCell expect
    /// all four to be assigned.
    /// </summary>
    public GridCell mainGridCell;
    public GridCell rightGridCell;
    public GridCell bottomGridCell;
    public GridCell bottomRightGridCell;

    public bool isAvailable;
    public bool isLocked;
    /// <summary>
    /// Set when a shop is placed or restored and cleared by RemoveShop. Update and every pointer
    /// handler return early while it is false.
    /// </summary>
    public bool isOccupied;

    public Vector2 centerPos;
    /// <summary>
    /// Holds the shop's visuals. Child 0 is the back image, child 1 is the shop or construction
    /// icon, and child 4 is the construction countdown text.
    /// </summary>
    public GameObject shopChild;
    public GameObject availableJuiceIndicator;
    public GameObject timerIndicator;

    public Shop shop;

    bool containsJuice;

    /// <summary>
    /// Production cycle length in seconds, since Time.deltaTime is subtracted from it each frame.
    /// </summary>
    float timeRequiredToMakeJuice = 300;

    /// <summary>
    /// Set on tap; this class never clears it. ProduceJuice only pushes to the shared properties
    /// screen while it is true.
    /// </summary>
    public bool isCurrentlySelected;

    public int listIndex;

    public GridSaveData2x2 gridCellSaveData2x2;

    float timer;
    float minutes;
    float seconds;

    public GridCell2x2(GridCell main, GridCell right, GridCell bottom, GridCell bottomRight)
    {
        mainGridCell = main;
        rightGridCell = right;
        bottomGridCell = bottom;
        bottomRightGridCell = bottomRight;
        isAvailable = true;
        FindCenterPos();
    }

    // Awake rather than Start: it runs before GridManager loads a shop onto this spot, so it can't
    // hide the indicators that the load shows.
    private void Awake()
    {
        timeRequiredToMakeJuice = 300;
        availableJuiceIndicator.SetActive(false);   
        timerIndicator.SetActive(false);
    }

    /// <summary>
    /// Same assignments as the constructor, for tiles that already exist in the scene; the centre
    /// is recomputed from the new corners.
    /// </summary>
    public void Set(GridCell main, GridCell right, GridCell bottom, GridCell bottomRight)
    {
        mainGridCell = main;
        rightGridCell = right;
        bottomGridCell = bottom;
        bottomRightGridCell = bottomRight;
        isAvailable = true; // true by default
        FindCenterPos();
    }

    /// <summary>
    /// Puts a new shop into its construction state, with the construction icon showing and the back
    /// image hidden. The countdown starts at the full time from FruitProductionData. Save data is
    /// not written here.
    /// </summary>
    public void StartShopConstruction(Shop _shop)
    {
        shop = _shop;
        shopChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15); // shop back image raise up to fit for icon
        shopChild.transform.GetComponent<Mask>().enabled = false;
        shopChild.transform.GetChild(1).GetComponent<Image>().sprite = FruitSpritesManager.instance.GetShopConstructionSprite(shop.shopType);
        shopChild.transform.GetChild(1).GetComponent<Image>().enabled = true;
        shopChild.transform.GetChild(0).GetComponent<Image>().enabled = false;

        shop.totalConstructionTime = FruitProductionData.instance.GetShopConstructionTime(shop.shopType);
        shop.constructionTimeLeft = shop.totalConstructionTime;
        shop.constructionInProgress = true;
        isOccupied = true;

        shopChild.transform.GetChild(4).gameObject.SetActive(true);
    }

    /// <summary>
    /// Redraws the tile from the shop's current flags. It is used both to restore a loaded shop and
    /// to switch to the finished look when construction ends. A null shop only logs an error and
    /// leaves the tile unchanged.
    /// </summary>
    public void SetShop(Shop shopToSet)
    {
        if (shopToSet != null)
        {
            shop = shopToSet;
            if (shop.constructionInProgress)
            {
                shopChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15);
                shopChild.transform.GetChild(1).GetComponent<Image>().sprite = FruitSpritesManager.instance.GetShopConstructionSprite(shop.shopType);
                shopChild.transform.GetChild(1).GetComponent<Image>().enabled = true;
                shopChild.transform.GetChild(0).GetComponent<Image>().enabled = false;
                shopChild.transform.GetComponent<Mask>().enabled = false;

                isOccupied = true;
                shopChild.transform.GetChild(4).gameObject.SetActive(true);
                availableJuiceIndicator.SetActive(false);
                timerIndicator.SetActive(false);
            }
            else
            {
                // Only finished shops get this value refreshed from the production data.
                shop.numFruitsRequiredToMakeJuice = FruitProductionData.instance.GetNumFruitsForShop(shop.shopType);
                shopChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15); // shop back image raise up to fit for icon

                shopChild.transform.GetComponent<Mask>().enabled = false;
                shopChild.transform.GetChild(1).GetComponent<Image>().sprite = FruitSpritesManager.instance.GetShopSprite(shop.shopType);
                shopChild.transform.GetChild(0).GetComponent<Image>().enabled = true;
                shopChild.transform.GetChild(1).GetComponent<Image>().enabled = true;

                isOccupied = true;

                if (shop.containsJuice)
                {
                    availableJuiceIndicator.transform.GetChild(0).GetComponent<Image>().sprite = FruitSpritesManager.instance.GetJuiceSprite(shop.shopType);
                    availableJuiceIndicator.SetActive(true);
                }
                else
                {
                    availableJuiceIndicator.SetActive(false);
                }

                if (shop.isProducing)
                {
                    // A restored shop resumes from its saved remaining time, not from a full bar.
                    UpdateTimerBar(shop.timeLeftForProduction);
                    timerIndicator.SetActive(true);
                }
                else
                {
                    timerIndicator.SetActive(false);
                }

                shopChild.transform.GetChild(4).gameObject.SetActive(false);
            }
        }
        else
        {
            Debug.LogError("Null shop");
        }
    }

    /// <summary>
    /// Clears the visuals and flags. shopData is nulled together with isOccupied going false, so
    /// Update's guard keeps the timer methods from reading the null save data.
    /// </summary>
    public void RemoveShop()
    {
        shopChild.transform.GetChild(4).gameObject.SetActive(false);
        transform.GetChild(0).GetComponent<Image>().enabled = false;
        shopChild.transform.GetChild(0).GetComponent<Image>().enabled = false;
        shopChild.transform.GetChild(1).GetComponent<Image>().enabled = false;
        containsJuice = false;
        isOccupied = false;
        availableJuiceIndicator.SetActive(false);
        timerIndicator.SetActive(false);
        shop = null;

        // now record the data along with grid cell to be saved on phone
        gridCellSaveData2x2.occupied = false;
        gridCellSaveData2x2.shopData = null;
    }

    /// <summary>
    /// Marks all four covered cells as occupied and as part of a 2x2 machine, or clears both flags.
    /// </summary>
    public void SetNeighouringGridCells(bool status)
    {
        mainGridCell.isOccupied = status;
        rightGridCell.isOccupied = status;
        bottomGridCell.isOccupied = status;
        bottomRightGridCell.isOccupied = status;
        mainGridCell.contains2x2Machine = status;
        bottomGridCell.contains2x2Machine = status;
        rightGridCell.contains2x2Machine = status;
        bottomRightGridCell.contains2x2Machine = status;
    }

    /// <summary>
    /// Midpoint of the top-left and bottom-right cells. For example, cells at (0, 0) and (2, -2)
    /// give (1, -1).
    /// </summary>
    private void FindCenterPos()
    {
        float x = (mainGridCell.transform.position.x + bottomRightGridCell.transform.position.x) / 2;
        float y = (mainGridCell.transform.position.y + bottomRightGridCell.transform.position.y) / 2;
        centerPos = new Vector2(x, y);
    }

    /// <summary>
    /// Compares by reference against the four covered cells.
    /// </summary>
    public bool ContainsGridCell(GridCell cell)
    {
        if (mainGridCell == cell) return true;
        if (rightGridCell == cell) return true;
        if (bottomGridCell == cell) return true;
        if (bottomRightGridCell == cell) return true;

        return false;
    }


    /// <summary>
    /// Needs a placed shop with non-null save data. A cycle always restarts at the full 300
    /// seconds, so the bar begins at fill 1.
    /// </summary>
    public void StartProduction()
    {
        shop.timeLeftForProduction = timeRequiredToMakeJuice;
        shop.isProducing = true;
        UpdateTimerInUI();
        UpdateTimerBar(shop.timeLeftForProduction);
        timerIndicator.SetActive(true);

        // now record the data along with grid cell to be saved on phone
        gridCellSaveData2x2.shopData.isProducing = true;
    }

    /// <summary>
    /// Fill is the share of the cycle left. With 150 seconds left, 150 / 300 gives a half bar. The
    /// label shows the same time as minutes and seconds.
    /// </summary>
    void UpdateTimerBar(float time)
    {
        timerIndicator.transform.GetChild(0).GetComponent<Image>().fillAmount = time / timeRequiredToMakeJuice;
        timerIndicator.transform.GetChild(1).GetComponent<Text>().text = CommonFunctions.instance.ConvertTimeToMinutesAndSeconds(time);
    }

    /// <summary>
    /// Does nothing when no juice is ready, so repeated calls (for example, the basket passing over
    /// twice) cannot store twice.
    /// </summary>
    public void StoreJuiceToStorage()
    {
        if (shop.quantityOfJuiceReady > 0)
        {
            GameManager.instance.StoreJuice(shop.shopType, shop.quantityOfJuiceReady);
            availableJuiceIndicator.SetActive(false);
            // Reads the quantity before it is reset on the next line, so the spawned juice matches
            // what was stored.
            GameManager.instance.InstantiateJuice(shop.quantityOfJuiceReady, transform.position, shop.shopType);
            shop.quantityOfJuiceReady = 0;
            shop.containsJuice = false;
            gridCellSaveData2x2.shopData.quantityJuiceReady = 0;
        }
    }

    /// <summary>
    /// Writes into the single shared properties screen, so only the selected shop should call it.
    /// </summary>
    void UpdateTimerInUI()
    {
        UIManager._instance.shopPropertiesScreen.timeLeftText.text = CommonFunctions.instance.ConvertTimeToMinutesAndSeconds(shop.timeLeftForProduction);
    }

    public void Update()
    {
        if (!isOccupied) return;

        // Construction takes priority, and the return keeps production from ticking while the shop
        // is being built.
        if (shop.constructionInProgress)
        {
            RunConstructionTimer();
            return;
        }

        if (shop.isProducing)
        {
            ProduceJuice();
        }
    }

    /// <summary>
    /// Counts construction down one frame at a time and mirrors the remaining time into save data
    /// every frame, so a saved game resumes mid-build.
    /// </summary>
    void RunConstructionTimer()
    {
        shop.constructionTimeLeft -= Time.deltaTime;

        gridCellSaveData2x2.shopData.constructionTimeLeft = shop.constructionTimeLeft;
        shopChild.transform.GetChild(4).GetComponent<Text>().text = CommonFunctions.instance.ConvertTimeToMinutesAndSeconds(shop.constructionTimeLeft);

        if (shop.constructionTimeLeft <= 0)
        {
            // Clamped because the last frame usually overshoots below zero.
            shop.constructionTimeLeft = 0;
            shop.constructionInProgress = false;

            // now record the data along with grid cell to be saved on phone
            gridCellSaveData2x2.shopData.constructionTimeLeft = 0;
            gridCellSaveData2x2.shopData.underConstruction = false;
            // Redraws the tile through the finished-shop branch: back image on, shop sprite,
            // countdown hidden.
            SetShop(shop);

            if (GameManager.instance.currentlySelectedShop == shop)
            {
                GameManager.instance.UpdateShopPropertiesUI();
            }
        }
    }

    /// <summary>
    /// Production ticks like construction. On finishing, ready juice accumulates: two uncollected
    /// cycles of 5 leave 10 ready.
    /// </summary>
    void ProduceJuice()
    {
        shop.timeLeftForProduction -= Time.deltaTime;

        // now record the data along with grid cell to be saved on phone
        gridCellSaveData2x2.shopData.timeLeftToProduce = shop.timeLeftForProduction;

        UpdateTimerBar(shop.timeLeftForProduction);

        if (shop.timeLeftForProduction <= 0)
        {
            shop.isProducing = false;
            shop.containsJuice = true;
            shop.quantityOfJuiceReady += shop.juiceQuantityPerCycle;
            availableJuiceIndicator.transform.GetChild(0).GetComponent<Image>().sprite = FruitSpritesManager.instance.GetJuiceSprite(shop.shopType);
            availableJuiceIndicator.SetActive(true);
            timerIndicator.SetActive(false);

            // now record the data along with grid cell to be saved on phone
            gridCellSaveData2x2.shopData.isProducing = false;
            gridCellSaveData2x2.shopData.quantityJuiceReady = shop.quantityOfJuiceReady;

            // Switches the open properties screen from the producing panel to the idle one once
            // the cycle ends.
            if (isCurrentlySelected)
            {
                UIManager._instance.shopPropertiesScreen.notProducingJuicePanel.SetActive(true);
                UIManager._instance.shopPropertiesScreen.producingJuicePanel.SetActive(false);
            }
        }


        if (isCurrentlySelected)
        {
            UpdateTimerInUI();
        }
    }

    /// <summary>
    /// Separates a tap from a drag. OnPointerDown clears it and OnBeginDrag sets it, so OnPointerUp
    /// only selects on a plain tap.
    /// </summary>
    bool wasDragged = false;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isLocked || !isOccupied) return;

        // Juice is collected by hovering, but only while the basket is being dragged.
        if (!GameManager.instance.isDraggingBasket) return;
        StoreJuiceToStorage();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isLocked || !isOccupied) return;
        if (!wasDragged)
        {
            // Registers this tile as the selected shop in GridManager before the information
            // screen is opened.
            GridManager.instance.currentlySelectedShop = this;
            GameManager.instance.ShowShopInformation(shop, shop.isProducing);
            isCurrentlySelected = true;
            UpdateTimerInUI();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        wasDragged = false;

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Set before the occupancy check, so a drag that starts on an empty tile still stops the
        // tap on release.
        wasDragged = true;

        if (!isOccupied) return;

        // Frees this shop's own footprint first, so tiles that overlap it count as drop targets
        // when availability is recomputed and highlighted.
        GridManager.instance.SetCoveredGridCellsToEmptyTemporarily(this);
        GridManager.instance.FindAvailableGridCells2x2();
        GridManager.instance.TurnOnAvailable2x2Cells();
        // Re-parenting to the moving parent lets the visuals follow the pointer apart from this
        // tile.
        shopChild.transform.parent = GridManager.instance.movingFruitParent.transform;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isOccupied) return;
        Vector3 point = Input.mousePosition;
        // The z value is the distance from the camera at which the screen point is placed in world
        // space.
        point.z = 10;
        shopChild.transform.position = Camera.main.ScreenToWorldPoint(point);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isOccupied) return;

        // The visuals come back under this tile before any outcome. A move or swap then rearranges
        // them, and otherwise they are snapped back.
        shopChild.transform.parent = transform;
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        // Ray-casts every UI object under the pointer and takes the first one tagged as a 2x2
        // tile.
        EventSystem.current.RaycastAll(pointer, raycastResults);
        bool overGridCell = false;
        GameObject otherGridCell = null;
        foreach (RaycastResult rayResult in raycastResults)
        {
            if (rayResult.gameObject.tag == "GridCell2x2")
            {
                overGridCell = true;
                otherGridCell = rayResult.gameObject;
                break;
            }
        }

        if (overGridCell)
        {
            if (otherGridCell.GetComponent<GridCell2x2>() == this)
            {
                // Dropping onto its own tile counts as no target, so it falls through to the
                // snap-back branch.
                overGridCell = false;
            }
        }

        if (overGridCell)
        {
            if (GridManager.instance.Is2x2GridCellAvailableAndEmpty(otherGridCell.GetComponent<GridCell2x2>()))
            {
                // Target is free: the shop moves and the target's highlights are turned off.
                GridManager.instance.MoveShop2x2(shop, this, otherGridCell.GetComponent<GridCell2x2>());
                GridManager.instance.FindAvailableGridCells2x2();
                GridManager.instance.TurnOffAvailable2x2Cells(otherGridCell.GetComponent<GridCell2x2>());
            }
            else
            {
                if (otherGridCell.GetComponent<GridCell2x2>().isOccupied)
                {
                    // Target holds a shop: the two swap and both footprints are marked occupied
                    // again. The return skips the highlight reset below.
                    GridManager.instance.SwapShop2x2(this, otherGridCell.GetComponent<GridCell2x2>());
                    GridManager.instance.SetCoveredGridCellsToOccupied(this);
                    GridManager.instance.SetCoveredGridCellsToOccupied(otherGridCell.GetComponent<GridCell2x2>());
                    GridManager.instance.FindAvailableGridCells2x2();
                    return;
                }
                // Target is neither free nor occupied: the shop snaps back to (0, 15) and its own
                // footprint is re-occupied.
                GridManager.instance.TurnOffAvailable2x2Cells(this);
                shopChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15); // shop back image raise up to fit for icon

                GridManager.instance.SetCoveredGridCellsToOccupied(this);
                GridManager.instance.FindAvailableGridCells2x2();
            }
        }
        else
        {
            GridManager.instance.TurnOffAvailable2x2Cells(this);
            shopChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15); // shop back image raise up to fit for icon

            GridManager.instance.SetCoveredGridCellsToOccupied(this);
            GridManager.instance.FindAvailableGridCells2x2();
        }

    }
}
