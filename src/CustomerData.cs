/*
 * Stores one customer's order as a serializable record: how many of each fruit and juice they
 * want, the coins they pay, their sprite index, their number and their name. CustomerManager fills
 * it in and keeps it in the saved game data.
 */
using UnityEngine;

[System.Serializable]
public class CustomerData {
    
    public int customerSpriteIndex;
    public int[] numFruitsRequired = new int[COMMON.totalNumOfFruits];
    /// <summary>
    /// When an order is priced, each slot is multiplied by the matching entry of
    /// CustomerManager.coinsForJuice.
    /// </summary>
    public int[] numJuiceRequired = new int[3];
    public int coinsToGive;
    public int customerNumber;

    public string customerName;

   
    public void SetCoinsToGive(int numCoins)
    {
        coinsToGive = numCoins;
    }
    

    
    public void SetFruitRequirements(COMMON.FruitType fruitType, int _fruitsRequired)
    {
        // Value starts from 1, but we need the index to start from 0
        numFruitsRequired[((int)fruitType) - 1] = _fruitsRequired;
    }
    public void IncrementJuiceRequired(int _juiceIndex)
    {
        numJuiceRequired[_juiceIndex] ++;
    }
}
