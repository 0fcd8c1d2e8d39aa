/*
 * Holds the game's UI panels and switches them on and off. Each panel is described by a small
 * serializable group of references, most with an isScreenOn flag. Awake forces a known starting
 * state with only the main gameplay screen on, and Start hides purchase offers already saved as
 * bought in PlayerPrefs. Most toggle methods invert a flag, apply it with SetActive and report the
 * result through FireUIEvents, which raises GameManager's UI-open or UI-closed event. One popup
 * object serves three "not enough" messages by rewriting its child text. Two Toggle handlers write
 * values into COMMON.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so the Inspector can fill these references. isScreenOn matches the panel's real
/// active state only while it is changed through UIManager.
/// </summary>
[System.Serializable]
public class SettingsScreen
{
    public GameObject screen;
    public bool isScreenOn;
}

[System.Serializable]
public class MainGameplayScreen
{
    public GameObject screen;
    public bool isScreenOn;

    public GameObject storageBtn;
    public GameObject doubleSeedsBtn;
    public GameObject doubleSeedsGameobject;
    public GameObject xFruitsBtn;
    public GameObject xFruitsTimerGameobject;
    public GameObject coinsDestinationPos;
}

[System.Serializable]
public class StorageScreen
{
    public GameObject screen;
    public bool isScreenOn;

    public GameObject removeAdsIAPGameobject;
}

[System.Serializable]
public class ShopsPurchaseScreen
{
    public GameObject screen;
    public bool isScreenOn;

    public GameObject removeAdsIAPGameobject;
}

[System.Serializable]
public class ShopsRawMaterialRequirementsScreen
{
    public GameObject screen;
    public bool isScreenOn;
}

[System.Serializable]
public class FruitPropertiesScreen
{
    public GameObject screen;
    public bool isScreenOn;
    public GameObject accelerateProductionBtn;
}

/// <summary>
/// Its flag is not set in Awake, so it starts with whatever the Inspector holds.
/// </summary>
[System.Serializable]
public class ShopPropertiesScreen
{
    public GameObject screen;
    public Text shopNameText;
    public Image shopImage;
    public Image fruitTypeRequiredImage;
    public Text numFruitsRequiredText;
    public Text timeLeftText;
    public GameObject producingJuicePanel;
    public GameObject notProducingJuicePanel;
    public GameObject underConstructionPanel;
    public GameObject accelerateButton;
    public bool isScreenOn;
}

/// <summary>
/// Has no flag; UIManager reads whether it is open from Popup.activeSelf.
/// </summary>
[System.Serializable]
public class NotEnoughCoinsScreen
{
    public GameObject Popup;
}

[System.Serializable]
public class SellScreen
{
    public GameObject screen;
    public GameObject descriptionText;
    public bool isScreenOn;
}

[System.Serializable]
public class DoubleYourHarvestScreen
{
    public GameObject screen;
    public bool isScreenOn;
    public GameObject permanentDoubleHarvestIAPGameobject;
}

[System.Serializable]
public class XSeedsScreen
{
    public GameObject screen;
    public bool isScreenOn;
    public GameObject permanentDoubleSeedsIAPGameobject;
}

/// <summary>
/// TutorialManager indexes the children of allTutorialBGParent from 0 to 5, one per tutorial step.
/// </summary>
[System.Serializable]
public class TutorialScreen
{
    public GameObject screen;
    public bool isScreenOn;
    public GameObject handGameobject;
    public GameObject chatBubbleGameobject;
    public GameObject allTutorialBGParent;
}

public class UIManager : MonoBehaviour
{
    public static UIManager _instance;

    public SettingsScreen settingsScreen;
    public MainGameplayScreen mainGameplayScreen;
    public StorageScreen storageScreen;
    public ShopsPurchaseScreen shopsPurchaseScreen;
    public ShopsRawMaterialRequirementsScreen shopsRawMaterialRequirementsScreen;
    public FruitPropertiesScreen fruitPropertiesScreen;
    public ShopPropertiesScreen shopPropertiesScreen;
    public NotEnoughCoinsScreen notEnoughCoinsPopup;
    public SellScreen sellScreen;
    public DoubleYourHarvestScreen doubleYourHarvestScreen;
    public XSeedsScreen xSeedsScreen;
    public TutorialScreen tutorialScreen;

    public ScrollRect mainScrollRect;

    public Toggle doubleSeeds;
    public Toggle x2Fruits;

    public Sprite fruitPropertiesPanelNormal;
    public Sprite fruitPropertiesPanelBig;

    public Sprite shopPropertiesPanelNormal;
    public Sprite shopPropertiesPanelBig;

    void Awake()
    {
        _instance = this;

        // Stops the device screen from dimming or locking while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Each flag is set and then applied, so flag and object agree. The raw-material,
        // shop-properties and sell screens are not reset here.
        settingsScreen.isScreenOn = false;
        settingsScreen.screen.SetActive(settingsScreen.isScreenOn);

        mainGameplayScreen.isScreenOn = true;
        mainGameplayScreen.screen.SetActive(mainGameplayScreen.isScreenOn);

        storageScreen.isScreenOn = false;
        storageScreen.screen.SetActive(storageScreen.isScreenOn);

        shopsPurchaseScreen.isScreenOn = false;
        shopsPurchaseScreen.screen.SetActive(shopsPurchaseScreen.isScreenOn);

        fruitPropertiesScreen.isScreenOn = false;
        fruitPropertiesScreen.screen.SetActive(fruitPropertiesScreen.isScreenOn);

        doubleYourHarvestScreen.isScreenOn = false;
        doubleYourHarvestScreen.screen.SetActive(doubleYourHarvestScreen.isScreenOn);

        xSeedsScreen.isScreenOn = false;
        xSeedsScreen.screen.SetActive(xSeedsScreen.isScreenOn);

        // Starts off so that TutorialManager's first ToggleTutorialUIScreen call opens it.
        tutorialScreen.isScreenOn = false;
        tutorialScreen.screen.SetActive(tutorialScreen.isScreenOn);
    }

    void Start()
    {
        // Start runs after every Awake, so the IAP objects already have their starting active
        // state when purchase flags are applied.
        ToggleSomeIAPElementsIfAnyIAPComplete();
    }

    /// <summary>
    /// Any saved value other than "Yes", including a missing key, leaves the purchase offer
    /// visible.
    /// </summary>
    public void ToggleSomeIAPElementsIfAnyIAPComplete()
    {
        if (PlayerPrefs.GetString("RemoveAds") == "Yes")
        {
            storageScreen.removeAdsIAPGameobject.SetActive(false);
            shopsPurchaseScreen.removeAdsIAPGameobject.SetActive(false);
        }
        else
        {
            storageScreen.removeAdsIAPGameobject.SetActive(true);
            shopsPurchaseScreen.removeAdsIAPGameobject.SetActive(true);
        }

        if (PlayerPrefs.GetString("PermanentDoubleHarvest") == "Yes")
            doubleYourHarvestScreen.permanentDoubleHarvestIAPGameobject.SetActive(false);
        else
            doubleYourHarvestScreen.permanentDoubleHarvestIAPGameobject.SetActive(true);

        if (PlayerPrefs.GetString("PermanentDoubleSeeds") == "Yes")
            xSeedsScreen.permanentDoubleSeedsIAPGameobject.SetActive(false);
        else
            xSeedsScreen.permanentDoubleSeedsIAPGameobject.SetActive(true);

        // Also closes the four purchase-related panels, so calling this after a purchase hides the
        // bought offer and shuts any open store panel.
        storageScreen.isScreenOn = false;
        storageScreen.screen.SetActive(storageScreen.isScreenOn);

        shopsPurchaseScreen.isScreenOn = false;
        shopsPurchaseScreen.screen.SetActive(shopsPurchaseScreen.isScreenOn);

        doubleYourHarvestScreen.isScreenOn = false;
        doubleYourHarvestScreen.screen.SetActive(doubleYourHarvestScreen.isScreenOn);

        xSeedsScreen.isScreenOn = false;
        xSeedsScreen.screen.SetActive(xSeedsScreen.isScreenOn);
    }

    public void ToggleTutorialUIScreen()
    {
        // Flips without firing UI events, unlike most toggles here.
        tutorialScreen.isScreenOn = !tutorialScreen.isScreenOn;
        tutorialScreen.screen.SetActive(tutorialScreen.isScreenOn);
    }

    public void ToggleSettingsScreen()
    {
        settingsScreen.isScreenOn = !settingsScreen.isScreenOn;
        settingsScreen.screen.SetActive(settingsScreen.isScreenOn);

        FireUIEvents(settingsScreen.isScreenOn);
    }

    public void ToggleStorageScreen()
    {
        storageScreen.isScreenOn = !storageScreen.isScreenOn;
        storageScreen.screen.SetActive(storageScreen.isScreenOn);

        // Storage contents are refreshed only when the panel opens, not when it closes.
        if (storageScreen.isScreenOn)
        {
            GameManager.instance.UpdateStorageUI();
        }

        FireUIEvents(storageScreen.isScreenOn);
    }

    public void ToggleShopsPurchaseScreen()
    {
        shopsPurchaseScreen.isScreenOn = !shopsPurchaseScreen.isScreenOn;
        shopsPurchaseScreen.screen.SetActive(shopsPurchaseScreen.isScreenOn);

        FireUIEvents(shopsPurchaseScreen.isScreenOn);
    }

    /// <summary>
    /// Does not call FireUIEvents, so GameManager gets no open or close event for this panel.
    /// </summary>
    public void ToggleShopsRawMaterialRequirementsScreen()
    {
        shopsRawMaterialRequirementsScreen.isScreenOn = !shopsRawMaterialRequirementsScreen.isScreenOn;
        shopsRawMaterialRequirementsScreen.screen.SetActive(shopsRawMaterialRequirementsScreen.isScreenOn);
    }

    public void ToggleFruitPropertiesScreen()
    {
        fruitPropertiesScreen.isScreenOn = !fruitPropertiesScreen.isScreenOn;
        fruitPropertiesScreen.screen.SetActive(fruitPropertiesScreen.isScreenOn);

        FireUIEvents(fruitPropertiesScreen.isScreenOn);
    }

    /// <summary>
    /// Sets an explicit state. Calling it twice with the same value fires the same event twice.
    /// </summary>
    public void SetFruitPropertiesScreen(bool state)
    {
        fruitPropertiesScreen.isScreenOn = state;
        fruitPropertiesScreen.screen.SetActive(state);

        FireUIEvents(fruitPropertiesScreen.isScreenOn);
    }

    public void ToggleShopPropertiesScreen()
    {
        shopPropertiesScreen.isScreenOn = !shopPropertiesScreen.isScreenOn;
        shopPropertiesScreen.screen.SetActive(shopPropertiesScreen.isScreenOn);

        FireUIEvents(shopPropertiesScreen.isScreenOn);
    }

    public void ToggleSellScreen()
    {
        sellScreen.isScreenOn = !sellScreen.isScreenOn;
        sellScreen.screen.SetActive(sellScreen.isScreenOn);

        FireUIEvents(sellScreen.isScreenOn);
    }

    public void ToggleDoubleHarvestScreen()
    {
        doubleYourHarvestScreen.isScreenOn = !doubleYourHarvestScreen.isScreenOn;
        doubleYourHarvestScreen.screen.SetActive(doubleYourHarvestScreen.isScreenOn);

        FireUIEvents(doubleYourHarvestScreen.isScreenOn);
    }

    public void ToggleXSeedsPanelScreen()
    {
        xSeedsScreen.isScreenOn = !xSeedsScreen.isScreenOn;
        xSeedsScreen.screen.SetActive(xSeedsScreen.isScreenOn);

        FireUIEvents(xSeedsScreen.isScreenOn);
    }

    public void HideNotEnoughCoinsPopup()
    {
        notEnoughCoinsPopup.Popup.SetActive(false);

        // activeSelf is false right after SetActive(false), so this always raises the closed
        // event. It is skipped while the shop properties screen is showing.
        if (!shopPropertiesScreen.screen.activeSelf)
        {
            FireUIEvents(notEnoughCoinsPopup.Popup.activeSelf);
        }
    }

    public void ShowNotEnoughCoinsPopup()
    {
        // If the popup is already showing, it returns without changing the text or firing an
        // event, so the first message stays.
        if (notEnoughCoinsPopup.Popup.activeSelf)
        {
            return;
        }

        // Child 4 of the popup must carry a Text component; the other two messages share it.
        notEnoughCoinsPopup.Popup.transform.GetChild(4).GetComponent<Text>().text = "Not enough coins";

        notEnoughCoinsPopup.Popup.SetActive(true);

        FireUIEvents(notEnoughCoinsPopup.Popup.activeSelf);
    }

    public void ShowNotEnoughFruitsPopup()
    {
        if (notEnoughCoinsPopup.Popup.activeSelf)
        {
            return;
        }

        notEnoughCoinsPopup.Popup.transform.GetChild(4).GetComponent<Text>().text = "Not enough fruits";

        notEnoughCoinsPopup.Popup.SetActive(true);

        FireUIEvents(notEnoughCoinsPopup.Popup.activeSelf);
    }

    public void ShowNotEnoughSpacePopup()
    {
        if (notEnoughCoinsPopup.Popup.activeSelf)
        {
            return;
        }

        notEnoughCoinsPopup.Popup.transform.GetChild(4).GetComponent<Text>().text = "Not enough space";

        notEnoughCoinsPopup.Popup.SetActive(true);

        FireUIEvents(notEnoughCoinsPopup.Popup.activeSelf);
    }

    public void JustPurchasedTheRemoveAdsInApp()
    {
        Debug.Log("YOYO purchase successful");
    }

    /// <summary>
    /// Maps any panel state change to GameManager's open or closed event. Every caller passes the
    /// state after it has changed.
    /// </summary>
    void FireUIEvents(bool isOpen)
    {
        if (isOpen)
        {
            GameManager.instance.InvokeUIOpenEvent();
        }
        else
        {
            GameManager.instance.InvokeUIClosedEvent();
        }
    }

    public void OnToggleDoubleSeeds()
    {
        // Checked sets COMMON.startLevelOfFruits to 1, unchecked sets it to 0.
        if (doubleSeeds.isOn) COMMON.startLevelOfFruits = 1;
        else COMMON.startLevelOfFruits = 0;
    }

    public void OnToggleX2Fruits()
    {
        // Checked doubles the harvest multiplier to 2; unchecked restores 1.
        if (x2Fruits.isOn) COMMON.HarvestMultiplier = 2;
        else COMMON.HarvestMultiplier = 1;
    }
}
