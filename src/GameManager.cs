/*
 * Keeps the player's economy: coins, level and points, fruit and juice storage, and the two
 * boosters. None of these values are held here; each access reads or writes
 * GridManager.instance.savedGameData through SaveData, and writes also refresh the matching text.
 * Buy, sell and shop handlers check coins or space, then call GridManager and UIManager and may
 * advance the tutorial. Effects are instantiated from a prefab and moved by coroutines, and Update
 * counts the boosters down each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Coins, level, storage and boosters of the game, the buy handlers and the plot and shop panels.
/// Coins, level and storage live in GridManager's saved game data, so every change is saved.
/// </summary>
public class GameManager : MonoBehaviour
{
    [System.Serializable]
    public class ShopUnlock
    {
        public int levelRequired;
        public Button buyButton;
    }

    /// <summary>
    /// Set in Awake; other scripts reach this manager through it.
    /// </summary>
    public static GameManager instance;

    public int startCoins;

    public bool isDraggingBasket;
    /// <summary>
    /// Set and cleared together with the UI open and closed events.
    /// </summary>
    public bool UIActive;

    /// <summary>
    /// Invoked after every change to fruit or juice storage.
    /// </summary>
    public UnityEvent fruitsUpdatedEvent = new UnityEvent();
    public UnityEvent UIOpenEvent = new UnityEvent();
    public UnityEvent UIClosedEvent = new UnityEvent();

    /// <summary>
    /// Set by ShowShopInformation; UpdateShopPropertiesUI reads it, so it must be set before that
    /// is called.
    /// </summary>
    public Shop currentlySelectedShop;

    public GameObject peopleDemandsAreaScrollView;
    public GameObject basketImage;

    public Text coinsText;
    public Text levelText;
    public Text levelPointsText;

    public Text[] storageFruitTexts;
    public Text[] storageJuiceTexts;

    public Text fruitNameText;
    public Text fruitInfoText;
    public Image fruitImage;

    public ShopUnlock[] shopUnlocks;

    public GameObject effectPrefab;
    public Transform effectsParent;
    /// <summary>
    /// Seconds an effect takes to cross from its start to its target.
    /// </summary>
    public float effectFlightTime;

    /// <summary>
    /// Booster lengths in seconds, used when a booster is started from its panel.
    /// </summary>
    public float doubleHarvestDuration;
    public float doubleSeedsDuration;

    /// <summary>
    /// Sets the static instance and resets the static booster values.
    /// </summary>
    void Awake()
    {
        instance = this;
        // The boosters are static and outlive a scene reload: a scene starts with them off, and
        // only the save or the purchase flags turn them on.
        COMMON.HarvestMultiplier = 1;
        COMMON.startLevelOfFruits = 0;
    }

    /// <summary>
    /// Every property below reads through GridManager.instance, whose saved data must exist before
    /// any of them is used.
    /// </summary>
    SavedGameData SaveData
    {
        get { return GridManager.instance.savedGameData; }
    }

    public int totalCoins
    {
        get { return SaveData.totalAvailableCoins; }
    }

    public int currentLevelOfGame
    {
        get { return SaveData.currentLevelNumber; }
    }

    /// <summary>
    /// Returns the save data's array itself, so changing an element writes straight into the saved
    /// game.
    /// </summary>
    public int[] totalFruitsAvailable
    {
        get { return SaveData.totalFruitsInStorage; }
        set { SaveData.totalFruitsInStorage = value; }
    }

    /// <summary>
    /// Indexed by ShopType - 1: Orange, Blackcurrant, Pomegranate.
    /// </summary>
    public int[] totalJuiceAvailable
    {
        get { return SaveData.totalJuiceAvailable; }
        set { SaveData.totalJuiceAvailable = value; }
    }

    /// <summary>
    /// Orange has ShopType value 1, so its juice count is at index 0.
    /// </summary>
    public int totalOrangeJuiceAvailable
    {
        get { return totalJuiceAvailable[(int)COMMON.ShopType.Orange - 1]; }
    }

    public int totalBlackcurrantJuiceAvailable
    {
        get { return totalJuiceAvailable[(int)COMMON.ShopType.Blackcurrant - 1]; }
    }

    public int totalPomegranateJuiceAvailable
    {
        get { return totalJuiceAvailable[(int)COMMON.ShopType.Pomegranate - 1]; }
    }

    #region Coins and level
    /// <summary>
    /// Stores the value as given, with no range check, and shows it.
    /// </summary>
    public void SetCoins(int coins)
    {
        SaveData.totalAvailableCoins = coins;
        coinsText.text = coins.ToString();
    }

    /// <summary>
    /// Adds to the current total and plays the money clip.
    /// </summary>
    public void GetCoins(int coins)
    {
        SetCoins(totalCoins + coins);
        SoundManager._instance.PlayACoinSoundClip(SoundManager._instance.moneyClip);
    }

    public void SetLevelAndPoints(int level, int points)
    {
        SaveData.currentLevelNumber = level;
        SaveData.currentLevelPoints = points;
        levelText.text = level.ToString();
        // Shows the points out of the next requirement, for example 4 points toward 9 reads 4/9.
        levelPointsText.text = points + "/" + FruitProductionData.instance.GetPointsRequiredToLevelUp(level);
    }

    /// <summary>
    /// Points past the requirement carry over to the next level; a requirement of 0 means there
    /// is no further level.
    /// </summary>
    public void AddPointsToLevel(int points)
    {
        // Worked example: level 0 with 2 points, gaining 5, with requirements 3 then 6: 7 >= 3
        // leaves 4 points at level 1; 4 < 6 stops there.
        int level = currentLevelOfGame;
        int levelPoints = SaveData.currentLevelPoints + points;
        int required = FruitProductionData.instance.GetPointsRequiredToLevelUp(level);
        while (required > 0 && levelPoints >= required)
        {
            levelPoints -= required;
            level++;
            required = FruitProductionData.instance.GetPointsRequiredToLevelUp(level);
        }

        bool levelledUp = level != currentLevelOfGame;
        SetLevelAndPoints(level, levelPoints);
        if (levelledUp)
        {
            // Only on a level-up: unlocks each locked buy button whose type value minus 1 is at
            // most the new level, so at level 2 types 1 to 3 are unlocked.
            for (int i = 0; i < LoadingScript.instance.buyFruitsParent.childCount; i++)
            {
                FruitData fruitData = LoadingScript.instance.buyFruitsParent.GetChild(i).GetComponent<FruitData>();
                if (fruitData.isLocked && (int)fruitData.type - 1 <= level)
                    fruitData.SetLocked(false);
            }
            CheckIfCanUnlockShops();
        }
    }

    /// <summary>
    /// Each shop's buy button is interactable from its required level on.
    /// </summary>
    public void CheckIfCanUnlockShops()
    {
        foreach (ShopUnlock shopUnlock in shopUnlocks)
        {
            shopUnlock.buyButton.interactable = currentLevelOfGame >= shopUnlock.levelRequired;
        }
    }
    #endregion

    #region Storage
    public void UpdateStorage(COMMON.FruitType type, int numFruits)
    {
        // Adds to the slot at type - 1; a negative count removes.
        totalFruitsAvailable[(int)type - 1] += numFruits;
        fruitsUpdatedEvent.Invoke();

        // Storing fruit completes tutorial step 1 when that step is showing.
        if (IsTutorialAtStep(1))
        {
            TutorialManager._instance.Step1CompleteMoveToStep2();
        }
    }

    public void GiveFruits(int numFruits, COMMON.FruitType type)
    {
        // Subtracts with no check here; juice making checks first through CheckIfCanMakeJuice.
        totalFruitsAvailable[(int)type - 1] -= numFruits;
        fruitsUpdatedEvent.Invoke();
    }

    public bool CheckIfCanMakeJuice(Shop shop)
    {
        return totalFruitsAvailable[(int)FruitTypeForShop(shop.shopType) - 1] >= shop.numFruitsRequiredToMakeJuice;
    }

    public void DecrementFruits(int numFruits, COMMON.ShopType shopType)
    {
        GiveFruits(numFruits, FruitTypeForShop(shopType));
    }

    public void StoreJuice(COMMON.ShopType shopType, int quantity)
    {
        totalJuiceAvailable[(int)shopType - 1] += quantity;
        fruitsUpdatedEvent.Invoke();
    }

    /// <summary>
    /// A juice shop uses the fruit of its own name.
    /// </summary>
    COMMON.FruitType FruitTypeForShop(COMMON.ShopType shopType)
    {
        // Enum.Parse looks up the fruit with the shop's name and throws if no FruitType has that
        // name.
        return (COMMON.FruitType)System.Enum.Parse(typeof(COMMON.FruitType), shopType.ToString());
    }

    /// <summary>
    /// Writes one text per label; the save arrays must be at least as long as the label arrays.
    /// </summary>
    public void UpdateStorageUI()
    {
        for (int i = 0; i < storageFruitTexts.Length; i++)
            storageFruitTexts[i].text = totalFruitsAvailable[i].ToString();

        for (int i = 0; i < storageJuiceTexts.Length; i++)
            storageJuiceTexts[i].text = totalJuiceAvailable[i].ToString();
    }
    #endregion

    #region Buying
    /// <summary>
    /// Checks in order: locked, coins, then grid space. Coins are taken only when all pass, before
    /// the fruit is placed.
    /// </summary>
    public void OnSelectFruit(Button button)
    {
        FruitData fruitData = button.GetComponent<FruitData>();
        if (fruitData.isLocked)
            return;

        if (totalCoins < fruitData.coinsRequiredToBuy)
        {
            UIManager._instance.ShowNotEnoughCoinsPopup();
            return;
        }

        if (!GridManager.instance.IsEnoughSpaceAvailable())
        {
            UIManager._instance.ShowNotEnoughSpacePopup();
            return;
        }

        SetCoins(totalCoins - fruitData.coinsRequiredToBuy);
        GridManager.instance.InstantiateFruitOnGrid(fruitData.type);

        if (IsTutorialAtStep(5))
        {
            TutorialManager._instance.Step5CompleteMoveToStep6();
        }
    }

    public void BuyOrangeShop()
    {
        BuyShop(COMMON.ShopType.Orange);
    }

    public void BuyBlackcurrantShop()
    {
        BuyShop(COMMON.ShopType.Blackcurrant);
    }

    public void BuyPomegranateShop()
    {
        BuyShop(COMMON.ShopType.Pomegranate);
    }

    /// <summary>
    /// Places a 2x2 shop and closes the shop purchase screen on success; on failure it shows the
    /// no-space popup instead.
    /// </summary>
    void BuyShop(COMMON.ShopType type)
    {
        if (!GridManager.instance.PlaceShop2x2(type))
        {
            UIManager._instance.ShowNotEnoughSpacePopup();
            return;
        }
        UIManager._instance.ToggleShopsPurchaseScreen();
    }

    /// <summary>
    /// Each tutorial step shows its own background child, so the active child tells the step.
    /// </summary>
    bool IsTutorialAtStep(int step)
    {
        // Step n counts as current when the tutorial is on and background child n is active.
        return TutorialManager._instance.isTutorialOn &&
            UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(step).gameObject.activeSelf;
    }
    #endregion

    #region Panels
    public void ShowFruitInformation(Fruit fruit, int harvestable)
    {
        FillFruitPanel(fruit, UIManager._instance.fruitPropertiesPanelNormal, false);
        // For example, 2 harvestable of a capacity of 10 at rate 4 reads "2/10 ready, one every 4
        // s".
        fruitInfoText.text = harvestable + "/" + fruit.storageCapacity + " ready, one every " + fruit.productionRate + " s";
        UIManager._instance.SetFruitPropertiesScreen(true);
    }

    public void ShowConstructionInformation(Fruit fruit)
    {
        FillFruitPanel(fruit, UIManager._instance.fruitPropertiesPanelBig, true);
        fruitInfoText.text = "Building: " + CommonFunctions.instance.ConvertTimeToMinutesAndSeconds(fruit.constructionTimeLeft);
        UIManager._instance.SetFruitPropertiesScreen(true);
    }

    void FillFruitPanel(Fruit fruit, Sprite panelSprite, bool underConstruction)
    {
        // The accelerate button shows only for plots under construction.
        UIManager._instance.fruitPropertiesScreen.screen.GetComponent<Image>().sprite = panelSprite;
        UIManager._instance.fruitPropertiesScreen.accelerateProductionBtn.SetActive(underConstruction);
        fruitNameText.text = fruit.type + " " + fruit.numOfFruits;
        fruitImage.sprite = fruit.sprite;
    }

    public bool IsCurrentlySelected(Fruit fruit)
    {
        return GridManager.instance.currentlySelectedFruitCell != null && GridManager.instance.currentlySelectedFruitCell.fruit == fruit;
    }

    public void OnAccelerateProduction()
    {
        GridCell cell = GridManager.instance.currentlySelectedFruitCell;
        // Finishes construction at once, then refreshes the panel with the normal harvest view.
        cell.FinishConstruction();
        ShowFruitInformation(cell.fruit, (int)cell.fruit.harvestableAmount);
    }

    public void OnSellButton()
    {
        Fruit fruit = GridManager.instance.currentlySelectedFruitCell.fruit;
        UIManager._instance.sellScreen.descriptionText.GetComponent<Text>().text =
            "Sell " + fruit.type + " for " + FruitProductionData.instance.GetSellPrice(fruit) + " coins?";
        UIManager._instance.ToggleSellScreen();
    }

    public void OnConfirmSell()
    {
        // Pays the sell price, empties the cell, then closes the sell screen and the plot panel.
        GridCell cell = GridManager.instance.currentlySelectedFruitCell;
        GetCoins(FruitProductionData.instance.GetSellPrice(cell.fruit));
        GridManager.instance.ClearGridCell(cell);
        UIManager._instance.ToggleSellScreen();
        UIManager._instance.SetFruitPropertiesScreen(false);
    }

    public void ShowShopInformation(Shop shop, bool isProducing)
    {
        currentlySelectedShop = shop;
        UpdateShopPropertiesUI();
        // Opens the screen only when it is off, since the toggle would otherwise close it.
        if (!UIManager._instance.shopPropertiesScreen.isScreenOn)
        {
            UIManager._instance.ToggleShopPropertiesScreen();
        }
    }

    public void UpdateShopPropertiesUI()
    {
        Shop shop = currentlySelectedShop;
        ShopPropertiesScreen screen = UIManager._instance.shopPropertiesScreen;
        screen.shopNameText.text = shop.shopType + " juice";
        screen.shopImage.sprite = FruitSpritesManager.instance.GetShopSprite(shop.shopType);
        screen.fruitTypeRequiredImage.sprite = FruitSpritesManager.instance.GetFruitSpriteForJuiceShop(shop.shopType);
        screen.numFruitsRequiredText.text = FruitProductionData.instance.GetNumFruitsForShop(shop.shopType).ToString();

        // The three panels exclude one another: construction wins, then producing or not
        // producing.
        screen.underConstructionPanel.SetActive(shop.constructionInProgress);
        screen.producingJuicePanel.SetActive(!shop.constructionInProgress && shop.isProducing);
        screen.notProducingJuicePanel.SetActive(!shop.constructionInProgress && !shop.isProducing);
        screen.timeLeftText.text = CommonFunctions.instance.ConvertTimeToMinutesAndSeconds(shop.timeLeftForProduction);
    }

    public void InvokeUIOpenEvent()
    {
        UIActive = true;
        UIOpenEvent.Invoke();
    }

    public void InvokeUIClosedEvent()
    {
        UIActive = false;
        UIClosedEvent.Invoke();
    }
    #endregion

    #region Effects
    public void TestInstantiate(int numFruits, Vector3 position, COMMON.FruitType type)
    {
        Fly(FruitSpritesManager.instance.GetFruitSprite(type, 0), position, UIManager._instance.mainGameplayScreen.storageBtn.transform.position, numFruits);
    }

    public void TestInstantiateCoins(int numCoins, Vector3 position)
    {
        Fly(FruitSpritesManager.instance.nullSprite, position, UIManager._instance.mainGameplayScreen.coinsDestinationPos.transform.position, numCoins);
    }

    public void InstantiateJuice(int quantity, Vector3 position, COMMON.ShopType shopType)
    {
        Fly(FruitSpritesManager.instance.GetJuiceSprite(shopType), position, UIManager._instance.mainGameplayScreen.storageBtn.transform.position, quantity);
    }

    public void Show2xOnCollect(Transform cell)
    {
        Fly(FruitSpritesManager.instance.harvest2xSprite, cell.position, cell.position + new Vector3(0, 50), 1);
    }

    void Fly(Sprite sprite, Vector3 from, Vector3 to, int count)
    {
        // Spawns count effects staggered by 0.1 seconds each: a count of 3 starts at 0, 0.1 and
        // 0.2 seconds; a count of 0 spawns none.
        for (int i = 0; i < count; i++)
        {
            GameObject effect = Instantiate(effectPrefab, effectsParent);
            effect.GetComponent<Image>().sprite = sprite;
            effect.transform.position = from;
            StartCoroutine(FlyEffect(effect.transform, from, to, i * 0.1f));
        }
    }

    IEnumerator FlyEffect(Transform effect, Vector3 from, Vector3 to, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Moves in a straight line by elapsed fraction, which stays below 1, then destroys the
        // effect.
        for (float t = 0; t < effectFlightTime; t += Time.deltaTime)
        {
            effect.position = from + (to - from) * (t / effectFlightTime);
            yield return null;
        }
        Destroy(effect.gameObject);
    }
    #endregion

    #region Boosters
    public void StartDoubleHarvest()
    {
        ResumeDoubleHarvest(doubleHarvestDuration);
        UIManager._instance.ToggleDoubleHarvestScreen();
    }

    public void StartDoubleSeeds()
    {
        Resume2xFruits(doubleSeedsDuration);
        UIManager._instance.ToggleXSeedsPanelScreen();
    }

    public void ResumeDoubleHarvest(float timeLeft)
    {
        SaveData.doubleHarvestOn = true;
        SaveData.doubleHarvestTimeLeft = timeLeft;
        SetDoubleHarvest(true);
    }

    public void Resume2xFruits(float timeLeft)
    {
        SaveData.fruits2xOn = true;
        SaveData.fruits2xTimeLeft = timeLeft;
        SetDoubleSeeds(true);
    }

    public void PermanentDoubleHarvest()
    {
        SetDoubleHarvest(true);
    }

    public void PermanentDoubleSeeds()
    {
        SetDoubleSeeds(true);
    }

    void SetDoubleHarvest(bool on)
    {
        // Sets the static harvest multiplier and the basket sprite; the timer's visibility follows
        // the saved flag, so a permanent booster with no timer running keeps it hidden.
        COMMON.HarvestMultiplier = on ? 2 : 1;
        basketImage.GetComponent<Image>().sprite = on ? FruitSpritesManager.instance.doubleHarvestBaskedsprite : FruitSpritesManager.instance.normalBasketSprite;
        UIManager._instance.mainGameplayScreen.xFruitsTimerGameobject.SetActive(SaveData.doubleHarvestOn);
    }

    void SetDoubleSeeds(bool on)
    {
        // With seeds doubled, new fruits start at level 1 instead of 0.
        COMMON.startLevelOfFruits = on ? 1 : 0;
        UIManager._instance.mainGameplayScreen.doubleSeedsGameobject.SetActive(SaveData.fruits2xOn);
    }

    /// <summary>
    /// Counts the timed boosters down in the save data; at the end the effect is undone unless it
    /// was bought for good.
    /// </summary>
    void Update()
    {
        // When a timer has just run out, the effect stays on only if its permanent purchase is
        // stored as "Yes".
        if (CountDown(ref SaveData.doubleHarvestOn, ref SaveData.doubleHarvestTimeLeft, UIManager._instance.mainGameplayScreen.xFruitsTimerGameobject))
            SetDoubleHarvest(PlayerPrefs.GetString("PermanentDoubleHarvest") == "Yes");

        if (CountDown(ref SaveData.fruits2xOn, ref SaveData.fruits2xTimeLeft, UIManager._instance.mainGameplayScreen.doubleSeedsGameobject))
            SetDoubleSeeds(PlayerPrefs.GetString("PermanentDoubleSeeds") == "Yes");
    }

    /// <summary>
    /// Shows a running booster's time left on its timer's child 0; true when it has just run out.
    /// </summary>
    bool CountDown(ref bool on, ref float timeLeft, GameObject timer)
    {
        if (!on)
            return false;

        // Example: 0.01 seconds left and a 0.02-second frame leaves -0.01, turns the booster off
        // and returns true once; later frames return false at the first check.
        timeLeft -= Time.deltaTime;
        timer.transform.GetChild(0).GetComponent<Text>().text = CommonFunctions.instance.ConvertTimeToMinutesAndSeconds(timeLeft);
        on = timeLeft > 0;
        return !on;
    }
    #endregion
}
