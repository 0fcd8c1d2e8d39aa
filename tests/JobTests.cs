/*
 * Plays the farm game from a new game through its scene. Each test calls NewGame for a fresh data
 * folder, drives the game with typed click, drag, wait and pause commands through the Farm
 * helpers, and checks scene text, component state and GameManager fields. A wait runs whole 0.02 s
 * frames, so timings such as 5.1 s for a build land on exact frames. Restart reloads the scene on
 * the same data folder, which is how tests check what a pause saved and what loading restores.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Farm;

/// <summary>
/// One test a job of the plan, played from a new game through the example's scene.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Every cell below Columns * (Rows - 1) must be locked unless it is one of the nine starting
    /// cells. The ten customers have fixed apple demands, and at level 0 only Apple can be bought,
    /// for 10 of the 700 starting coins.
    /// </summary>
    [Fact]
    public void J01_NewGameHasNineFreePlotsTenCustomersAndStartCoins()
    {
        NewGame();

        int[] firstPlots = { 48, 49, 50, 68, 69, 70, 88, 89, 90 };
        for (int i = 0; i < FarmScene.Columns * (FarmScene.Rows - 1); i++)
            Assert.Equal(!firstPlots.Contains(i), Cell(i).isLocked);

        int[] apples = Enumerable.Range(0, 10).Select(i => Customer(i).customerData.numFruitsRequired[0]).ToArray();
        Assert.Equal(new[] { 1, 1, 1, 2, 3, 3, 4, 4, 5, 5 }, apples);
        // Paths use child indexes, so Customers/0/0/Name is the Name object under the first child
        // of the first customer.
        Assert.Contains(" 's ", Text("Customers/0/0/Name"));
        Assert.NotNull(Find("Customers/9/2/0").GetComponent<Image>().sprite);

        Assert.Equal("700", Text("Coins"));
        Assert.Equal(0, Game.currentLevelOfGame);
        Assert.Equal("0/3", Text("Level points"));
        Assert.True(Find("Buy Apple").GetComponent<Button>().interactable);
        Assert.False(Find("Buy Banana").GetComponent<Button>().interactable);
        Assert.Equal("10", Text("Buy Apple/Price"));
    }

    /// <summary>
    /// The tutorial runs only because NewGame(tutorial: true) leaves out the
    /// DidPlayedTutorialAlready flag. It locks both scroll views and shows Backgrounds/1 to 5 as
    /// each step is done, and its hand moves between two checks 0.3 s apart.
    /// </summary>
    [Fact]
    public void J02_TutorialRunsOnceThroughItsFiveSteps()
    {
        NewGame(tutorial: true);
        Run("wait 1");
        Assert.True(TutorialManager._instance.isTutorialOn);
        Assert.False(Find("Farm").GetComponent<ScrollRect>().enabled);
        Assert.False(Find("Customers area").GetComponent<ScrollRect>().enabled);
        Assert.True(Active("Backgrounds/1"));
        Vector3 hand = Find("Tutorial/Hand").transform.localPosition;
        Run("wait 0.3");
        Assert.NotEqual(hand, Find("Tutorial/Hand").transform.localPosition);

        // The two tutorial plots at cells 69 and 88 give 10 apples in all when the basket passes
        // over them.
        Run("drag Basket \"GridCell (69)\" \"GridCell (88)\"");
        Assert.Equal(10, Apples);
        Assert.True(Active("Backgrounds/2"));

        // Dragging one apple plot onto the other merges them: 88 goes to numOfFruits 1 and 69 is
        // freed.
        Run("drag \"GridCell (69)\" \"GridCell (88)\"");
        Assert.Equal(1, Cell(88).fruit.numOfFruits);
        Assert.False(Cell(69).isOccupied);
        Assert.True(Active("Backgrounds/3"));

        // Serving customer 2 through its panel adds 1 coin: 700 + 1 = 701.
        Run("click Customers/2");
        Assert.True(Active("Backgrounds/4"));
        Run("click Customers/2/3/2/0");
        Assert.Equal(701, Coins);
        Assert.True(Active("Backgrounds/5"));

        // Buying an apple ends the tutorial and unlocks scrolling: 701 - 10 = 691. After Restart
        // on the same folder it does not come back.
        Run("click \"Buy Apple\"");
        Assert.False(TutorialManager._instance.isTutorialOn);
        Assert.False(Active("Tutorial"));
        Assert.True(Find("Farm").GetComponent<ScrollRect>().enabled);
        Assert.Equal(691, Coins);

        Restart();
        Run("wait 1");
        Assert.False(TutorialManager._instance.isTutorialOn);
    }

    /// <summary>
    /// Banana is locked at level 0, so clicking it spends nothing and builds nothing.
    /// </summary>
    [Fact]
    public void J03_BuyingAFruitPaysForAPlotUntilSpaceOrCoinsRunOut()
    {
        NewGame();
        Run("click \"Buy Banana\"");
        Assert.Equal(700, Coins);
        Assert.Empty(Plots());

        // Nine apples fill the nine free cells: 700 - 9 * 10 = 610, and every plot is still under
        // construction.
        for (int i = 0; i < 9; i++)
            Run("click \"Buy Apple\"");
        Assert.Equal(610, Coins);
        Assert.Equal(9, Plots().Count);
        Assert.True(Plots().All(plot => plot.fruit.type == COMMON.FruitType.Apple && plot.fruit.constructionInProgress));

        // A tenth apple is refused with the space message, and the coins stay at 610.
        Run("click \"Buy Apple\"");
        Assert.Equal(610, Coins);
        Assert.Equal("Not enough space", Text("Popup/Message"));

        // Cell 47 costs 600 (610 to 10) and gives one more free cell. The next apple spends the
        // last 10 coins, and the one after is refused for coins, leaving 10 plots.
        Run("click Popup/OK", "click \"GridCell (47)\"", "click \"Buy Apple\"", "click \"Buy Apple\"");
        Assert.Equal(0, Coins);
        Assert.Equal("Not enough coins", Text("Popup/Message"));
        Assert.Equal(10, Plots().Count);
    }

    /// <summary>
    /// The plot shows its seedling sprite while it builds for 5 s. At 9.1 s one fruit is ready,
    /// with the star particle and the "pop 3" sound. At 21.1 s it holds 5 and sets the
    /// IsStorageFull animator flag.
    /// </summary>
    [Fact]
    public void J04_APlotIsBuiltThenFillsItsStorage()
    {
        NewGame();
        Run("click \"Buy Apple\"");
        GridCell plot = Plots()[0];
        Assert.Equal("Apple seedling", plot.fruitChild.GetComponent<Image>().sprite.name);

        Run("wait 5.1");
        Assert.False(plot.fruit.constructionInProgress);
        Assert.Equal("Apple 0", plot.fruitChild.GetComponent<Image>().sprite.name);

        Run("wait 4");
        Assert.Equal(1, (int)plot.fruit.harvestableAmount);
        Assert.True(plot.starParticle.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal("pop 3", Find("SoundManager/Ground source").GetComponent<AudioSource>().clip.name);
        Assert.False(plot.fruitChild.GetComponent<Animator>().GetBool("IsStorageFull"));

        Run("wait 12");
        Assert.Equal(5f, plot.fruit.harvestableAmount);
        Assert.True(plot.fruitChild.GetComponent<Animator>().GetBool("IsStorageFull"));
    }

    /// <summary>
    /// Harvesting a full apple plot stores 5 apples, spawns effect objects and completes customer
    /// 0, who wants 1 apple. The basket then sits back at (1200, 120).
    /// </summary>
    [Fact]
    public void J05_TheBasketHarvestsIntoStorageAndScrollsAtTheEdge()
    {
        NewGame();
        GridCell plot = RipePlot("Apple");
        Assert.False(Customer(0).gameobjectWhenAllItemsCollected.activeSelf);

        Harvest(plot);
        Assert.Equal(5, Apples);
        Assert.True(Find("Effects").transform.childCount > 0);
        Assert.True(Customer(0).gameobjectWhenAllItemsCollected.activeSelf);
        Assert.Equal(Find("Basket").transform.position, new Vector3(1200, 120));

        ScrollRect farm = Find("Farm").GetComponent<ScrollRect>();
        // Each repeated path is one more OnDrag and one more frame with the pointer on that cell.
        // Holding the basket near cell 20 scrolls the farm below the middle, and holding it near
        // cell 39 scrolls it above the middle.
        Run("drag Basket \"GridCell (20)\" \"GridCell (20)\" \"GridCell (20)\"");
        Assert.True(farm.horizontalNormalizedPosition < 0.5f);
        Run("drag Basket \"GridCell (39)\" \"GridCell (39)\" \"GridCell (39)\" \"GridCell (39)\" \"GridCell (39)\" \"GridCell (39)\"");
        Assert.True(farm.horizontalNormalizedPosition > 0.5f);
    }

    /// <summary>
    /// 5000 coins pay for every plot this test buys. A plot dragged onto an empty cell moves there
    /// and frees its old cell.
    /// </summary>
    [Fact]
    public void J06_DraggingAPlotMovesMergesSwapsOrSowsASeedling()
    {
        NewGame();
        Game.SetCoins(5000);
        GridCell first = BuyPlot("Apple");
        GridCell second = BuyPlot("Apple");

        GridCell empty = Enumerable.Range(0, 140).Select(Cell).First(cell => !cell.isLocked && !cell.isOccupied);
        Run("drag " + CellPath(first) + " " + CellPath(empty));
        Assert.False(first.isOccupied);
        Assert.Equal(COMMON.FruitType.Apple, empty.fruit.type);

        // Two level-0 apple plots merge into one with numOfFruits 1, and the dragged plot is
        // freed.
        Run("drag " + CellPath(empty) + " " + CellPath(second));
        Assert.False(empty.isOccupied);
        Assert.Equal(1, second.fruit.numOfFruits);

        // A level-0 apple dragged onto the level-1 one swaps them: second becomes 0 and third
        // becomes 1.
        GridCell third = BuyPlot("Apple");
        Run("drag " + CellPath(third) + " " + CellPath(second));
        Assert.Equal(0, second.fruit.numOfFruits);
        Assert.Equal(1, third.fruit.numOfFruits);

        // 1000 level points unlock Leaf, and two leaves merge. The merged leaf dropped on the
        // apple plot is used up, puts that plot back into construction, and leaves its saved fruit
        // type equal to the live one.
        Game.AddPointsToLevel(1000);
        GridCell leaf = BuyPlot("Leaf");
        GridCell otherLeaf = BuyPlot("Leaf");
        Run("drag " + CellPath(leaf) + " " + CellPath(otherLeaf));
        Assert.Equal(1, otherLeaf.fruit.numOfFruits);
        Run("drag " + CellPath(otherLeaf) + " " + CellPath(third));
        Assert.False(otherLeaf.isOccupied);
        Assert.True(third.fruit.constructionInProgress);
        Assert.Equal(third.fruit.type, third.gridCellSaveData.fruitData.fruitType);
    }

    /// <summary>
    /// Tapping a plot that is building shows its time left as 0:05 and an Accelerate button, which
    /// ends construction at once. Selling returns 5 of the 10 paid: 700 - 10 + 5 = 695, and both
    /// panels close.
    /// </summary>
    [Fact]
    public void J07_TappingAPlotShowsItsInformationAndSellsIt()
    {
        NewGame();
        Run("click \"Buy Apple\"");
        GridCell plot = Plots()[0];
        Run("click " + CellPath(plot));
        Assert.Equal("Building: 0:05", Text("Plot/Info"));
        Assert.True(Active("Plot/Accelerate"));
        Assert.Equal("plot panel big", Find("Plot").GetComponent<Image>().sprite.name);

        Run("click Plot/Accelerate");
        Assert.False(plot.fruit.constructionInProgress);
        Assert.False(Active("Plot/Accelerate"));
        Assert.StartsWith("0/5 ready", Text("Plot/Info"));

        Run("click Plot/Sell");
        Assert.Equal("Sell Apple for 5 coins?", Text("Sell screen/Description"));
        Run("click \"Sell screen/Yes\"");
        Assert.Equal(695, Coins);
        Assert.Empty(Plots());
        Assert.False(Active("Plot"));
        Assert.False(Active("Sell screen"));
    }

    /// <summary>
    /// Only ground next to unlocked ground can be bought. Cell 0 is refused at no cost, while cell
    /// 47 costs 600 (700 to 100) and makes cell 46 buyable at 600, which then fails for coins.
    /// </summary>
    [Fact]
    public void J08_BuyingGroundNextToTheFarmMakesItsNeighboursBuyable()
    {
        NewGame();
        Assert.False(Cell(46).canBuy);
        Run("click \"GridCell (0)\"");
        Assert.Equal(700, Coins);

        Run("click \"GridCell (47)\"");
        Assert.Equal(100, Coins);
        Assert.False(Cell(47).isLocked);
        Assert.False(Active("GridCell (47)/Price"));
        Assert.True(Cell(46).canBuy);
        Assert.Equal("600", Text("GridCell (46)/Price/Amount"));

        Run("click \"GridCell (46)\"");
        Assert.True(Cell(46).isLocked);
        Assert.Equal("Not enough coins", Text("Popup/Message"));

        // 6600 coins pay for eleven more cells at 600 each (91 to 99, 119 and 139), ending at 0.
        // The engine log must show no exception when the last cell, 139, is bought.
        Game.SetCoins(6600);
        Run("click Popup/OK");
        foreach (int cell in new[] { 91, 92, 93, 94, 95, 96, 97, 98, 99, 119 })
            Run("click \"GridCell (" + cell + ")\"");
        Assert.DoesNotContain("Exception", Log("click \"GridCell (139)\""));
        Assert.False(Cell(139).isLocked);
        Assert.Equal(0, Coins);
    }

    /// <summary>
    /// An apple plot is moved onto cell 69 and sold, so cell 69 is free again before any shop is
    /// bought. At level 0 the orange shop cannot be bought.
    /// </summary>
    [Fact]
    public void J09_AJuiceShopUnlockedByLevelIsBuiltOnAFreeSpot()
    {
        NewGame();
        Run("click \"Buy Apple\"");
        Run("drag " + CellPath(Plots()[0]) + " \"GridCell (69)\"", "click \"GridCell (69)\"", "click Plot/Sell", "click \"Sell screen/Yes\"");
        Run("click \"Shops button\"", "click \"Shops/Orange shop\"");
        Assert.Empty(Shops());

        // Three points reach level 1. The orange shop is then placed at once on a free 2x2 spot,
        // flagging its main cell and occupying its bottom-right cell, and the shop list closes.
        Game.AddPointsToLevel(3);
        Run("click \"Shops/Orange shop\"");
        GridCell2x2 shop = Shops().Single();
        Assert.True(shop.shop.constructionInProgress);
        Assert.True(shop.mainGridCell.contains2x2Machine && shop.bottomRightGridCell.isOccupied);
        Assert.False(Active("Shops"));

        // The basket passing over the building shop must log no exception. The timer reads 0:30
        // after 30 s and the build ends 30.1 s later, so it takes 60 s.
        Assert.True(shop.ContainsGridCell(Cell(69)));
        Assert.DoesNotContain("Exception", Log("wait 30", "drag Basket \"GridCell (69)\""));
        Assert.Equal("0:30", shop.shopChild.transform.GetChild(4).GetComponent<Text>().text);
        Run("wait 30.1");
        Assert.False(shop.shop.constructionInProgress);
        Assert.Equal("Orange shop", shop.shopChild.transform.GetChild(1).GetComponent<Image>().sprite.name);

        Run("click \"Shops button\"", "click \"Shops/Orange shop\"");
        Assert.Single(Shops());
        Assert.Equal("Not enough space", Text("Popup/Message"));
    }

    /// <summary>
    /// Thirty level points unlock the orange shop and Orange as a fruit. Making juice needs 5
    /// oranges, so an empty storage gets the fruits message and production does not start.
    /// </summary>
    [Fact]
    public void J10_AShopMakesJuiceFromItsFruitForTheBasket()
    {
        NewGame();
        Game.SetCoins(5000);
        Game.AddPointsToLevel(3 + 6 + 9 + 12);
        Run("click \"Shops button\"", "click \"Shops/Orange shop\"", "wait 60.1");
        GridCell2x2 shop = Shops().Single();

        Run("click \"" + shop.name + "\"");
        Assert.Equal("Orange juice", Text("Shop panel/Name"));
        Assert.Equal("5", Text("Shop panel/Fruits required"));
        Run("click \"Shop panel/Not producing/Make juice\"");
        Assert.Equal("Not enough fruits", Text("Popup/Message"));
        Assert.False(shop.shop.isProducing);
        Run("click Popup/OK", "click \"Shop panel/Close\"");

        // 36 s after construction, the orange plot holds the 5 oranges that one harvest stores.
        GridCell oranges = BuyPlot("Orange");
        Run("wait 36");
        Harvest(oranges);
        Assert.Equal(5, Game.totalFruitsAvailable[(int)COMMON.FruitType.Orange - 1]);

        // Starting juice uses all 5 oranges. The timer is half full at 150 s, so production takes
        // 300 s, and after 300.1 s the juice indicator shows.
        Run("click \"" + shop.name + "\"", "click \"Shop panel/Not producing/Make juice\"");
        Assert.True(shop.shop.isProducing);
        Assert.Equal(0, Game.totalFruitsAvailable[(int)COMMON.FruitType.Orange - 1]);
        Assert.True(Active("Shop panel/Producing"));
        Run("wait 150");
        Assert.Equal(0.5f, shop.timerIndicator.transform.GetChild(0).GetComponent<Image>().fillAmount, 2);
        Run("wait 150.1");
        Assert.True(shop.availableJuiceIndicator.activeSelf);

        Run("drag Basket \"" + shop.name + "\"");
        Assert.Equal(1, Game.totalOrangeJuiceAvailable);
        Assert.False(shop.availableJuiceIndicator.activeSelf);

        // After pause and Restart, dragging the basket over the shop again must not add a second
        // juice.
        Run("pause");
        Restart();
        Run("drag Basket \"" + shop.name + "\"");
        Assert.Equal(1, Game.totalOrangeJuiceAvailable);
    }

    /// <summary>
    /// 3 + 6 points reach level 2, one past level 1, which J13 reaches with 3 points. Six cells at
    /// 600 each take 3600 of the 5000 coins.
    /// </summary>
    [Fact]
    public void J11_DraggingAShopMovesItToAFreeSpotOrSwapsTwoShops()
    {
        NewGame();
        Game.SetCoins(5000);
        Game.AddPointsToLevel(3 + 6);
        Run("click \"Shops button\"", "click \"Shops/Orange shop\"", "wait 60.1");
        GridCell2x2 orange = Shops().Single();
        Game.UpdateStorage(COMMON.FruitType.Orange, 5);
        Run("click \"" + orange.name + "\"", "click \"Shop panel/Not producing/Make juice\"", "click \"Shop panel/Close\"");
        foreach (int cell in new[] { 47, 67, 87, 51, 71, 91 })
            Run("click \"GridCell (" + cell + ")\"");

        // Spots are named by gridY * 19 + x. The target is on the shop's row, at column 10 when
        // the shop is at column 8 and at column 7 otherwise.
        int targetX = orange.gridX == 8 ? 10 : 7;
        GridCell2x2 target = Find("Spot (" + (orange.gridY * 19 + targetX) + ")").GetComponent<GridCell2x2>();
        Run("drag \"" + orange.name + "\" \"" + target.name + "\"");
        Assert.False(orange.isOccupied);
        Assert.Equal(COMMON.ShopType.Orange, target.shop.shopType);
        Assert.True(target.mainGridCell.contains2x2Machine);
        Assert.False(orange.mainGridCell.contains2x2Machine);

        // Dragging one shop onto the other swaps their types and save data, and the running juice
        // timer goes with the orange shop.
        Run("click \"Shops button\"", "click \"Shops/Blackcurrant shop\"");
        GridCell2x2 blackcurrant = Shops().Single(spot => spot != target);
        Run("drag \"" + target.name + "\" \"" + blackcurrant.name + "\"");
        Assert.Equal(COMMON.ShopType.Blackcurrant, target.shop.shopType);
        Assert.Equal(COMMON.ShopType.Orange, blackcurrant.shop.shopType);
        Assert.Equal(COMMON.ShopType.Orange, blackcurrant.gridCellSaveData2x2.shopData.shopType);
        Assert.False(target.timerIndicator.activeSelf);
        Assert.True(blackcurrant.timerIndicator.activeSelf);
    }

    /// <summary>
    /// Customer 0's panel lists 1 apple wanted (row 0) against 0 held (row 1). After the harvest,
    /// clicking Coins closes the panel and the customer shows as complete.
    /// </summary>
    [Fact]
    public void J12_ACustomerInStockPaysAndANewOneArrivesFromTheBudget()
    {
        NewGame();
        Run("click Customers/0");
        Assert.True(Active("Customers/0/3/3"));
        Assert.Equal("1", Text("Customers/0/3/0/Apple/Count"));
        Assert.Equal("0", Text("Customers/0/3/1/Apple/Count"));

        Harvest(RipePlot("Apple"));
        Run("click Coins");
        Assert.False(Active("Customers/0/3"));
        Assert.True(Customer(0).gameobjectWhenAllItemsCollected.activeSelf);

        // With 1 orange juice also wanted and 2 stored, serving pays 1: 700 - 10 + 1 = 691, and
        // uses one apple and one juice.
        Customer(0).customerData.numJuiceRequired[0] = 1;
        Game.StoreJuice(COMMON.ShopType.Orange, 2);
        int apples = Apples;
        Run("click Customers/0", "click Customers/0/3/2/0");
        Assert.Equal(691, Coins);
        Assert.Equal(apples - 1, Apples);
        Assert.Equal(1, Game.totalOrangeJuiceAvailable);
        // The served customer leaves the saved list, which drops to 9. A newcomer waits in slot 9
        // with 0:19 shown after 1.5 s.
        Assert.Equal(9, GridManager.instance.savedGameData.savedCustomerData.Count);
        Run("wait 1.5");
        Assert.Equal("0:19", Text("Customers/9/3"));

        // The newcomer arrives 19 s later as customer 11, wanting 12 apples and paying 6 coins,
        // and the saved list is back to 10.
        Run("wait 19");
        CustomerScript newcomer = Customer(9);
        Assert.Equal(11, newcomer.customerData.customerNumber);
        Assert.Equal(12, newcomer.customerData.numFruitsRequired[0]);
        Assert.Equal(6, newcomer.customerData.coinsToGive);
        Assert.Equal(10, GridManager.instance.savedGameData.savedCustomerData.Count);
    }

    /// <summary>
    /// Three servings of customer 0, with 0.1 s between them, give the 3 points of level 1, whose
    /// next target reads 0/6. They unlock Banana and the orange shop, while Blackcurrant, as fruit
    /// and as shop, stays locked.
    /// </summary>
    [Fact]
    public void J13_LevelPointsFromCustomersUnlockFruitsAndShops()
    {
        NewGame();
        Harvest(RipePlot("Apple"));
        Assert.False(Find("Shops/Orange shop").GetComponent<Button>().interactable);

        for (int i = 0; i < 3; i++)
            Run("click Customers/0", "click Customers/0/3/2/0", "wait 0.1");
        Assert.Equal(1, Game.currentLevelOfGame);
        Assert.Equal("1", Text("Level"));
        Assert.Equal("0/6", Text("Level points"));
        Assert.True(Find("Buy Banana").GetComponent<Button>().interactable);
        Assert.False(Find("Buy Blackcurrant").GetComponent<Button>().interactable);
        Assert.True(Find("Shops/Orange shop").GetComponent<Button>().interactable);
        Assert.False(Find("Shops/Blackcurrant shop").GetComponent<Button>().interactable);
    }

    /// <summary>
    /// The storage screen shows the 5 harvested apples, 0 bananas and the 2 stored pomegranate
    /// juices.
    /// </summary>
    [Fact]
    public void J14_TheStorageScreenCountsFruitsAndJuice()
    {
        NewGame();
        Harvest(RipePlot("Apple"));
        Game.StoreJuice(COMMON.ShopType.Pomegranate, 2);
        Run("click \"Storage button\"");
        Assert.Equal("5", Text("Storage/Apple"));
        Assert.Equal("0", Text("Storage/Banana"));
        Assert.Equal("2", Text("Storage/Pomegranate juice"));
    }

    /// <summary>
    /// Pause writes the save file, and Restart rebuilds the game from it.
    /// </summary>
    [Fact]
    public void J15_APausedGameLoadsBackWithTheTimeAwayApplied()
    {
        NewGame();
        Game.SetCoins(5000);
        Game.AddPointsToLevel(3);
        Run("click \"Shops button\"", "click \"Shops/Orange shop\"");
        Harvest(RipePlot("Apple"));
        Run("click \"Buy Apple\"", "click \"GridCell (47)\"", "click Customers/0", "click Customers/0/3/2/0", "pause");
        GridCell building = Plots().Single(plot => plot.fruit.constructionInProgress);
        string buildingName = building.name;
        string shopName = Shops().Single().name;
        string customerName = Customer(0).customerData.customerName;
        Assert.True(File.Exists(Path.Combine(DataPath, "farm.save")));

        Restart();
        // Coins after reload: 5000 - 10 for the harvested apple - 10 for the building one - 600
        // for cell 47 + 1 from the customer. Apples are 5 - 1 = 4.
        Assert.Equal(5000 - 10 - 10 - 600 + 1, Coins);
        Assert.Equal(1, Game.currentLevelOfGame);
        Assert.Equal(4, Apples);
        Assert.False(Cell(47).isLocked);
        Assert.Equal(customerName, Text("Customers/0/0/Name"));
        Assert.Equal(2, Plots().Count);
        Assert.True(Find(buildingName).GetComponent<GridCell>().fruit.constructionInProgress);
        Assert.True(Find(shopName).GetComponent<GridCell2x2>().shop.constructionInProgress);

        // MoveSaveTimeBack shifts timeLastSaved back by one hour, so the next load counts that
        // hour as passed. The building plot finishes and fills to 5, and the shop finishes.
        Run("pause");
        Farm.MoveSaveTimeBack(TimeSpan.FromHours(1));
        Restart();
        Assert.False(Find(buildingName).GetComponent<GridCell>().fruit.constructionInProgress);
        Assert.Equal(5f, Find(buildingName).GetComponent<GridCell>().fruit.harvestableAmount);
        Assert.False(Find(shopName).GetComponent<GridCell2x2>().shop.constructionInProgress);

        // Juice production started before a pause is restored with its timer, and an hour away
        // completes it.
        Game.UpdateStorage(COMMON.FruitType.Orange, 5);
        Run("click \"" + shopName + "\"", "click \"Shop panel/Not producing/Make juice\"", "click \"Shop panel/Close\"", "pause");
        Restart();
        Run("wait 0.1");
        Assert.True(Find(shopName).GetComponent<GridCell2x2>().timerIndicator.activeSelf);
        Run("pause");
        Farm.MoveSaveTimeBack(TimeSpan.FromHours(1));
        Restart();
        Run("wait 0.1");
        Assert.True(Find(shopName).GetComponent<GridCell2x2>().availableJuiceIndicator.activeSelf);

        // Reset progress returns to 700 coins, no plots and a first customer wanting 1 apple.
        Run("click \"Settings button\"", "click \"Settings/Reset progress\"", "wait 0.1");
        Assert.Equal(700, Coins);
        Assert.Empty(Plots());
        Assert.Equal(1, Customer(0).customerData.numFruitsRequired[0]);
    }

    /// <summary>
    /// Each toggle click switches its booster: the harvest multiplier between 1 and 2, and the
    /// starting plot level between 0 and 1.
    /// </summary>
    [Fact]
    public void J16_BoostersDoubleTheHarvestAndTheSeeds()
    {
        NewGame();
        Run("click \"X2 fruits toggle\"", "click \"Double seeds toggle\"");
        Assert.Equal(2, COMMON.HarvestMultiplier);
        Assert.Equal(1, COMMON.startLevelOfFruits);
        Run("click \"X2 fruits toggle\"", "click \"Double seeds toggle\"");
        Assert.Equal(1, COMMON.HarvestMultiplier);
        Assert.Equal(0, COMMON.startLevelOfFruits);

        // The timed double harvest shows the golden basket and stores 10 apples from a full plot,
        // and the timed seeds booster makes a new plot start at level 1.
        Run("click \"Double harvest button\"", "click \"Double harvest/Start\"");
        Assert.Equal(2, COMMON.HarvestMultiplier);
        Assert.Equal("golden basket", Find("Basket").GetComponent<Image>().sprite.name);
        Harvest(RipePlot("Apple"));
        Assert.Equal(10, Apples);

        Run("click \"X seeds button\"", "click \"X seeds/Start\"");
        Assert.Equal(1, BuyPlot("Apple").fruit.numOfFruits);

        // Both boosters survive a pause and Restart, then end after 600 s, restoring the plain
        // basket.
        Run("pause");
        Restart();
        Assert.Equal(2, COMMON.HarvestMultiplier);
        Assert.Equal(1, COMMON.startLevelOfFruits);
        Run("wait 600");
        Assert.Equal(1, COMMON.HarvestMultiplier);
        Assert.Equal(0, COMMON.startLevelOfFruits);
        Assert.Equal("basket", Find("Basket").GetComponent<Image>().sprite.name);

        // Reset progress also ends running boosters: the next harvest gives 5 and the harvested
        // plot stays at level 0.
        Run("click \"Double harvest button\"", "click \"Double harvest/Start\"", "click \"X seeds button\"", "click \"X seeds/Start\"");
        Run("click \"Settings button\"", "click \"Settings/Reset progress\"", "wait 0.1");
        GridCell plot = RipePlot("Apple");
        Harvest(plot);
        Assert.Equal(0, plot.fruit.numOfFruits);
        Assert.Equal(5, Apples);

        // The permanent flags turn both boosters on at load and hide the permanent offer.
        PlayerPrefs.SetString("PermanentDoubleHarvest", "Yes");
        PlayerPrefs.SetString("PermanentDoubleSeeds", "Yes");
        Restart();
        Assert.Equal(2, COMMON.HarvestMultiplier);
        Assert.Equal(1, COMMON.startLevelOfFruits);
        Assert.False(Find("Double harvest/Permanent offer").activeSelf);
    }

    /// <summary>
    /// Turning music and sound off sets their sources' volume to 0. The choice is kept in
    /// PlayerPrefs across Restart and shown by which child icon is active, and turning music on
    /// again sets its volume back to 1.
    /// </summary>
    [Fact]
    public void J17_MusicAndSoundSettingsAreKept()
    {
        NewGame();
        Run("click \"Settings button\"", "click Settings/Music", "click Settings/Sound");
        Assert.Equal(0, Find("SoundManager/Music source").GetComponent<AudioSource>().volume);
        Assert.Equal(0, Find("SoundManager/Coins source").GetComponent<AudioSource>().volume);

        Restart();
        Run("click \"Settings button\"");
        Assert.Equal("No", PlayerPrefs.GetString("IsMusicOn"));
        Assert.False(Active("Settings/Music/2"));
        Assert.True(Active("Settings/Sound/3"));
        Run("click Settings/Music");
        Assert.Equal(1, Find("SoundManager/Music source").GetComponent<AudioSource>().volume);
    }

    /// <summary>
    /// Opening any panel sets UIActive and closing it clears it. Closing Shops also hides
    /// Requirements.
    /// </summary>
    [Fact]
    public void J18_PanelsOpenAndCloseHoldingThePlotsStars()
    {
        NewGame();
        string[][] panels =
        {
            new[] { "Settings button", "Settings" }, new[] { "Storage button", "Storage" }, new[] { "Shops button", "Shops" },
            new[] { "Double harvest button", "Double harvest" }, new[] { "X seeds button", "X seeds" },
        };
        foreach (string[] panel in panels)
        {
            Run("click \"" + panel[0] + "\"");
            Assert.True(Active(panel[1]));
            Assert.True(Game.UIActive);
            Run("click \"" + panel[1] + "/Close\"");
            Assert.False(Active(panel[1]));
            Assert.False(Game.UIActive);
        }
        Run("click \"Shops button\"", "click \"Shops/Requirements button\"");
        Assert.True(Active("Requirements"));
        Run("click Requirements/Close", "click Shops/Close");
        Assert.False(Active("Requirements"));

        // A plot's star particle is hidden while a panel is open and shown again when it closes.
        // The RemoveAds flag hides the storage screen's offer after Restart.
        GridCell plot = BuyPlot("Apple");
        Run("wait 4");
        Assert.True(plot.starParticle.activeSelf);
        Run("click \"Settings button\"");
        Assert.False(plot.starParticle.activeSelf);
        Run("click Settings/Close");
        Assert.True(plot.starParticle.activeSelf);

        PlayerPrefs.SetString("RemoveAds", "Yes");
        Restart();
        Run("click \"Storage button\"");
        Assert.False(Active("Storage/Remove ads offer"));
        Assert.True(Active("Storage/Apple"));
    }

    /// <summary>
    /// The analytics button must log a progress event whose text includes 0.4. Log returns what the
    /// engine wrote during the command.
    /// </summary>
    [Fact]
    public void J19_AnalyticsLogsTheProgressEvent()
    {
        NewGame();
        string log = Log("click \"Analytics button\"");
        Assert.Contains("progress", log);
        Assert.Contains("0.4", log);
    }
}
