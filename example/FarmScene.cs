/*
 * Builds the whole farm scene in one static Build call, in code rather than from a scene file. It
 * first creates the manager objects and fills their serialized values: the per-type production
 * tables, placeholder sprites named after what they show, and customer settings. It then lays out
 * the canvas: a 20 by 8 grid of cells, a 19 by 7 layer of 2x2 shop spots over it, the customer
 * strip, the main screen, the panels and popups, and the tutorial. Buttons and toggles are wired
 * by method name through persistent listeners. Other code finds several children by index, so the
 * order in which the helpers add children is part of the contract.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part that the game's scene file would do: creates the scene's objects, prefabs,
/// placeholder sprites and serialized values, and wires the buttons.
/// </summary>
public static class FarmScene
{
    /// <summary>
    /// Grid size in cells; Build and BuildGridCell derive every cell's column and row from these.
    /// </summary>
    public const int Columns = 20;
    public const int Rows = 8;
    /// <summary>
    /// Side of one grid cell in canvas units; a 2x2 spot is twice this wide and tall.
    /// </summary>
    public const float CellSize = 64;
    /// <summary>
    /// Number of levels for each ordinary fruit; it sizes the per-level tables and the sprite array
    /// of that type.
    /// </summary>
    const int FruitLevels = 5;
    /// <summary>
    /// Number of levels for the Leaf type, which is shorter than the ordinary fruit tables.
    /// </summary>
    const int LeafLevels = 3;

    /// <summary>
    /// Indexed by ShopType - 1, the same order used for the storage juice labels, the requirement
    /// texts and the juice rows in OrderRows.
    /// </summary>
    static readonly string[] juiceNames = { "Orange juice", "Blackcurrant juice", "Pomegranate juice" };

    /// <summary>
    /// Creates the data managers first, then the manager components, then the UI tree, and stores
    /// each created object in the field that reads it.
    /// </summary>
    public static void Build()
    {
        // The canvas and every centred panel (x 640, y 360) assume this 1280 by 720 screen.
        Screen.width = 1280;
        Screen.height = 720;

        FruitProductionData productionData = Manager<FruitProductionData>("FruitProductionData");
        productionData.allFruitData = new FruitProductionData.AllFruitData();
        // One entry per type value from 1 to Leaf, stored at index type - 1, so the loop starts at
        // 1 and writes to i - 1.
        productionData.allFruitData.fruitData = new FruitProductionData.FruitProductionDatum[(int)COMMON.FruitType.Leaf];
        for (int i = 1; i <= (int)COMMON.FruitType.Leaf; i++)
        {
            bool leaf = i == (int)COMMON.FruitType.Leaf;
            int levels = leaf ? LeafLevels : FruitLevels;
            FruitProductionData.FruitProductionDatum datum = new FruitProductionData.FruitProductionDatum();
            datum.type = (COMMON.FruitType)i;
            datum.productionRateInSeconds = new int[levels];
            datum.levelBasedStorage = new int[levels];
            datum.sellPriceData = new int[levels];
            for (int level = 0; level < levels; level++)
            {
                // A Leaf never produces: it is merged into seedlings.
                datum.productionRateInSeconds[level] = leaf ? 1 : 2 + i;
                datum.levelBasedStorage[level] = leaf ? 0 : 5 * (level + 1);
                datum.sellPriceData[level] = 5 * i * (level + 1);
            }
            // For type value 2 this gives a buy price of 20 and a construction time of 10; a Leaf
            // needs no construction.
            datum.buyPrice = 10 * i;
            datum.constructionTime = leaf ? 0 : 5 * i;
            productionData.allFruitData.fruitData[i - 1] = datum;
        }
        // Each juice shop needs five fruits per juice; the requirements panel below reads these
        // back through GetNumFruitsForShop.
        productionData.orangeShopFruitsRequired = 5;
        productionData.blackcurrantShopFruitsRequired = 5;
        productionData.pomegranateShopFruitsRequired = 5;
        // Twenty level requirements of 3 * (level + 1): level 0 needs 3 points and level 19 needs
        // 60.
        productionData.LevelUpPointsRequired = new int[20];
        for (int level = 0; level < 20; level++)
            productionData.LevelUpPointsRequired[level] = 3 * (level + 1);

        FruitSpritesManager sprites = Manager<FruitSpritesManager>("FruitSpritesManager");
        // Same indexing as the production table: entry type - 1, with as many sprites as that type
        // has levels.
        sprites.fruitSprites.allFruits = new FruitSpritesManager.FruitSprite[(int)COMMON.FruitType.Leaf];
        for (int i = 1; i <= (int)COMMON.FruitType.Leaf; i++)
        {
            COMMON.FruitType type = (COMMON.FruitType)i;
            FruitSpritesManager.FruitSprite fruitSprite = new FruitSpritesManager.FruitSprite();
            fruitSprite.type = type;
            fruitSprite.Sprites = new Sprite[type == COMMON.FruitType.Leaf ? LeafLevels : FruitLevels];
            for (int level = 0; level < fruitSprite.Sprites.Length; level++)
                fruitSprite.Sprites[level] = new Sprite(type + " " + level);
            fruitSprite.constructionSprite = new Sprite(type + " seedling");
            sprites.fruitSprites.allFruits[i - 1] = fruitSprite;
        }
        // The coin picture doubles as the null sprite; GameManager flies this sprite for coin
        // effects.
        sprites.nullSprite = new Sprite("coin");
        sprites.brownGround = new[] { new Sprite("ground 0"), new Sprite("ground 1") };
        sprites.buyGridCellSprite = new Sprite("for sale");
        sprites.buyGridPriceSprite = new Sprite("price tag");
        sprites.harvest2xSprite = new Sprite("2x");
        sprites.shopSprites.Orange = new Sprite("Orange shop");
        sprites.shopSprites.Blackcurrant = new Sprite("Blackcurrant shop");
        sprites.shopSprites.Pomegranate = new Sprite("Pomegranate shop");
        sprites.shopSprites.juiceSprites.Orange = new Sprite("Orange juice");
        sprites.shopSprites.juiceSprites.Blackcurrant = new Sprite("Blackcurrant juice");
        sprites.shopSprites.juiceSprites.Pomegranate = new Sprite("Pomegranate juice");
        sprites.shopConstructionSprite = new Sprite("shop building site");
        sprites.doubleHarvestBaskedsprite = new Sprite("golden basket");
        sprites.normalBasketSprite = new Sprite("basket");

        CustomerSpritesManager customerSprites = Manager<CustomerSpritesManager>("CustomerSpritesManager");
        // Sixteen portraits; the count field is kept equal to the array length.
        customerSprites.numCustomerSprites = 16;
        customerSprites.customerSprites = new Sprite[16];
        for (int i = 0; i < 16; i++)
            customerSprites.customerSprites[i] = new Sprite("portrait " + i);

        // These managers are only created; Build keeps the analytics component alone, for the
        // analytics button.
        Manager<CommonFunctions>("CommonFunctions");
        FirebaseAnalytics analytics = Manager<FirebaseAnalytics>("FirebaseAnalytics");
        Manager<GoogleMobileAdsDemoScript>("Ads");

        GameManager game = Manager<GameManager>("GameManager");
        GridManager grid = Manager<GridManager>("GridManager");
        UIManager ui = Manager<UIManager>("UIManager");
        CustomerManager customers = Manager<CustomerManager>("CustomerManager");
        TutorialManager tutorial = Manager<TutorialManager>("TutorialManager");
        LoadingScript loading = Manager<LoadingScript>("LoadingScript");
        // Built apart because it needs four child objects, one per audio source.
        SoundManager sound = BuildSoundManager();

        // The canvas is a root node covering the screen; every screen and panel below hangs from
        // it.
        Transform canvas = Node("Canvas", null, 0, 0, Screen.width, Screen.height).transform;

        // The farm: cells (i) at column i % 20, row i / 20, rows going down; the 2x2 spots above
        // them, each centred on the corner of its four cells.
        GameObject farm = Node("Farm", canvas, 0, 0, Screen.width, Screen.height);
        // Starts the farm's scroll view at its horizontal middle.
        farm.AddComponent<ScrollRect>().horizontalNormalizedPosition = 0.5f;
        GameObject gridParent = Node("Grid", farm.transform);
        // 160 cells; each is added in index order, so a cell's child index equals its index i,
        // which the tutorial cells below rely on.
        for (int i = 0; i < Columns * Rows; i++)
            BuildGridCell(gridParent.transform, i);
        GameObject spots = Node("Spots", farm.transform);
        // 19 by 7 = 133 spots, indexed y * 19 + x. Spot 0 sits at CellCentre(0, 0) = (32, 560)
        // plus (32, -32), giving (64, 528), the corner shared by cells (0,0), (1,0), (0,1) and
        // (1,1).
        for (int y = 0; y < Rows - 1; y++)
            for (int x = 0; x < Columns - 1; x++)
                BuildSpot(spots.transform, y * (Columns - 1) + x, CellCentre(x, y) + new Vector2(CellSize / 2, -CellSize / 2));
        GameObject moving = Node("Moving", farm.transform);

        grid.gridParent = gridParent;
        grid.gridParent2x2 = spots.transform;
        grid.movingFruitParent = moving;
        grid.groundScrollView = farm;
        grid.emptySprite = new Sprite("empty");
        grid.maxNumRows = Rows;
        grid.ignoreLastRow = true;
        grid.SaveFileName = "farm.save";
        // Child 69 is column 69 % 20 = 9, row 69 / 20 = 3, and child 88 is column 8, row 4; both
        // lie inside the 3x3 block of columns 8-10, rows 2-4.
        grid.tutorialGridCell1 = gridParent.transform.GetChild(69).GetComponent<GridCell>();
        grid.tutorialGridCell2 = gridParent.transform.GetChild(88).GetComponent<GridCell>();

        // Customers along the top.
        GameObject customersArea = Node("Customers area", canvas, 640, 680, 1280, 80);
        customersArea.AddComponent<ScrollRect>();
        Transform customerParent = Node("Customers", customersArea.transform).transform;
        game.peopleDemandsAreaScrollView = customersArea;
        customers.customerParentTransform = customerParent;
        customers.GenericCustomerPrefab = BuildCustomerPrefab();
        customers.queuedCustomerPrefab = BuildQueuedCustomerPrefab();
        customers.maxCustomersAtATime = 10;
        customers.nextCustomerTotalCoins = 5;
        customers.coinsForFruit = new List<float>();
        // Coins per fruit grow by 0.5 per type index: the first fruit pays 0.5, the tenth 5.0.
        for (int i = 0; i < COMMON.totalNumOfFruits; i++)
            customers.coinsForFruit.Add(0.5f * (i + 1));
        // Juice rewards in shop order: Orange 5, Blackcurrant 8, Pomegranate 10.
        customers.coinsForJuice = new List<float> { 5, 8, 10 };
        // Even portrait indices 0, 2, ..., 14 count as male: eight of the sixteen.
        for (int i = 0; i < 16; i += 2)
            customers.maleIndices.Add(i);

        // The main screen: counters, the buy buttons, the boosters and the basket.
        GameObject main = Node("Main screen", canvas);
        game.coinsText = Label("Coins", main.transform, "0", 100, 620);
        game.levelText = Label("Level", main.transform, "0", 200, 620);
        game.levelPointsText = Label("Level points", main.transform, "0", 260, 620);
        // An empty marker at the coins counter's position; coin effects fly to it.
        GameObject coinsTarget = Node("Coins target", main.transform, 100, 620);
        // Kept because fruit and juice effects fly to this button's position.
        GameObject storageButton = ButtonObject("Storage button", main.transform, ui, "ToggleStorageScreen", 1200, 40);
        ButtonObject("Settings button", main.transform, ui, "ToggleSettingsScreen", 1240, 620);
        ButtonObject("Shops button", main.transform, ui, "ToggleShopsPurchaseScreen", 1120, 40);
        ButtonObject("Double harvest button", main.transform, ui, "ToggleDoubleHarvestScreen", 1040, 40);
        ButtonObject("X seeds button", main.transform, ui, "ToggleXSeedsPanelScreen", 960, 40);
        // Each booster timer's child 0 is its Time label, which GameManager.CountDown writes into;
        // the timers start hidden.
        GameObject doubleHarvestTimer = Node("Double harvest timer", main.transform, 1040, 80);
        Label("Time", doubleHarvestTimer.transform, "");
        doubleHarvestTimer.SetActive(false);
        GameObject doubleSeedsTimer = Node("Double seeds timer", main.transform, 960, 80);
        Label("Time", doubleSeedsTimer.transform, "");
        doubleSeedsTimer.SetActive(false);
        ui.doubleSeeds = ToggleObject("Double seeds toggle", main.transform, ui, "OnToggleDoubleSeeds", 880, 40);
        ui.x2Fruits = ToggleObject("X2 fruits toggle", main.transform, ui, "OnToggleX2Fruits", 800, 40);
        ButtonObject("Analytics button", main.transform, analytics, "NewEvent", 720, 40);

        // The buy buttons' parent and prefab go to the loading script;
        // GameManager.AddPointsToLevel walks this parent's children and reads a FruitData from
        // each.
        Transform buyFruits = Node("Buy fruits", main.transform, 40, 40).transform;
        loading.buyFruitsParent = buyFruits;
        loading.buyFruitPrefab = BuildBuyFruitPrefab();

        // The basket's Image sprite is swapped between the normal and golden basket when double
        // harvest turns on or off.
        GameObject basket = Node("Basket", main.transform, 1200, 120, 80, 80);
        basket.AddComponent<Image>().sprite = sprites.normalBasketSprite;
        basket.AddComponent<CanvasGroup>();
        basket.AddComponent<BasketProperties>();
        game.basketImage = basket;

        ui.mainGameplayScreen = new MainGameplayScreen();
        ui.mainGameplayScreen.screen = main;
        ui.mainGameplayScreen.storageBtn = storageButton;
        ui.mainGameplayScreen.doubleSeedsGameobject = doubleSeedsTimer;
        ui.mainGameplayScreen.xFruitsTimerGameobject = doubleHarvestTimer;
        ui.mainGameplayScreen.coinsDestinationPos = coinsTarget;
        ui.mainScrollRect = farm.GetComponent<ScrollRect>();

        // Panels and popups.
        GameObject settings = Panel("Settings", canvas, ui, "ToggleSettingsScreen");
        // SoundToggle adds the on and off marks as children 2 and 3 of each switch.
        sound.toggleMusicGameobject = SoundToggle("Music", settings.transform, sound, "ToggleMusic");
        sound.toggleSoundGameojbect = SoundToggle("Sound", settings.transform, sound, "ToggleSoundEffects");
        ButtonObject("Reset progress", settings.transform, grid, "ResetProgress");
        ui.settingsScreen = new SettingsScreen();
        ui.settingsScreen.screen = settings;

        GameObject storage = Panel("Storage", canvas, ui, "ToggleStorageScreen");
        // Storage labels are indexed by FruitType - 1 and named after the type; the juice labels
        // follow ShopType - 1 through juiceNames.
        game.storageFruitTexts = new Text[COMMON.totalNumOfFruits];
        for (int i = 0; i < COMMON.totalNumOfFruits; i++)
            game.storageFruitTexts[i] = Label(((COMMON.FruitType)(i + 1)).ToString(), storage.transform, "0");
        game.storageJuiceTexts = new Text[3];
        for (int i = 0; i < 3; i++)
            game.storageJuiceTexts[i] = Label(juiceNames[i], storage.transform, "0");
        ui.storageScreen = new StorageScreen();
        ui.storageScreen.screen = storage;
        ui.storageScreen.removeAdsIAPGameobject = Node("Remove ads offer", storage.transform);

        GameObject shops = Panel("Shops", canvas, ui, "ToggleShopsPurchaseScreen");
        // Shops unlock at levels 1, 2 and 3; ShopButton makes each buy button non-interactable
        // until CheckIfCanUnlockShops enables it.
        game.shopUnlocks = new[]
        {
            ShopButton(shops.transform, game, COMMON.ShopType.Orange, "BuyOrangeShop", 1),
            ShopButton(shops.transform, game, COMMON.ShopType.Blackcurrant, "BuyBlackcurrantShop", 2),
            ShopButton(shops.transform, game, COMMON.ShopType.Pomegranate, "BuyPomegranateShop", 3),
        };
        ButtonObject("Requirements button", shops.transform, ui, "ToggleShopsRawMaterialRequirementsScreen");
        ui.shopsPurchaseScreen = new ShopsPurchaseScreen();
        ui.shopsPurchaseScreen.screen = shops;
        ui.shopsPurchaseScreen.removeAdsIAPGameobject = Node("Remove ads offer", shops.transform);

        GameObject requirements = Panel("Requirements", canvas, ui, "ToggleShopsRawMaterialRequirementsScreen");
        // One line per shop type 1 to 3, built from the shop's fruit requirement and its juice
        // name at type - 1.
        for (int i = 1; i <= 3; i++)
        {
            COMMON.ShopType type = (COMMON.ShopType)i;
            Label(type + " shop", requirements.transform, productionData.GetNumFruitsForShop(type) + " " + type + " make one " + juiceNames[i - 1]);
        }
        // This panel, the sell panel, the shop panel and the popup are hidden at build; the other
        // panels built here are left active.
        requirements.SetActive(false);
        ui.shopsRawMaterialRequirementsScreen = new ShopsRawMaterialRequirementsScreen();
        ui.shopsRawMaterialRequirementsScreen.screen = requirements;

        // The plot panel's background sprite is switched between the normal and big panel sprites
        // by GameManager.FillFruitPanel.
        GameObject plot = Panel("Plot", canvas, ui, "ToggleFruitPropertiesScreen");
        game.fruitNameText = Label("Name", plot.transform, "");
        game.fruitImage = ImageObject("Picture", plot.transform, null);
        game.fruitInfoText = Label("Info", plot.transform, "");
        ui.fruitPropertiesScreen = new FruitPropertiesScreen();
        ui.fruitPropertiesScreen.screen = plot;
        ui.fruitPropertiesScreen.accelerateProductionBtn = ButtonObject("Accelerate", plot.transform, game, "OnAccelerateProduction");
        ButtonObject("Sell", plot.transform, game, "OnSellButton");
        ui.fruitPropertiesPanelNormal = new Sprite("plot panel");
        ui.fruitPropertiesPanelBig = new Sprite("plot panel big");

        GameObject sell = Panel("Sell screen", canvas, ui, "ToggleSellScreen");
        ui.sellScreen = new SellScreen();
        ui.sellScreen.screen = sell;
        // Stored as a GameObject; GameManager.OnSellButton fetches its Text component to write the
        // offer.
        ui.sellScreen.descriptionText = Label("Description", sell.transform, "").gameObject;
        ButtonObject("Yes", sell.transform, game, "OnConfirmSell");
        sell.SetActive(false);

        GameObject shopPanel = Panel("Shop panel", canvas, ui, "ToggleShopPropertiesScreen");
        // The shop panel's close button gets a second listener after the toggle that Panel added,
        // so closing also notifies the grid.
        shopPanel.transform.GetChild(0).GetComponent<Button>().onClick.AddPersistentListener(grid, "OnShopPropertiesClosed");
        ui.shopPropertiesScreen = new ShopPropertiesScreen();
        ui.shopPropertiesScreen.screen = shopPanel;
        ui.shopPropertiesScreen.shopNameText = Label("Name", shopPanel.transform, "");
        ui.shopPropertiesScreen.shopImage = ImageObject("Shop picture", shopPanel.transform, null);
        ui.shopPropertiesScreen.fruitTypeRequiredImage = ImageObject("Fruit picture", shopPanel.transform, null);
        ui.shopPropertiesScreen.numFruitsRequiredText = Label("Fruits required", shopPanel.transform, "");
        ui.shopPropertiesScreen.timeLeftText = Label("Time left", shopPanel.transform, "");
        // Of these three nodes, GameManager.UpdateShopPropertiesUI shows exactly one: under
        // construction, producing, or not producing.
        ui.shopPropertiesScreen.producingJuicePanel = Node("Producing", shopPanel.transform);
        ui.shopPropertiesScreen.notProducingJuicePanel = Node("Not producing", shopPanel.transform);
        ButtonObject("Make juice", ui.shopPropertiesScreen.notProducingJuicePanel.transform, grid, "OnClickCreateJuice");
        ui.shopPropertiesScreen.underConstructionPanel = Node("Under construction", shopPanel.transform);
        shopPanel.SetActive(false);

        GameObject doubleHarvest = Panel("Double harvest", canvas, ui, "ToggleDoubleHarvestScreen");
        ButtonObject("Start", doubleHarvest.transform, game, "StartDoubleHarvest");
        ui.doubleYourHarvestScreen = new DoubleYourHarvestScreen();
        ui.doubleYourHarvestScreen.screen = doubleHarvest;
        ui.doubleYourHarvestScreen.permanentDoubleHarvestIAPGameobject = Node("Permanent offer", doubleHarvest.transform);
        // Booster lengths are in seconds: 600 is ten minutes.
        game.doubleHarvestDuration = 600;

        GameObject xSeeds = Panel("X seeds", canvas, ui, "ToggleXSeedsPanelScreen");
        ButtonObject("Start", xSeeds.transform, game, "StartDoubleSeeds");
        ui.xSeedsScreen = new XSeedsScreen();
        ui.xSeedsScreen.screen = xSeeds;
        ui.xSeedsScreen.permanentDoubleSeedsIAPGameobject = Node("Permanent offer", xSeeds.transform);
        game.doubleSeedsDuration = 600;

        // The shared popup: its message is child 4.
        GameObject popup = Node("Popup", canvas, 640, 360, 400, 200);
        popup.AddComponent<Image>();
        ImageObject("Icon", popup.transform, null);
        Label("Title", popup.transform, "Oops");
        ImageObject("Frame", popup.transform, null);
        ButtonObject("OK", popup.transform, ui, "HideNotEnoughCoinsPopup");
        Label("Message", popup.transform, "");
        popup.SetActive(false);
        ui.notEnoughCoinsPopup = new NotEnoughCoinsScreen();
        ui.notEnoughCoinsPopup.Popup = popup;

        GameObject tutorialScreen = Node("Tutorial", canvas);
        GameObject backgrounds = Node("Backgrounds", tutorialScreen.transform);
        // Six hint labels; GameManager.IsTutorialAtStep reads child n of this parent as step n, so
        // the order of hints is the order of steps.
        string[] hints = { "Welcome to your farm!", "Drag the basket over the apples", "Drag an apple onto the other to merge them",
            "Tap a customer to see the order", "Collect the coins", "Buy a fruit" };
        for (int i = 0; i < hints.Length; i++)
            Label("Step " + i, backgrounds.transform, hints[i]);
        ui.tutorialScreen = new TutorialScreen();
        ui.tutorialScreen.screen = tutorialScreen;
        ui.tutorialScreen.allTutorialBGParent = backgrounds;
        ui.tutorialScreen.handGameobject = ImageObject("Hand", tutorialScreen.transform, new Sprite("hand")).gameObject;
        tutorial.startPosForHandGameobject = Node("Hand start", tutorialScreen.transform);
        tutorial.finalPosForHandGameobject = Node("Hand end", tutorialScreen.transform);
        tutorial.xDiffForStartPosGameobject = 10;
        tutorial.yDiffForStartPosGameobject = 20;
        tutorial.easeTypeMovingHand = iTween.EaseType.linear;
        tutorial.easeTypeScalingHand = iTween.EaseType.linear;

        GameObject effects = Node("Effects", canvas);
        game.effectsParent = effects.transform;
        // The effect prefab has no parent and its image does not catch raycasts, so flying effects
        // do not block taps on what lies under them.
        game.effectPrefab = Node("Effect", null, 0, 0, 32, 32);
        game.effectPrefab.AddComponent<Image>().raycastTarget = false;
        game.effectPrefab.MakePrefab();
        game.effectFlightTime = 0.5f;
        // Starting coins; every grid cell's unlock price below is 600.
        game.startCoins = 700;
    }

    /// <summary>
    /// Column x and row y to canvas position: x grows right from 32, y falls from 560 by 64 per
    /// row. Cell (19, 7) lands at (1248, 112).
    /// </summary>
    public static Vector2 CellCentre(int x, int y)
    {
        return new Vector2(CellSize / 2 + x * CellSize, 560 - y * CellSize);
    }

    /// <summary>
    /// Builds cell i at column i % 20, row i / 20, with its fruit image, two particle children and
    /// a price tag for unlocking.
    /// </summary>
    static void BuildGridCell(Transform parent, int i)
    {
        int x = i % Columns;
        int y = i / Columns;
        Vector2 centre = CellCentre(x, y);
        GameObject cellObject = Node("GridCell (" + i + ")", parent, centre.x, centre.y, CellSize, CellSize);
        cellObject.AddComponent<Image>();
        GridCell cell = cellObject.AddComponent<GridCell>();
        GridUnlockHandler unlockHandler = cellObject.AddComponent<GridUnlockHandler>();

        GameObject fruit = Node("Fruit", cellObject.transform, 0, 0, CellSize, CellSize);
        // The fruit image starts disabled, so an empty cell shows no fruit.
        fruit.AddComponent<Image>().enabled = false;
        fruit.AddComponent<Animator>();
        cell.fruitChild = fruit;
        cell.starParticle = Node("Stars", cellObject.transform);
        cell.starParticle.AddComponent<ParticleSystem>();
        cell.leafParticle = Node("Leaves", cellObject.transform);
        cell.leafParticle.AddComponent<ParticleSystem>();

        unlockHandler.price = 600;
        unlockHandler.priceImage = ImageObject("Price", cellObject.transform, null);
        unlockHandler.priceText = Label("Amount", unlockHandler.priceImage.transform, "");

        // The ring of locked cells around the first 3x3 plots (columns 8-10, rows 2-4) is
        // buyable from the start.
        cell.isLocked = true;
        // Every cell starts locked. Only the 16 cells of the 5x5 block around the inner 3x3 are
        // buyable: (7, 1) is, (9, 3) is inside the 3x3 and is not, (12, 3) is outside the ring and
        // is not.
        cell.canBuy = x >= 7 && x <= 11 && y >= 1 && y <= 5 && !(x >= 8 && x <= 10 && y >= 2 && y <= 4);
    }

    /// <summary>
    /// A 2x2 spot tagged GridCell2x2, holding a masked Shop child with back, building, juice, timer
    /// and countdown children in that order.
    /// </summary>
    static void BuildSpot(Transform parent, int i, Vector2 centre)
    {
        GameObject spotObject = Node("Spot (" + i + ")", parent, centre.x, centre.y, 2 * CellSize, 2 * CellSize);
        spotObject.tag = "GridCell2x2";
        spotObject.AddComponent<Image>().enabled = false;
        GridCell2x2 spot = spotObject.AddComponent<GridCell2x2>();

        ImageObject("Base", spotObject.transform, null);
        GameObject shop = Node("Shop", spotObject.transform, 0, 0, 2 * CellSize, 2 * CellSize);
        shop.AddComponent<Mask>();
        ImageObject("Back", shop.transform, new Sprite("shop back")).enabled = false;
        ImageObject("Building", shop.transform, null).enabled = false;
        GameObject juice = Node("Juice", shop.transform);
        ImageObject("Glass", juice.transform, null);
        GameObject timer = Node("Timer", shop.transform);
        ImageObject("Bar", timer.transform, new Sprite("timer bar"));
        Label("Time", timer.transform, "");
        // The shop's countdown label starts hidden.
        Label("Countdown", shop.transform, "").gameObject.SetActive(false);

        spot.shopChild = shop;
        spot.availableJuiceIndicator = juice;
        spot.timerIndicator = timer;
    }

    /// <summary>
    /// Builds the customer prefab with children Details, Frame, Portrait and Info in that order;
    /// Info starts hidden.
    /// </summary>
    static GameObject BuildCustomerPrefab()
    {
        GameObject customer = Node("Customer", null, 0, 0, 120, 80);
        customer.AddComponent<Image>();
        CustomerScript script = customer.AddComponent<CustomerScript>();
        script.customerData = new CustomerData();

        GameObject details = Node("Details", customer.transform);
        script.gameobjectsWhenNotAllItemsCollected = ImageObject("Waiting", details.transform, new Sprite("card")).gameObject;
        script.gameobjectWhenAllItemsCollected = ImageObject("Glow", details.transform, new Sprite("glowing card")).gameObject;
        script.nameText = Label("Name", details.transform, "");
        script.coinsToGiveText = Label("Reward", details.transform, "");
        script.RequiredFruitsParent = OrderRows("Order", details.transform, false);

        ImageObject("Frame", customer.transform, null);
        GameObject portrait = Node("Portrait", customer.transform);
        ImageObject("Face", portrait.transform, null);

        GameObject info = Node("Info", customer.transform);
        script.RequiredFruitsWithNumParent = OrderRows("Needed", info.transform, true);
        script.RequiredFruitsAvailableParent = OrderRows("In stock", info.transform, true);
        script.InfoAllItemsCollected = Node("Ready", info.transform);
        // The collect button calls back into this prefab's own CustomerScript.
        GameObject collect = ButtonObject("Collect", script.InfoAllItemsCollected.transform, script, "OnCollectCoinsButton");
        ImageObject("Icon", collect.transform, new Sprite("coin"));
        Label("Caption", collect.transform, "Collect");
        Label("Reward", collect.transform, "");
        script.InfoAllItemsNotCollected = Label("Not ready", info.transform, "Not enough in storage").gameObject;
        info.SetActive(false);

        customer.MakePrefab();
        return customer;
    }

    /// <summary>
    /// 20 fruit rows then the 3 juice rows; a row's child 1 is its count.
    /// </summary>
    static GameObject OrderRows(string name, Transform parent, bool withCount)
    {
        GameObject rows = Node(name, parent);
        // Fruit rows first, then one row per juice; each row's Icon is child 0, so an optional
        // Count label is child 1.
        for (int i = 0; i < COMMON.totalNumOfFruits + 3; i++)
        {
            // Indices past the fruits pick the juice name at i - totalNumOfFruits, so index
            // totalNumOfFruits is the first juice.
            string rowName = i < COMMON.totalNumOfFruits ? ((COMMON.FruitType)(i + 1)).ToString() : juiceNames[i - COMMON.totalNumOfFruits];
            GameObject row = Node(rowName, rows.transform);
            ImageObject("Icon", row.transform, new Sprite(rowName));
            if (withCount)
                Label("Count", row.transform, "");
        }
        return rows;
    }

    /// <summary>
    /// The placeholder card shown while the next customer is on its way.
    /// </summary>
    static GameObject BuildQueuedCustomerPrefab()
    {
        GameObject queued = Node("Waiting customer", null, 0, 0, 120, 80);
        queued.AddComponent<Image>();
        ImageObject("Frame", queued.transform, null);
        Label("Title", queued.transform, "Next customer in");
        ImageObject("Clock", queued.transform, new Sprite("clock"));
        Label("Countdown", queued.transform, "");
        queued.MakePrefab();
        return queued;
    }

    /// <summary>
    /// Buy-fruit button prefab: a Button, a FruitData holding the price label, and icon and coin
    /// images; no listener is added here.
    /// </summary>
    static GameObject BuildBuyFruitPrefab()
    {
        GameObject button = Node("Buy fruit", null, 0, 0, 60, 60);
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        FruitData fruitData = button.AddComponent<FruitData>();
        ImageObject("Icon", button.transform, null);
        fruitData.coinsText = Label("Price", button.transform, "");
        ImageObject("Coin", button.transform, new Sprite("coin"));
        button.MakePrefab();
        return button;
    }

    /// <summary>
    /// Creates the sound manager as its own root object with four child audio sources and its
    /// clips.
    /// </summary>
    static SoundManager BuildSoundManager()
    {
        GameObject soundObject = new GameObject("SoundManager");
        SoundManager sound = soundObject.AddComponent<SoundManager>();
        sound.mainMusicSource = Node("Music source", soundObject.transform).AddComponent<AudioSource>();
        sound.coinsSource = Node("Coins source", soundObject.transform).AddComponent<AudioSource>();
        sound.groundFruitSource = Node("Ground source", soundObject.transform).AddComponent<AudioSource>();
        sound.UISource = Node("UI source", soundObject.transform).AddComponent<AudioSource>();
        sound.moneyClip = new AudioClip("money");
        sound.groundFruitStartDragClip = new AudioClip("pick up");
        sound.pop1 = new AudioClip("pop 1");
        sound.pop2 = new AudioClip("pop 2");
        sound.pop3 = new AudioClip("pop 3");
        return sound;
    }

    /// <summary>
    /// A settings switch: children 2 and 3 are its on and off marks.
    /// </summary>
    static GameObject SoundToggle(string name, Transform parent, Object target, string method)
    {
        GameObject toggle = ButtonObject(name, parent, target, method);
        ImageObject("Background", toggle.transform, null);
        Label("Label", toggle.transform, name);
        Label("On", toggle.transform, "on");
        Label("Off", toggle.transform, "off");
        return toggle;
    }

    /// <summary>
    /// Records the level at which a shop's buy button unlocks and returns its button disabled.
    /// </summary>
    static GameManager.ShopUnlock ShopButton(Transform parent, GameManager game, COMMON.ShopType type, string method, int level)
    {
        GameManager.ShopUnlock shopUnlock = new GameManager.ShopUnlock();
        shopUnlock.levelRequired = level;
        shopUnlock.buyButton = ButtonObject(type + " shop", parent, game, method).GetComponent<Button>();
        shopUnlock.buyButton.interactable = false;
        return shopUnlock;
    }

    /// <summary>
    /// A screen centred on the canvas whose child 0 is its close button.
    /// </summary>
    static GameObject Panel(string name, Transform parent, Object target, string closeMethod)
    {
        // An 800 by 500 screen centred on the canvas.
        GameObject panel = Node(name, parent, 640, 360, 800, 500);
        panel.AddComponent<Image>();
        ButtonObject("Close", panel.transform, target, closeMethod);
        return panel;
    }

    /// <summary>
    /// A new root object carrying one component of type T.
    /// </summary>
    static T Manager<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// Creates a named node. With a parent it is attached without keeping world position, so the
    /// given x, y, width and height are local to that parent; width and height default to 0.
    /// </summary>
    static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0)
    {
        GameObject node = new GameObject(name);
        if (parent != null)
            node.transform.SetParent(parent, false);
        RectTransform rect = node.GetComponent<RectTransform>();
        rect.localPosition = new Vector3(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return node;
    }

    static Image ImageObject(string name, Transform parent, Sprite sprite)
    {
        Image image = Node(name, parent).AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
    {
        Text label = Node(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A 40 by 40 button whose click calls the named method on target.
    /// </summary>
    static GameObject ButtonObject(string name, Transform parent, Object target, string method, float x = 0, float y = 0)
    {
        GameObject button = Node(name, parent, x, y, 40, 40);
        button.AddComponent<Image>();
        button.AddComponent<Button>().onClick.AddPersistentListener(target, method);
        return button;
    }

    /// <summary>
    /// A 40 by 40 toggle whose value change calls the named method on target.
    /// </summary>
    static Toggle ToggleObject(string name, Transform parent, Object target, string method, float x, float y)
    {
        GameObject toggleObject = Node(name, parent, x, y, 40, 40);
        toggleObject.AddComponent<Image>();
        Toggle toggle = toggleObject.AddComponent<Toggle>();
        toggle.onValueChanged.AddPersistentListener(target, method);
        return toggle;
    }
}
