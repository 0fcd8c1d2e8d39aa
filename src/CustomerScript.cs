/*
 * Runs one customer order card. It compares the customer's required fruit and juice counts with
 * the stock totals held by GameManager, and switches between two visual states when the stock
 * crosses that requirement. The check runs once in Start and again on every fruitsUpdatedEvent. A
 * tap counts only if pointer-down and pointer-up land within 9 pixels on each axis while the
 * pointer is over the card; it opens an info panel that lists required and available amounts, and
 * a left click off the card closes it outside the tutorial. Collecting pays the reward, deducts
 * the goods, destroys this card and asks CustomerManager for a replacement.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CustomerScript : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public CustomerData customerData;
    public GameObject gameobjectsWhenNotAllItemsCollected;
    public GameObject gameobjectWhenAllItemsCollected;

    public GameObject InfoAllItemsCollected;
    public GameObject InfoAllItemsNotCollected;

    public Text coinsToGiveText;
    public Text appleFruitRequired;
    public Text peachFruitRequired;
    public Text appleFruitAvailable;
    public Text peachFruitAvailable;
    public int customerNumber;
    public bool enoughFoodAvailable;

    bool isGlowing;
    bool infoActive;

    public GameObject RequiredFruitsParent;
    public GameObject RequiredFruitsWithNumParent;
    public GameObject RequiredFruitsAvailableParent;
    public Text nameText;

    void Awake()
    {
        // Starts in the not-enough state to match isGlowing's default of false, because
        // CheckIfAvailableFruitsEnough only toggles these objects when that flag changes.
        gameobjectWhenAllItemsCollected.SetActive(false);
        gameobjectsWhenNotAllItemsCollected.SetActive(true);
    }

    void Start()
    {
        coinsToGiveText.text = customerData.coinsToGive.ToString();
        GameManager.instance.fruitsUpdatedEvent.AddListener(CheckIfAvailableFruitsEnough);
        isGlowing = false;
        // Evaluates the starting stock now instead of waiting for the first fruitsUpdatedEvent.
        CheckIfAvailableFruitsEnough();

    }

    /// <summary>
    /// Screen position recorded on pointer-down and compared on pointer-up to tell a tap from a
    /// drag. It is not overwritten while the panel is open.
    /// </summary>
    Vector2 mousePosDown;
    /// <summary>
    /// Set by the enter and exit callbacks. OnPointerUp uses it to confirm a tap, and Update uses
    /// it to detect clicks elsewhere.
    /// </summary>
    bool mouseOverMe;

    public void OnPointerUp(PointerEventData eventData)
    {
        // Three guards in order: the panel is already open, the pointer moved too far since
        // pointer-down, or the pointer is no longer over the card. Any one of them cancels the
        // tap.
        if (infoActive)
            return;

        if (!IsItCloseEnough(mousePosDown, Input.mousePosition))
            return;

        if (!mouseOverMe)
            return;

        // During the tutorial, tapping a customer advances it from step 3 to step 4.
        if (TutorialManager._instance.isTutorialOn)
        {
            TutorialManager._instance.Step3CompleteMoveToStep4();
        }

        infoActive = true;

        // The fourth child is the info panel; Update hides it again.
        transform.GetChild(3).gameObject.SetActive(true);

        if (IsEnoughFoodAvailable())
        {
            InfoAllItemsCollected.SetActive(true);
            InfoAllItemsNotCollected.SetActive(false);

            // Fruit rows sit at the child index equal to the fruit index. Rows with no requirement
            // are skipped and keep their old text, since UpdateFruitsInfo hides them.
            for (int i = 0; i < customerData.numFruitsRequired.Length; i++)
            {
                if (customerData.numFruitsRequired[i] <= 0)
                {
                    continue;
                }

                RequiredFruitsWithNumParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = customerData.numFruitsRequired[i].ToString();
                RequiredFruitsAvailableParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = GameManager.instance.totalFruitsAvailable[i].ToString();
            }

            // Juice rows live at children 20 to 22 of the same parents, so child 21 reads
            // numJuiceRequired[1] and totalJuiceAvailable[1].
            for (int i = 20; i <= 22; i++)
            {
                if (customerData.numJuiceRequired[i - 20] <= 0)
                {
                    continue;
                }

                RequiredFruitsWithNumParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = customerData.numJuiceRequired[i - 20].ToString();
                RequiredFruitsAvailableParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = GameManager.instance.totalJuiceAvailable[i - 20].ToString();
            }

            coinsToGiveText.text = customerData.coinsToGive.ToString();
            // Also writes the reward into a Text reached by a fixed child path four levels below
            // the info panel, so reordering that hierarchy breaks this line.
            transform.GetChild(3).GetChild(2).GetChild(0).GetChild(2).GetComponent<Text>().text = customerData.coinsToGive.ToString();
        }
        else
        {
            InfoAllItemsCollected.SetActive(false);
            InfoAllItemsNotCollected.SetActive(true);

            for (int i = 0; i < customerData.numFruitsRequired.Length; i++)
            {
                if (customerData.numFruitsRequired[i] <= 0)
                {
                    continue;
                }

                RequiredFruitsWithNumParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = customerData.numFruitsRequired[i].ToString();
                RequiredFruitsAvailableParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = GameManager.instance.totalFruitsAvailable[i].ToString();
            }

            for (int i = 20; i <= 22; i++)
            {
                if (customerData.numJuiceRequired[i - 20] <= 0)
                {
                    continue;
                }

                RequiredFruitsWithNumParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = customerData.numJuiceRequired[i - 20].ToString();
                RequiredFruitsAvailableParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = GameManager.instance.totalJuiceAvailable[i - 20].ToString();
            }
        }


    }

    public void Update()
    {
        // While the panel is open, a left click that starts off the card closes it. During the
        // tutorial the panel stays up.
        if (!infoActive)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            if (!mouseOverMe)
                if (!TutorialManager._instance.isTutorialOn)
                {
                    infoActive = false;
                    transform.GetChild(3).gameObject.SetActive(false);
                }
        }
    }

    bool IsItCloseEnough(Vector2 mouseDown, Vector2 mouseUp)
    {
        // Each axis is checked separately against 9 pixels, so the allowed area is a square. Down
        // (100,100) and up (106,108) pass, while up (100,110) fails on y.
        if (Mathf.Abs(mouseDown.x - mouseUp.x) > 9f)
        {
            return false;
        }
        if (Mathf.Abs(mouseDown.y - mouseUp.y) > 9f)
            return false;
        return true;
    }

    /// <summary>
    /// Shows only the rows this customer needs, in all three parents, and writes the required
    /// counts. Available counts are filled in later by OnPointerUp.
    /// </summary>
    public void UpdateFruitsInfo()
    {
        for (int i = 0; i < customerData.numFruitsRequired.Length; i++)
        {
            if (customerData.numFruitsRequired[i] > 0)
            {
                RequiredFruitsParent.transform.GetChild(i).gameObject.SetActive(true);
                RequiredFruitsWithNumParent.transform.GetChild(i).gameObject.SetActive(true);
                RequiredFruitsWithNumParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = customerData.numFruitsRequired[i].ToString();
                RequiredFruitsAvailableParent.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                RequiredFruitsParent.transform.GetChild(i).gameObject.SetActive(false);
                RequiredFruitsWithNumParent.transform.GetChild(i).gameObject.SetActive(false);
                RequiredFruitsAvailableParent.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        for (int i = 20; i <= 22; i++)
        {
            if (customerData.numJuiceRequired[i - 20] > 0)
            {
                RequiredFruitsParent.transform.GetChild(i).gameObject.SetActive(true);
                RequiredFruitsWithNumParent.transform.GetChild(i).gameObject.SetActive(true);
                RequiredFruitsWithNumParent.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = customerData.numJuiceRequired[i - 20].ToString();
                RequiredFruitsAvailableParent.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                RequiredFruitsParent.transform.GetChild(i).gameObject.SetActive(false);
                RequiredFruitsWithNumParent.transform.GetChild(i).gameObject.SetActive(false);
                RequiredFruitsAvailableParent.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Order matters: goods are deducted and coins paid before the card is removed. Unity defers
    /// Destroy to the end of the frame, so customerData and transform are still readable for the
    /// coin effect below.
    /// </summary>
    public void OnCollectCoinsButton()
    {

        CustomerManager.instance.howManyFarmersPurchasedAProductSinceGameStart++;
        GoogleMobileAdsDemoScript.Instance.ShowInterstitialAd();
        GameManager.instance.AddPointsToLevel(customerData.coinsToGive);
        TransferCoins();
        CustomerManager.instance.RemoveCustomer(this);
        KillCustomer();
        CustomerManager.instance.AddNewCustomer();

        // Coin visuals are capped at 5, so a reward of 12 spawns 5 and a reward of 3 spawns 3.
        GameManager.instance.TestInstantiateCoins(customerData.coinsToGive > 5 ? 5 : customerData.coinsToGive, transform.position);

        if (TutorialManager._instance.isTutorialOn)
        {
            TutorialManager._instance.Step4CompleteMoveToStep5();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (infoActive)
            return;
        mousePosDown = Input.mousePosition;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseOverMe = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mouseOverMe = false;
    }

    /// <summary>
    /// Fruit index i maps to FruitType i + 1, since the fruit enum starts its real types at 1.
    /// Juice index i maps to ShopType i + 1 in the same way.
    /// </summary>
    private void TransferCoins()
    {
        for (int i = 0; i < customerData.numFruitsRequired.Length; i++)
        {
            GameManager.instance.GiveFruits(customerData.numFruitsRequired[i], (COMMON.FruitType)(i + 1));
        }
        for (int i = 0; i < customerData.numJuiceRequired.Length; i++)
        {
            // Juice amounts are negated before StoreJuice, so a requirement of 2 is passed as -2.
            GameManager.instance.StoreJuice((COMMON.ShopType)(i + 1), -customerData.numJuiceRequired[i]);
        }
        GameManager.instance.GetCoins(customerData.coinsToGive);
    }

    public void SetCoinsToGive(int numCoins)
    {
        customerData.SetCoinsToGive(numCoins);
        // Reads the label value back from customerData, so it shows whatever SetCoinsToGive
        // stored.
        coinsToGiveText.text = customerData.coinsToGive.ToString();
    }

    public void CheckIfAvailableFruitsEnough()
    {
        // isGlowing records which state is on screen. Objects are toggled only on a change, so
        // repeated events with the same result do nothing.
        if (IsEnoughFoodAvailable() && !isGlowing)
        {
            enoughFoodAvailable = true;
            isGlowing = true;
            gameobjectWhenAllItemsCollected.SetActive(true);
            gameobjectsWhenNotAllItemsCollected.SetActive(false);
        }

        if (!IsEnoughFoodAvailable() && isGlowing)
        {
            gameobjectWhenAllItemsCollected.SetActive(false);
            gameobjectsWhenNotAllItemsCollected.SetActive(true);
            enoughFoodAvailable = false;
            isGlowing = false;
        }
    }

    private bool IsEnoughFoodAvailable()
    {
        // Any single shortfall makes the result false. Fruits are compared index by index against
        // totalFruitsAvailable, and juices against three separate per-juice totals.
        bool enough = true;
        for (int i = 0; i < customerData.numFruitsRequired.Length; i++)
        {
            if (GameManager.instance.totalFruitsAvailable[i] < customerData.numFruitsRequired[i])
            {
                enough = false;
            }
        }

        if (GameManager.instance.totalOrangeJuiceAvailable < customerData.numJuiceRequired[0])
            enough = false;

        if (GameManager.instance.totalBlackcurrantJuiceAvailable < customerData.numJuiceRequired[1])
            enough = false;

        if (GameManager.instance.totalPomegranateJuiceAvailable < customerData.numJuiceRequired[2])
            enough = false;

        return enough;
    }

    private void KillCustomer()
    {
        // Updates the manager's count first. The object itself remains until the frame ends.
        CustomerManager.instance.UpdateCurrentCustomersNum();
        Destroy(gameObject);
    }

    public void UpdateNameUI()
    {
        // Not called within this class, so the label changes only when another script invokes it.
        nameText.text = customerData.customerName;
    }
}
