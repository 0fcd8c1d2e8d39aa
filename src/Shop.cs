/// <summary>
/// Runtime state of one juice shop on a 2x2 spot.
/// </summary>
[System.Serializable]
public class Shop
{
    public COMMON.ShopType shopType;

    public bool constructionInProgress;
    public float totalConstructionTime;
    public float constructionTimeLeft;

    public bool isProducing;
    public float timeLeftForProduction;
    public bool containsJuice;
    public int quantityOfJuiceReady;
    public int juiceQuantityPerCycle = 1;
    public int numFruitsRequiredToMakeJuice;

    public Shop(COMMON.ShopType type)
    {
        shopType = type;
    }
}
