using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene in the engine stand-in with a data folder of its own and plays it
/// with the typed commands.
/// </summary>
static class Farm
{
    public static string DataPath;

    public static void NewGame(bool tutorial = false)
    {
        DataPath = Path.Combine(Path.GetTempPath(), "farm-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("FARM_DATA_PATH", DataPath);
        if (!tutorial)
            PlayerPrefs.SetString("DidPlayedTutorialAlready", "Yes");
        Restart();
    }

    /// <summary>
    /// The next start of the app on the same data folder: statics start over as in a new process.
    /// </summary>
    public static void Restart()
    {
        PlayerLoop.Reset();
        UnityEngine.Random.InitState(7);
        SceneManager.RegisterScene(0, FarmScene.Build);
        PlayerLoop.LoadScene(0);
        PlayerLoop.Frame();
    }

    public static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
            PlayerLoop.Execute(command, output);
        return output.ToString();
    }

    /// <summary>
    /// Runs the commands and returns what the engine logged meanwhile.
    /// </summary>
    public static string Log(params string[] commands)
    {
        StringWriter log = new StringWriter();
        TextWriter error = Console.Error;
        Console.SetError(log);
        try
        {
            Run(commands);
        }
        finally
        {
            Console.SetError(error);
        }
        return log.ToString();
    }

    public static GameObject Find(string path)
    {
        return PlayerLoop.Find(path);
    }

    public static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    public static bool Active(string path)
    {
        return Find(path).activeInHierarchy;
    }

    public static GameManager Game
    {
        get { return GameManager.instance; }
    }

    public static int Coins
    {
        get { return Game.totalCoins; }
    }

    public static int Apples
    {
        get { return Game.totalFruitsAvailable[0]; }
    }

    public static GridCell Cell(int i)
    {
        return Find("GridCell (" + i + ")").GetComponent<GridCell>();
    }

    public static string CellPath(GridCell cell)
    {
        return "\"" + cell.name + "\"";
    }

    /// <summary>
    /// The cells holding a plot, in grid order.
    /// </summary>
    public static List<GridCell> Plots()
    {
        List<GridCell> plots = new List<GridCell>();
        Transform grid = Find("Grid").transform;
        for (int i = 0; i < grid.childCount; i++)
        {
            GridCell cell = grid.GetChild(i).GetComponent<GridCell>();
            if (cell.isOccupied && !cell.contains2x2Machine)
                plots.Add(cell);
        }
        return plots;
    }

    public static List<GridCell2x2> Shops()
    {
        List<GridCell2x2> shops = new List<GridCell2x2>();
        Transform spots = Find("Spots").transform;
        for (int i = 0; i < spots.childCount; i++)
        {
            GridCell2x2 spot = spots.GetChild(i).GetComponent<GridCell2x2>();
            if (spot.isOccupied)
                shops.Add(spot);
        }
        return shops;
    }

    public static CustomerScript Customer(int i)
    {
        return Find("Customers").transform.GetChild(i).GetComponent<CustomerScript>();
    }

    /// <summary>
    /// Buys a fruit with its button and waits until the new plot is built.
    /// </summary>
    public static GridCell BuyPlot(string fruit)
    {
        List<GridCell> before = Plots();
        Run("click \"Buy " + fruit + "\"");
        GridCell plot = Plots().Find(cell => !before.Contains(cell));
        Run("wait " + (plot.fruit.totalConstructionTime + 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        return plot;
    }

    /// <summary>
    /// Makes the save file say it was written that much earlier, as if the player had been away.
    /// </summary>
    public static void MoveSaveTimeBack(TimeSpan away)
    {
        string file = Path.Combine(DataPath, GridManager.instance.SaveFileName);
        BinaryFormatter formatter = new BinaryFormatter();
        SavedGameData data;
        using (FileStream stream = File.OpenRead(file))
            data = (SavedGameData)formatter.Deserialize(stream);
        data.timeLastSaved -= away;
        using (FileStream stream = File.Create(file))
            formatter.Serialize(stream, data);
    }

    /// <summary>
    /// Buys a fruit and waits until the new plot is full.
    /// </summary>
    public static GridCell RipePlot(string fruit)
    {
        GridCell plot = BuyPlot(fruit);
        Run("wait " + (plot.fruit.storageCapacity * plot.fruit.productionRate + 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        return plot;
    }

    public static void Harvest(params GridCell[] cells)
    {
        string command = "drag Basket";
        foreach (GridCell cell in cells)
            command += " " + CellPath(cell);
        Run(command);
    }
}
