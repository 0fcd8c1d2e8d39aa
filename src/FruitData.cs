/*
 * Makes a fruit shop button send its click to GameManager.OnSelectFruit and shows its price.
 * SetLocked greys the button out and hides two child elements.
 */
using UnityEngine;
using UnityEngine.UI;

public class FruitData : MonoBehaviour
{
    public COMMON.FruitType type;
    public bool isLocked;
    public int coinsRequiredToBuy;
    public Text coinsText;

    void OnEnable()
    {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            GameManager.instance.OnSelectFruit(btn);
        });
    }

    void OnDisable()
    {
        // Paired with OnEnable so that disabling and re-enabling does not stack duplicate click
        // handlers. RemoveAllListeners leaves listeners assigned in the inspector in place.
        GetComponent<Button>().onClick.RemoveAllListeners();
    }

    void Start()
    {
        coinsText.text = coinsRequiredToBuy.ToString();
    }

    public void SetLocked(bool _locked)
    {
        if (_locked)
        {
            isLocked = true;
            GetComponent<Button>().interactable = false;
            // Dims the icon to mid grey; unlocking restores white.
            transform.GetChild(0).GetComponent<Image>().color = new Color32(100, 100, 100, 255);
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(false);
        }
        else
        {
            isLocked = false;
            GetComponent<Button>().interactable = true;
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }
    }
}
