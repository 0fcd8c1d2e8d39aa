/*
 * A Unity UI grid cell that holds one fruit producer, counts down its construction, accumulates
 * its harvest each frame, mirrors that progress into a save record, and handles pointer input for
 * selecting, harvesting and dragging. Update sends an occupied, non-Leaf cell either to the
 * construction timer or to production, and production fills harvestableAmount up to
 * storageCapacity while switching the star particle and the "IsStorageFull" animator flag. A drag
 * moves the fruit image under a shared moving parent; on release, a raycast finds the cell under
 * the pointer and GridManager performs the move, merge or swap. Star effects requested while
 * GameManager reports UI active are deferred and then restored through the UI open and close
 * events subscribed in Start. gridCellSaveData is used without a null check, so it must be
 * assigned before production, upgrades, harvests or removal run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;

public class GridCell : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler
{

    public int gridX;
    public int gridY;
    public Vector3 Position;
    public Fruit fruit;
    /// <summary>
    /// Gates Update, the pointer handlers and the particle event handlers; while true, those paths
    /// use fruit without a null check.
    /// </summary>
    public bool isOccupied;
    /// <summary>
    /// Locked cells ignore enter and up events, and a drag released over them is treated as a drop
    /// on nothing.
    /// </summary>
    public bool isLocked;
    public bool canBuy;
    /// <summary>
    /// Carries the Image and Animator that show the fruit; it is moved under another parent during
    /// a drag and then put back.
    /// </summary>
    public GameObject fruitChild;
    public GameObject starParticle;
    public GameObject leafParticle;
    private Vector3 fruitChildStartPos;
    /// <summary>
    /// A cell covered by a 2x2 machine skips production and most pointer handling, and it is
    /// rejected as a drop target.
    /// </summary>
    public bool contains2x2Machine;
    /// <summary>
    /// While true, ProduceFruits keeps the stars off and leaves the full-storage animation unset.
    /// </summary>
    private bool isBeingDragged = false;

    /// <summary>
    /// Save record kept in step with the fruit as timers, capacity, fruit count and occupancy
    /// change.
    /// </summary>
    public GridSaveData gridCellSaveData;
    /// <summary>
    /// Makes the pop sound play once per fill cycle; a harvest that collects fruit clears it again.
    /// </summary>
    private bool playedSound = false;
    /// <summary>
    /// Records whether the stars were playing when a UI opened, so EnableParticleEffects can
    /// restore them.
    /// </summary>
    private bool starsParticleActive = false;
    /// <summary>
    /// Set when a star start is requested while a UI is active, so the effect runs once the UI
    /// closes.
    /// </summary>
    private bool turnOnParticleOnUIClose = false;
    private bool playingStarsParticle = false;
    private int harvestableAmount = 0;

    /// <summary>
    /// Tells a click from a drag in OnPointerUp; OnPointerDown clears it.
    /// </summary>
    private bool wasDragged = false;
    private float fruitConstuctionTimeLeft = 0;
    private bool constructionInProgress = false;

    public GridCell(int x, int y, Vector3 realPos, Fruit fruit)
    {
        gridX = x;
        gridY = y;
        Position = realPos;
        if (fruit != null)
        {
            isOccupied = true;
        }
    }

    public GridCell(int x, int y, Vector3 realPos)
    {
        gridX = x;
        gridY = y;
        Position = realPos;
    }

    public GridCell(int x, int y)
    {
        gridX = x;
        gridY = y;
    }

    /// <summary>
    /// The particles are parented to fruitChild so they follow the fruit image while it is dragged;
    /// all three objects must be assigned before Awake.
    /// </summary>
    public void Awake()
    {
        leafParticle.transform.SetParent(fruitChild.transform);
        starParticle.transform.SetParent(fruitChild.transform);
    }

    private void Start()
    {
        // GameManager.instance must already exist when Start runs.
        GameManager.instance.UIOpenEvent.AddListener(DisableParticleEffects);
        GameManager.instance.UIClosedEvent.AddListener(EnableParticleEffects);
    }

    /// <summary>
    /// With a null fruit, the coordinates and position are still updated, but occupancy is left
    /// unchanged and an error is logged.
    /// </summary>
    public void Set(int x, int y, Vector3 realPos, Fruit fruitToSet)
    {
        gridX = x;
        gridY = y;
        Position = realPos;
        if (fruitToSet != null)
        {
            this.fruit = fruitToSet;
            this.isOccupied = true;
        }
        else
        {
            Debug.LogError("Null fruit");
        }
    }

    public void Set(int x, int y, Vector3 realPos)
    {
        gridX = x;
        gridY = y;
        Position = realPos;
    }

    public void Set(int x, int y)
    {
        gridX = x;
        gridY = y;
    }

    /// <summary>
    /// Restores a saved fruit. A fruit still under construction shows its construction sprite
    /// instead of its own sprite. A full non-Leaf fruit resumes the full animation and the stars.
    /// </summary>
    public void LoadFruitData(Fruit fruit)
    {
        this.fruit = fruit;
        isOccupied = true;

        if (this.fruit.constructionInProgress)
        {
            this.fruit.sprite = FruitSpritesManager.instance.GetFruitConstructionSprite(fruit.type);
            fruitChild.GetComponent<UnityEngine.UI.Image>().sprite = this.fruit.sprite;
            fruitChild.GetComponent<UnityEngine.UI.Image>().preserveAspect = true;
            fruitChild.GetComponent<UnityEngine.UI.Image>().enabled = true;
        }
        else
        {
            SetSprite();
        }

        if (this.fruit.maxCapacity && this.fruit.type != COMMON.FruitType.Leaf)
        {
            fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", true);
            StartStarsParticleEffect();
        }
    }

    /// <summary>
    /// Refreshes sprite, stars and animation from the fruit's state. Stars follow harvestableAmount
    /// &gt;= 1, and a Leaf never shows the full-storage animation.
    /// </summary>
    public void Set(Fruit fruitToSet)
    {
        if (fruitToSet != null)
        {
            this.fruit = fruitToSet;
            this.isOccupied = true;
            SetSprite();

            fruitChild.GetComponent<Animator>().StopPlayback();
            if (fruit.harvestableAmount >= 1)
            {
                StartStarsParticleEffect();
            }
            else
            {
                StopStarsParticleEffect();
            }

            if (this.fruit.type == COMMON.FruitType.Leaf)
            {
                fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", false);
            }
            else if (this.fruit.maxCapacity)
            {
                fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", true);
            }
            else
            {
                fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", false);
            }
        }
        else
        {
            Debug.LogError("Null fruit");
        }
    }

    /// <summary>
    /// Resets the countdown to totalConstructionTime, so Update runs RunConstructionTimer on the
    /// following frames; the save record is not touched here.
    /// </summary>
    public void StartConstruction(Fruit fruit)
    {
        this.fruit = fruit;
        this.fruit.sprite = FruitSpritesManager.instance.GetFruitConstructionSprite(fruit.type);
        fruitChild.GetComponent<UnityEngine.UI.Image>().sprite = this.fruit.sprite;
        fruitChild.GetComponent<UnityEngine.UI.Image>().preserveAspect = true;
        fruitChild.GetComponent<UnityEngine.UI.Image>().enabled = true;
        this.fruit.constructionTimeLeft = fruit.totalConstructionTime;
        fruit.constructionInProgress = true;
        isOccupied = true;
    }

    /// <summary>
    /// Unlocking activates the star object whatever the fruit holds, and on the next frame
    /// ProduceFruits turns it off again for a producing cell with less than one harvestable fruit.
    /// </summary>
    public void SetLocked(bool locked)
    {
        if (locked)
        {
            isLocked = true;
            leafParticle.SetActive(false);
            starParticle.SetActive(false);
        }
        else
        {
            isLocked = false;
            leafParticle.SetActive(true);
            starParticle.SetActive(true);
        }
    }

    public void SetGridCellToCanBuy()
    {
        GetComponent<GridUnlockHandler>().SetGridCellToCanBuy(600);
        
    }

    public void UpdateGroundSprite()
    {
        // The integer Random.Range excludes its maximum, so any index from 0 to Length - 1 can be
        // picked.
        GetComponent<UnityEngine.UI.Image>().sprite = FruitSpritesManager.instance.brownGround[UnityEngine.Random.Range(0, FruitSpritesManager.instance.brownGround.Length)];
        GetComponent<UnityEngine.UI.Image>().enabled = true;
        GetComponent<UnityEngine.UI.Image>().color = Color.white;
    }

    private void SetSprite()
    {
        if (fruitChild == null)
        {
            Debug.LogError("Can't find fruitChild in " + this.name);
            return;
        }
        this.fruitChild.GetComponent<UnityEngine.UI.Image>().sprite = this.fruit.sprite;
        this.fruitChild.GetComponent<UnityEngine.UI.Image>().preserveAspect = true;
        this.fruitChild.GetComponent<UnityEngine.UI.Image>().enabled = true;

    }

    /// <summary>
    /// Only the fruit count is copied into the save record here.
    /// </summary>
    public void Upgrade()
    {
        this.fruit.Upgrade();
        StopStarsParticleEffect();
        SetSprite();
        gridCellSaveData.fruitData.numFruits = fruit.numOfFruits;
     
    }

    /// <summary>
    /// Clearing isOccupied makes Update and the pointer handlers return early before they reach the
    /// now-null fruit.
    /// </summary>
    public void RemoveFruit()
    {
        this.isOccupied = false;
        this.fruitChild.GetComponent<UnityEngine.UI.Image>().enabled = false;
        gridCellSaveData.occupied = false;
        this.fruit = null;
    }

    // Update is called once per frame
    void Update()
    {
        // This check must come before any use of fruit, which is null after RemoveFruit.
        if (!isOccupied)
            return;
        if (fruit.type == COMMON.FruitType.Leaf)
            return;
        if (fruit.constructionInProgress)
        {
            RunConstructionTimer();
        }
        else
        {
            ProduceFruits();
        }

    }

    /// <summary>
    /// Counts down by frame time and saves the remaining time each frame. At zero or below it
    /// clears the construction flags, loads the production sprite for numOfFruits and refreshes the
    /// visuals through Set. If the properties screen is open on this fruit, it also refreshes that
    /// screen.
    /// </summary>
    private void RunConstructionTimer()
    {
        fruit.constructionTimeLeft -= Time.deltaTime;
        gridCellSaveData.fruitData.constructionTimeLeft = fruit.constructionTimeLeft;
        if (fruit.constructionTimeLeft <= 0)
        {
            gridCellSaveData.fruitData.underConstruction = false;
            fruit.constructionInProgress = false;
            fruit.sprite = FruitSpritesManager.instance.GetFruitSprite(fruit.type, fruit.numOfFruits);
            Set(fruit);

            if (UIManager._instance.fruitPropertiesScreen.isScreenOn && GameManager.instance.IsCurrentlySelected(fruit))
            {
                GameManager.instance.ShowFruitInformation(fruit, (int)fruit.harvestableAmount);
            }

        }
    }

    /// <summary>
    /// Completes construction at once with the same steps as the timer running out, but the
    /// properties screen is not refreshed and constructionTimeLeft is left as it was.
    /// </summary>
    public void FinishConstruction()
    {
        gridCellSaveData.fruitData.underConstruction = false;
        this.fruit.constructionInProgress = false;
        this.fruit.sprite = FruitSpritesManager.instance.GetFruitSprite(fruit.type, fruit.numOfFruits);
        Set(fruit);
    }

    /// <summary>
    /// Keeps the stars in step with the harvest every frame, then advances production unless
    /// storage is full. timeToMaxCapacity counts down from productionRate * storageCapacity, so the
    /// harvest is the elapsed time divided by productionRate. For example, with rate 10, capacity 5
    /// and 30 left, the harvest is (50 - 30) / 10 = 2.
    /// </summary>
    private void ProduceFruits()
    {
        if (contains2x2Machine) return;

        if (fruit.harvestableAmount >= 1 && !isBeingDragged)
        {
            if (!starParticle.activeSelf)
            {
                StartStarsParticleEffect();
            }
        }
        else
        {
            if (starParticle.activeSelf)
            {
                StopStarsParticleEffect();
            }
        }

        // The particle count grows with the fill ratio and reaches 15 when harvestableAmount
        // equals storageCapacity.
        if (starParticle.activeSelf)
        {
            var main = starParticle.GetComponent<ParticleSystem>().main;
            main.maxParticles = (int)(fruit.harvestableAmount / fruit.storageCapacity * 15);
        }

        // A full cell stops counting down until a harvest clears maxCapacity.
        if (fruit.maxCapacity)
            return;
            

        fruit.timeToMaxCapacity -= Time.deltaTime;
        fruit.harvestableAmount = (fruit.productionRate * fruit.storageCapacity - fruit.timeToMaxCapacity) / fruit.productionRate;
        gridCellSaveData.fruitData.timeToMaxCapacity = fruit.timeToMaxCapacity;
        gridCellSaveData.fruitData.harvestableAmount = fruit.harvestableAmount;

        // The pop sound plays only on the first frame the harvest reaches one fruit in this fill
        // cycle.
        if (fruit.harvestableAmount >= 1 && !isBeingDragged)
        {
            StartStarsParticleEffect();
            if (!playedSound)
            {
                SoundManager._instance.PlayGroundFruitClip(SoundManager._instance.pop3);
                playedSound = true;
            }
        }



        // The last frame can push timeToMaxCapacity below zero and the harvest just past capacity.
        // Both values are clamped before the save record is updated, so the saved state is exactly
        // full.
        if (fruit.harvestableAmount >= fruit.storageCapacity)
        {
            fruit.maxCapacity = true;
            gridCellSaveData.fruitData.maxCapacity = true;
            fruit.timeToMaxCapacity = 0;
            fruit.harvestableAmount = fruit.storageCapacity;
     
            gridCellSaveData.fruitData.timeToMaxCapacity = fruit.timeToMaxCapacity;
            gridCellSaveData.fruitData.harvestableAmount = fruit.harvestableAmount;
            if (!isBeingDragged)
            {
                fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", true);
            }
        }
    }

    /// <summary>
    /// Stops the stars while a UI is open and remembers whether they were playing.
    /// </summary>
    private void DisableParticleEffects()
    {
        if (!isOccupied)
            return;

        if (starParticle.GetComponent<ParticleSystem>().isPlaying)
        {
            starsParticleActive = true;
            StopStarsParticleEffect();
        }
        else
        {
            starsParticleActive = false;
        }
    }

    /// <summary>
    /// A deferred start request takes priority; otherwise the stars come back only if they were
    /// playing when the UI opened.
    /// </summary>
    private void EnableParticleEffects()
    {
        if (!isOccupied)
            return;

        if (turnOnParticleOnUIClose)
        {
            turnOnParticleOnUIClose = false;
            StartStarsParticleEffect();
        }
        else if (starsParticleActive)
        {
            StartStarsParticleEffect();
        }
    }

    /// <summary>
    /// While a UI is active, the request is only recorded and the stars stay hidden.
    /// </summary>
    private void StartStarsParticleEffect()
    {
        if (GameManager.instance.UIActive)
        {
            turnOnParticleOnUIClose = true;
            return;
        }
        turnOnParticleOnUIClose = false;
        starParticle.SetActive(true);
        starParticle.GetComponent<ParticleSystem>().Play();
    }

    private void StopStarsParticleEffect()
    {
        starParticle.SetActive(false);
    }

    /// <summary>
    /// Harvesting happens when a dragged basket passes over an occupied, unlocked cell.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isLocked)
            return;

        if (!isOccupied)
            return;

        if (!GameManager.instance.isDraggingBasket)
            return;

        StoreFruitsToStorage();
    }

    /// <summary>
    /// The count from CollectAvailableFruits is multiplied by HarvestMultiplier before it goes to
    /// storage and to the spawned visuals; with 3 collected and a multiplier of 2, 6 are added. The
    /// saved full flag is cleared even when nothing was collected.
    /// </summary>
    public void StoreFruitsToStorage()
    {
        int collectedFruits = fruit.CollectAvailableFruits();
        gridCellSaveData.fruitData.maxCapacity = false;
        if (collectedFruits > 0)
        {
            playedSound = false;
            GameManager.instance.UpdateStorage(fruit.type, collectedFruits * COMMON.HarvestMultiplier);
            leafParticle.GetComponent<ParticleSystem>().Play();
            StopStarsParticleEffect();
            GameManager.instance.TestInstantiate(collectedFruits * COMMON.HarvestMultiplier, (Vector2)transform.position, fruit.type);
            if (COMMON.HarvestMultiplier == 2)
            {
                Show2xOnCollectFruit();
            }
            fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", false);
        }
    }

    private void Show2xOnCollectFruit()
    {
        GameManager.instance.Show2xOnCollect(transform);
    }

    /// <summary>
    /// Uses the same storage arithmetic as StoreFruitsToStorage, but plays no effects and does not
    /// reset the sound or the animator flag.
    /// </summary>
    public void StoreFruitsToStorageWithoutParticles()
    {
        int collectedFruits = fruit.CollectAvailableFruits();
        gridCellSaveData.fruitData.maxCapacity = false;
        if (collectedFruits > 0)
        {
            GameManager.instance.UpdateStorage(fruit.type, collectedFruits * COMMON.HarvestMultiplier);
            StopStarsParticleEffect();
        }
    }

    /// <summary>
    /// Only a release without a drag opens the information panel and records this cell as the
    /// current selection. A cell under construction shows construction details instead.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (contains2x2Machine)
            return;

        if (isLocked)
            return;

        if (!isOccupied)
            return;

        if (!wasDragged)
        {

            if (fruit.constructionInProgress)
            {
                GameManager.instance.ShowConstructionInformation(fruit);
            }
            else
            {
                GameManager.instance.ShowFruitInformation(fruit, (int)fruit.harvestableAmount);
            }

            GridManager.instance.currentlySelectedFruitCell = this;
        }
    }

    /// <summary>
    /// Each press starts as a click until OnBeginDrag marks it as a drag.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (contains2x2Machine)
            return;
        wasDragged = false;
        isBeingDragged = false;
    }

    /// <summary>
    /// Moving fruitChild under the shared moving parent lets it draw above the other cells. The
    /// full animation and the stars are switched off for the whole drag.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (contains2x2Machine)
            return;

        if (!isOccupied)
            return;

        isBeingDragged = true;
        fruitChild.GetComponent<Animator>().StopPlayback();
        fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", false);
        StopStarsParticleEffect();
        wasDragged = true;
        fruitChild.transform.SetParent(GridManager.instance.movingFruitParent.transform);
        GridManager.instance.HighlightFruits(fruit);
        SoundManager._instance.PlayGroundFruitClip(SoundManager._instance.groundFruitStartDragClip);
    }

    /// <summary>
    /// A z of 10 gives ScreenToWorldPoint a distance from the camera. The pointer is read from
    /// Input.mousePosition rather than from eventData.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (contains2x2Machine)
            return;

        if (!isOccupied)
            return;

        Vector3 vector = Input.mousePosition;
        vector.z = 10f;

        fruitChild.transform.position = Camera.main.ScreenToWorldPoint(vector);
    }

    /// <summary>
    /// Highlights and the drag flag are reset before any early return, so they are restored even
    /// for 2x2 or empty cells. fruitChild is put back under this cell and centred before the
    /// occupancy check.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        
        GridManager.instance.HighlightAllCells();
        isBeingDragged = false;
        if (contains2x2Machine)
            return;

        fruitChild.transform.SetParent(transform);
        fruitChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        if (!isOccupied)
            return;

        // Every UI object under the pointer is hit; the last one whose name contains "GridCell"
        // becomes the target.
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = Input.mousePosition;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, raycastResults);

        bool contains = false;
        GameObject resultGrid = null;
        foreach (RaycastResult r in raycastResults)
        {
            if (r.gameObject.name.Contains("GridCell"))
            {
                contains = true;
                resultGrid = r.gameObject;
                Debug.Log(r.gameObject.name);
            }
        }

        if (contains)
        {
            // Releasing over the same cell, a 2x2 cell or a locked cell counts as dropping on
            // nothing.
            if (resultGrid.GetComponent<GridCell>().contains2x2Machine || resultGrid.GetComponent<GridCell>() == this)
            {
                contains = false;
            }

            if (resultGrid.GetComponent<GridCell>().isLocked)
            {
                contains = false;
            }
        }

        if (contains)
        {
            // Moving to an empty cell hands the fruit to the target and then clears this cell, so
            // the star and animation restore below is skipped.
            if (GridManager.instance.isEmptyAndUnlocked(resultGrid.GetComponent<GridCell>()))
            {
                fruitChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                GridManager.instance.PlaceFruit(this, resultGrid.GetComponent<GridCell>(), fruit);
                GridManager.instance.FindAvailableGridCells2x2();
                RemoveFruit();
                StopStarsParticleEffect();
                
            }
            else if (fruit.type == COMMON.FruitType.Leaf && fruit.numOfFruits >= 1)
            {
                GridManager.instance.MergeSeeds(this, resultGrid.GetComponent<GridCell>());
                GridManager.instance.FindAvailableGridCells2x2();
            }
            else if(GridManager.instance.isMergePossible(this, resultGrid.GetComponent<GridCell>()))
            {
                GridManager.instance.MergeFruits(this, resultGrid.GetComponent<GridCell>());
                GridManager.instance.FindAvailableGridCells2x2();
                SoundManager._instance.PlayGroundFruitClip(UnityEngine.Random.Range(0, 2) == 0 ? SoundManager._instance.pop1 : SoundManager._instance.pop2);
            }
            else
            {
                fruitChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                GridManager.instance.SwapFruits(this, resultGrid.GetComponent<GridCell>());
                SoundManager._instance.PlayGroundFruitClip(UnityEngine.Random.Range(0, 2) == 0 ? SoundManager._instance.pop1 : SoundManager._instance.pop2);
            }
        }
        else
        {
            fruitChild.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        // After a merge, a swap or a drop on nothing, this cell re-shows the stars and full
        // animation that OnBeginDrag turned off, based on the fruit it now holds.
        if (isOccupied)
        {
            if (fruit.harvestableAmount >= 1)
            {
                StartStarsParticleEffect();
            }
            if (fruit.maxCapacity)
            {
                fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", true);
            }
            else
            {
                fruitChild.GetComponent<Animator>().SetBool("IsStorageFull", false);
            }
        }




    }

    public void Save()
    {
       
    }

}
