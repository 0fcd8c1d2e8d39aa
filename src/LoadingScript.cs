using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the fruit buy buttons of the shop menu.
/// </summary>
public class LoadingScript : MonoBehaviour
{
    public static LoadingScript instance;

    public Transform buyFruitsParent;
    public GameObject buyFruitPrefab;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// One button per fruit type after Empty, in enum order, so child 0 is the Apple; a fruit
    /// stays locked until the level reaches its slot.
    /// </summary>
    public void InstatiateBuyFruitPrefabs()
    {
        for (int i = (int)COMMON.FruitType.Apple; i <= (int)COMMON.FruitType.Leaf; i++)
        {
            COMMON.FruitType type = (COMMON.FruitType)i;
            GameObject buyButton = Instantiate(buyFruitPrefab, buyFruitsParent);
            buyButton.name = "Buy " + type;

            FruitData fruitData = buyButton.GetComponent<FruitData>();
            fruitData.type = type;
            fruitData.coinsRequiredToBuy = FruitProductionData.instance.GetBuyPrice(type);
            buyButton.transform.GetChild(0).GetComponent<Image>().sprite = FruitSpritesManager.instance.GetFruitSprite(type, 0);
            fruitData.SetLocked(i - 1 > GameManager.instance.currentLevelOfGame);
        }
    }
}
