/*
 * Holds shared game-wide values: the fruit and shop kinds as enums, plus static counters and
 * multipliers that other classes read.
 */
using UnityEngine;
using System;

[System.Serializable]
public class COMMON
{ 
    [System.Serializable]
    public enum FruitType
    {
        /// <summary>
        /// Empty takes the value 0, so every real fruit is 1 or higher.
        /// </summary>
        Empty,
        Apple,
        Banana,
        Blackcurrant,
        Peach,
        Orange,
        Pomegranate,
        Watermelon,
        Acorn,
        Strawberry,
        Raspberry,
        Cherry,
        Lemon,
        Carrot,
        Pear,
        DragonFruit,
        Coconut,
        Kiwi,
        Pineapple,
        Mango,
        Lychi,
        Leaf
    }

    [System.Serializable]
    public enum ShopType
    {
        Empty,
        Orange,
        Blackcurrant,
        Pomegranate
    }
    /// <summary>
    /// Sets the length of CustomerData's per-fruit requirement array.
    /// </summary>
    public static int totalNumOfFruits = 20;
    public static int startLevelOfFruits;
    public static int HarvestMultiplier = 1;
    public static int tempCoinsMultiplier = 1;
    float timer;
    float minutes;
    float seconds;

    public static int numColumns;
}
