/*
 * Tests the farm game's rules by running a new game through the Farm helpers (scripted click,
 * drag, wait and pause commands, save-time shifts and restarts) and checking grid cells, customer
 * orders, level points, offline progress and the popup. Each test calls NewGame before doing
 * anything else.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Farm;

/// <summary>
/// The rules that the jobs rest on: drops, orders, levels, time away and the popups.
/// </summary>
public class RuleTests
{
    [Fact]
    public void DropsOnLockedCellsAtMaxLevelOrOnBuildingPlotsDoNotMerge()
    {
        NewGame();
        Game.SetCoins(5000);
        GridCell first = BuyPlot("Apple");
        GridCell second = BuyPlot("Apple");

        // The test name treats cell 47 as locked, so neither drop may move the fruit, and its
        // child must end anchored back at zero.
        Run("drag " + CellPath(first) + " \"GridCell (47)\"", "drag " + CellPath(first) + " " + CellPath(first));
        Assert.True(first.isOccupied);
        Assert.False(Cell(47).isOccupied);
        Assert.Equal(Vector2.zero, first.fruitChild.GetComponent<RectTransform>().anchoredPosition);

        Run("click \"Buy Apple\"");
        // The third purchase should leave exactly one plot still being built; Single throws if
        // there are none or several.
        GridCell building = Plots().Single(plot => plot.fruit.constructionInProgress);
        // Highlighting for the first Apple must keep the matching Apple white and tint the plot
        // being built; HighlightAllCells is called before the next drag.
        GridManager.instance.HighlightFruits(first.fruit);
        Assert.Equal(Color.white, second.fruitChild.GetComponent<Image>().color);
        Assert.NotEqual(Color.white, building.fruitChild.GetComponent<Image>().color);
        GridManager.instance.HighlightAllCells();

        // A drop onto a plot being built swaps the two cells: the construction flag moves to the
        // first cell and the other is left with zero fruits.
        Run("drag " + CellPath(first) + " " + CellPath(building));
        Assert.True(first.fruit.constructionInProgress);
        Assert.False(building.fruit.constructionInProgress);
        Assert.Equal(0, building.fruit.numOfFruits);

        // Two level 4 Apples are treated as the top level here, so no merge happens and both cells
        // stay filled.
        first.Set(new Fruit(COMMON.FruitType.Apple, 4));
        second.Set(new Fruit(COMMON.FruitType.Apple, 4));
        Assert.False(GridManager.instance.isMergePossible(second, first));
        Run("drag " + CellPath(second) + " " + CellPath(first));
        Assert.Equal(4, first.fruit.numOfFruits);
        Assert.True(second.isOccupied);
    }

    [Fact]
    public void OrdersSpendTheBudgetOnFruitsOfTheLevelAndJuicesFromLevelSeven()
    {
        NewGame();
        CustomerManager customers = CustomerManager.instance;
        for (int i = 0; i < 6; i++)
        {
            // Each order gets a budget of 39 coins at level 7; its price must come out between 1
            // and 40.
            customers.nextCustomerTotalCoins = 39;
            Customer(0).OnCollectCoinsButton();
            GridManager.instance.savedGameData.currentLevelNumber = 7;
            Run("wait 20.1");
            // The newest customer is the last child under Customers.
            CustomerData order = Customer(Find("Customers").transform.childCount - 1).customerData;

            float price = 0;
            // The price sums every fruit slot and juice slot, each weighted by its coin value, and
            // it must equal coinsToGive after truncation.
            for (int slot = 0; slot < 20; slot++)
                price += order.numFruitsRequired[slot] * customers.coinsForFruit[slot];
            for (int juice = 0; juice < 3; juice++)
                price += order.numJuiceRequired[juice] * customers.coinsForJuice[juice];
            Assert.Equal((int)price, order.coinsToGive);
            Assert.InRange(price, 1, 40);
            // At level 7 only the first 8 fruit slots and the first juice may be ordered.
            Assert.True(order.numFruitsRequired.Skip(8).All(count => count == 0));
            Assert.Equal(0, order.numJuiceRequired[1] + order.numJuiceRequired[2]);
        }
        // Over the six orders, at least one saved order must ask for the first juice.
        Assert.Contains(GridManager.instance.savedGameData.savedCustomerData, order => order.numJuiceRequired[0] > 0);
    }

    [Fact]
    public void ACustomerGlowsOnlyWithTheJuiceItOrdered()
    {
        NewGame();
        CustomerScript customer = Customer(0);
        customer.customerData.numFruitsRequired[0] = 0;
        customer.customerData.numJuiceRequired[0] = 1;

        // Blackcurrant juice must not satisfy an order for juice 0, but Orange juice must.
        Game.StoreJuice(COMMON.ShopType.Blackcurrant, 1);
        Assert.False(customer.enoughFoodAvailable);
        Game.StoreJuice(COMMON.ShopType.Orange, 1);
        Assert.True(customer.enoughFoodAvailable);
    }

    [Fact]
    public void LevelPointsCarryOverAndStopAtTheLastLevel()
    {
        NewGame();
        // Five points leave the game at level 1 with the label showing 2/6; the next 14 points
        // rise two levels, so leftover points carry over, and a huge amount stops at level 20.
        Game.AddPointsToLevel(5);
        Assert.Equal(1, Game.currentLevelOfGame);
        Assert.Equal("2/6", Text("Level points"));

        Game.AddPointsToLevel(4 + 9 + 1);
        Assert.Equal(3, Game.currentLevelOfGame);

        Game.AddPointsToLevel(100000);
        Assert.Equal(20, Game.currentLevelOfGame);
    }

    [Fact]
    public void TimeAwayFillsPlotsInPartAndFinishesJuice()
    {
        NewGame();
        Game.AddPointsToLevel(3);
        GridCell plot = BuyPlot("Apple");
        Run("click \"Shops button\"", "click \"Shops/Orange shop\"", "wait 60.1");
        GridCell2x2 shop = Shops().Single();
        Game.UpdateStorage(COMMON.FruitType.Orange, 10);
        // Ten oranges make one batch within 300.1 seconds, then a second batch starts and the game
        // pauses.
        Run("click \"" + shop.name + "\"", "click \"Shop panel/Not producing/Make juice\"", "wait 300.1");
        Run("click \"Shop panel/Not producing/Make juice\"", "pause");
        string plotName = plot.name;

        // Moving the save 400 seconds into the past must finish the second batch, giving 2 ready,
        // and fill the plot.
        MoveSaveTimeBack(TimeSpan.FromSeconds(400));
        Restart();
        Assert.Equal(2, Find(shop.name).GetComponent<GridCell2x2>().shop.quantityOfJuiceReady);
        Assert.True(Find(plotName).GetComponent<GridCell>().fruit.maxCapacity);

        Harvest(Find(plotName).GetComponent<GridCell>());
        Run("pause");
        // Six seconds after harvesting, the plot should hold only part of a load, between 2 and
        // 2.2.
        MoveSaveTimeBack(TimeSpan.FromSeconds(6));
        Restart();
        Assert.InRange(Find(plotName).GetComponent<GridCell>().fruit.harvestableAmount, 2f, 2.2f);
        Assert.False(Find(plotName).GetComponent<GridCell>().fruit.maxCapacity);
    }

    [Fact]
    public void APopupKeepsItsFirstMessageUntilClosed()
    {
        NewGame();
        for (int i = 0; i < 10; i++)
            Run("click \"Buy Apple\"");
        Assert.Equal("Not enough space", Text("Popup/Message"));
        Game.SetCoins(5);
        // A second failed purchase, now short of coins, must not replace the first message, and
        // the UI stays active until OK is clicked.
        Run("click \"Buy Apple\"");
        Assert.Equal("Not enough space", Text("Popup/Message"));
        Assert.True(Game.UIActive);

        Run("click Popup/OK");
        Assert.False(Active("Popup"));
        Assert.False(Game.UIActive);
    }
}
