using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: registers the farm scene as scene 0, loads it and plays it from typed commands.
/// </summary>
public static class Program
{
    public static void Main()
    {
        SceneManager.RegisterScene(0, FarmScene.Build);
        PlayerLoop.LoadScene(0);
        PlayerLoop.Frame();
        PlayerLoop.Run(Console.In, Console.Out);
    }
}
