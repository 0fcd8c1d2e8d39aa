using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Buy state of one locked grid cell: a buyable cell shows its price, and a tap buys it.
/// </summary>
public class GridUnlockHandler : MonoBehaviour, IPointerClickHandler
{
    public int price;
    public Image priceImage;
    public Text priceText;

    GridCell gridCell;

    void Awake()
    {
        gridCell = GetComponent<GridCell>();
    }

    /// <summary>
    /// Cells that the scene marks as buyable (canBuy) show their price from the start.
    /// </summary>
    public void InitializeUnlockProperties()
    {
        priceImage.gameObject.SetActive(false);
        if (gridCell.canBuy)
        {
            SetGridCellToCanBuy(price);
        }
    }

    public void SetGridCellToCanBuy(int _price)
    {
        price = _price;
        gridCell.canBuy = true;

        GetComponent<Image>().sprite = FruitSpritesManager.instance.buyGridCellSprite;
        GetComponent<Image>().color = Color.white;
        GetComponent<Image>().enabled = true;

        priceImage.sprite = FruitSpritesManager.instance.buyGridPriceSprite;
        priceText.text = price.ToString();
        priceImage.gameObject.SetActive(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!gridCell.isLocked || !gridCell.canBuy)
            return;

        if (GameManager.instance.totalCoins < price)
        {
            UIManager._instance.ShowNotEnoughCoinsPopup();
            return;
        }

        GameManager.instance.SetCoins(GameManager.instance.totalCoins - price);
        UnlockGridCell();
    }

    public void UnlockGridCell()
    {
        gridCell.canBuy = false;
        priceImage.gameObject.SetActive(false);
        GridManager.instance.UnlockGridCell(gridCell);
    }
}
