/*
 * Creates, loads, times and removes the customers placed under customerParentTransform, and keeps
 * GridManager's saved customer list in step. A new game calls CreateFirst10Customers. A loaded
 * game calls LoadCustomers, which rebuilds the saved customers and queues more until there are
 * ten. Each queued customer is a placeholder with a 20-second CustomerTimer coroutine. Its
 * callback, CustomerReadyToBeCreated, swaps the placeholder for a customer whose order is built
 * from a coin budget, then starts the next timer if more are queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class CustomerManager : MonoBehaviour
{
    public static CustomerManager instance;
    /// <summary>
    /// True while a placeholder and its timer exist. It is set in the same calls that assign
    /// queuedCustomer and customerTimer, which FixedUpdate and CustomerReadyToBeCreated read only
    /// while it is true.
    /// </summary>
    bool CustomerCreationInProgress;

    public int maxCustomersAtATime;
    public int currentNumCustomers;

    int minutes;
    int seconds;

    public int customerNumber;



    public GameObject GenericCustomerPrefab;
    public GameObject queuedCustomerPrefab;
   public Transform customerParentTransform;
    GameObject customerQueuedGameObject;
    /// <summary>
    /// Number of customers still to be created. CustomerReadyToBeCreated takes one off for each
    /// finished timer and chains another timer while any remain.
    /// </summary>
    int numQueuedCustomers;
    GameObject queuedCustomer;

    CustomerTimer customerTimer;

    public Text timerForNewCustomerText;

    List<CustomerTimer> allCustomerTimers = new List<CustomerTimer>();

    /// <summary>
    /// Coin budget for the next generated order. LoadCustomers sets it to the last saved customer's
    /// coins and AddNewCustomer adds one. CustomerReadyToBeCreated multiplies a local copy of it,
    /// so the stored value is unchanged.
    /// </summary>
    public int nextCustomerTotalCoins;
    #region names
    string[] allMealNames = new string[] { "Breakfast", "Lunch", "Dinner" };

    string[] allNames = new string[] {
        "James","Mary","John","Patricia","Robert","Jennifer","Michael","Elizabeth","William","Linda","David","Barbara",
        "Richard","Susan","Joseph","Jessica","Thomas","Margaret","Charles","Sarah","Christopher","Karen","Daniel","Nancy","Matthew",
        "Betty","Anthony","Lisa","Donald","Dorothy","Mark","Sandra","Paul","Ashley","Steven","Kimberly","Andrew","Donna","Kenneth",
        "Carol","George","Michelle","Joshua","Emily","Kevin","Amanda","Brian","Helen","Edward","Melissa","Ronald","Deborah","Timothy",
        "Stephanie","Jason","Laura","Jeffrey","Rebecca","Ryan","Sharon","Gary","Cynthia","Jacob","Kathleen","Nicholas","Amy","Eric",
        "Shirley","Stephen","Anna","Jonathan","Angela","Larry","Ruth","Justin","Brenda","Scott","Pamela","Frank","Nicole","Brandon",
        "Katherine","Raymond","Virginia","Gregory","Catherine","Benjamin","Christine","Samuel","Samantha","Patrick","Debra","Alexander",
        "Janet","Jack","Rachel","Dennis","Carolyn","Jerry","Emma","Tyler","Maria","Aaron","Heather","Henry","Diane","Douglas","Julie",
        "Jose","Joyce","Peter","Evelyn","Adam","Frances","Zachary","Joan","Nathan","Christina","Walter","Kelly","Harold","Victoria","Kyle",
        "Lauren","Carl","Martha","Arthur","Judith","Gerald","Cheryl","Roger","Megan","Keith","Andrea","Jeremy","Ann","Terry","Alice","Lawrence",
        "Jean","Sean","Doris","Christian","Jacqueline","Albert","Kathryn","Joe","Hannah","Ethan","Olivia","Austin","Gloria","Jesse","Marie","Willie",
        "Teresa","Billy","Sara","Bryan","Janice","Bruce","Julia","Jordan","Grace","Ralph","Judy","Roy","Theresa","Noah","Rose","Dylan",
        "Beverly","Eugene","Denise","Wayne","Marilyn","Alan","Amber","Juan","Madison","Louis","Danielle","Russell","Brittany","Gabriel","Diana",
        "Randy","Abigail","Philip","Jane","Harry","Natalie","Vincent","Lori","Bobby","Tiffany","Johnny","Alexis","Logan","Kayla"
    };
    /// <summary>
    /// For these sprite indices, GetRandomName draws from even positions of allNames; every other
    /// sprite draws from odd positions.
    /// </summary>
    public List<int> maleIndices = new List<int>();

    #endregion
    /// <summary>
    /// Sprite indices now shown. SetRandomCustomerSprite picks only indices outside this list, and
    /// RemoveCustomer frees one.
    /// </summary>
    List<int> listOfUsedSpriteIndices = new List<int>();

    void Awake()
    {
        instance = this;


    }

    private void Start()
    {
        // Starts at the configured maximum; UpdateCurrentCustomersNum lowers it and each generated
        // customer raises it.
        currentNumCustomers = maxCustomersAtATime;
    }

    /// <summary>
    /// Moves a random index by at most one step. For a sprite in maleIndices an odd pick drops to
    /// the even index below it (5 becomes 4); for any other sprite an even pick drops to the odd
    /// index below it (4 becomes 3).
    /// </summary>
    public string GetRandomName(int _spriteIndex)
    {
        int randomNameIndex = Random.Range(0, allNames.Length);
        if (maleIndices.Contains(_spriteIndex))
        {
            if (randomNameIndex % 2 != 0)
                randomNameIndex--;
        }
        else
        {
            if (randomNameIndex % 2 == 0)
                randomNameIndex--;
        }

        // A female pick of index 0 becomes -1 and moves to 1, the first female name.
        if (randomNameIndex < 0)
            randomNameIndex = 1;

        return allNames[randomNameIndex];
    }

    #region Question
    /// <summary>
    /// Builds ten apple-only customers numbered 1 to 10. The first three want one apple each, then
    /// (i / 2) + 1 gives 2, 3, 3, 4, 4, 5, 5 for i = 3 to 9. Coins are half the apples rounded up,
    /// so 5 apples pay 3.
    /// </summary>
    public void CreateFirst10Customers()
    {
        customerNumber = 0;
        for (int i = 0; i < 10; i++)
        {
            customerNumber++;
            int numApples;
            GameObject newCustomer = Instantiate(GenericCustomerPrefab, customerParentTransform);

            if (i < 3)
            {
                numApples = 1; 
            }
            else
            {
                numApples = (i / 2) + 1;
            }


            newCustomer.GetComponent<CustomerScript>().customerData.SetFruitRequirements(COMMON.FruitType.Apple, numApples);
            newCustomer.GetComponent<CustomerScript>().SetCoinsToGive(CalculateCoins(numApples));

            newCustomer.GetComponent<CustomerScript>().CheckIfAvailableFruitsEnough();
            newCustomer.GetComponent<CustomerScript>().customerData.customerNumber = customerNumber;
            newCustomer.GetComponent<CustomerScript>().UpdateFruitsInfo();

            SetRandomCustomerSprite(newCustomer);

            newCustomer.GetComponent<CustomerScript>().customerData.customerName = GetRandomName(newCustomer.GetComponent<CustomerScript>().customerData.customerSpriteIndex) + " 's " +  allMealNames[UnityEngine.Random.Range(0, allMealNames.Length)];
            newCustomer.GetComponent<CustomerScript>().UpdateNameUI();
            // Each order is added to the saved list, and lastCustomerNumber follows the running
            // count, ending at 10.
            GridManager.instance.savedGameData.savedCustomerData.Add(newCustomer.GetComponent<CustomerScript>().customerData);
            GridManager.instance.savedGameData.lastCustomerNumber = customerNumber;
        }
    }



    /// <summary>
    /// Rebuilds customers from GridManager's saved list in order, copying the saved fruit and juice
    /// arrays, coins, number, name and sprite. Each restored sprite is recorded so later random
    /// sprites avoid it. nextCustomerTotalCoins and lastCustomerNumber end at the values of the
    /// last saved entry.
    /// </summary>
    public void LoadCustomers()
    {
        for (int i = 0; i < GridManager.instance.savedGameData.savedCustomerData.Count; i++)
        {
            customerNumber++;

            GameObject newCustomer = Instantiate(GenericCustomerPrefab, customerParentTransform);
            newCustomer.GetComponent<CustomerScript>().customerData.SetFruitRequirements(COMMON.FruitType.Apple, GridManager.instance.savedGameData.savedCustomerData[i].numFruitsRequired[0]);
            newCustomer.GetComponent<CustomerScript>().SetCoinsToGive(GridManager.instance.savedGameData.savedCustomerData[i].coinsToGive);
            newCustomer.GetComponent<CustomerScript>().customerData.customerNumber = GridManager.instance.savedGameData.savedCustomerData[i].customerNumber;
            newCustomer.GetComponent<CustomerScript>().customerData.customerName = GridManager.instance.savedGameData.savedCustomerData[i].customerName;
            newCustomer.GetComponent<CustomerScript>().UpdateNameUI();
            newCustomer.GetComponent<CustomerScript>().customerData.numFruitsRequired = GridManager.instance.savedGameData.savedCustomerData[i].numFruitsRequired;
            newCustomer.GetComponent<CustomerScript>().customerData.numJuiceRequired = GridManager.instance.savedGameData.savedCustomerData[i].numJuiceRequired;
            newCustomer.GetComponent<CustomerScript>().UpdateFruitsInfo();
            newCustomer.GetComponent<CustomerScript>().CheckIfAvailableFruitsEnough();
            SetCustomerSprite(newCustomer, GridManager.instance.savedGameData.savedCustomerData[i].customerSpriteIndex);
            listOfUsedSpriteIndices.Add(newCustomer.GetComponent<CustomerScript>().customerData.customerSpriteIndex);
            nextCustomerTotalCoins = GridManager.instance.savedGameData.savedCustomerData[i].coinsToGive;
            GridManager.instance.savedGameData.lastCustomerNumber = newCustomer.GetComponent<CustomerScript>().customerData.customerNumber;


        }
        // Refills the line to ten: with 7 saved, 3 are queued and one timer starts, and the rest
        // follow one after another.
        if (GridManager.instance.savedGameData.savedCustomerData.Count < 10)
        {
            numQueuedCustomers = 10 - GridManager.instance.savedGameData.savedCustomerData.Count;
            CreateNewCustomerWaiting();
        }

    }
    float timer;
    /// <summary>
    /// Writes the running countdown into the placeholder's fourth child, so 65 shows 1:05 and 20
    /// shows 0:20.
    /// </summary>
    private void FixedUpdate()
    {
        if (CustomerCreationInProgress)
        {
            timer = customerTimer.timeLeft;

            minutes = Mathf.FloorToInt(timer / 60);
            seconds = Mathf.FloorToInt(timer - minutes * 60);

            string currentTimeText = string.Format("{0:0}:{1:00}", minutes, seconds);

            queuedCustomer.transform.GetChild(3).GetComponent<Text>().text = currentTimeText;


        }
    }
    public void UpdateCurrentCustomersNum()
    {     
            currentNumCustomers--;   
    }
    /// <summary>
    /// Spawns a placeholder and starts a 20-second CustomerTimer coroutine on this component;
    /// CustomerReadyToBeCreated runs when it reaches zero. It leaves numQueuedCustomers alone, so
    /// the caller sets that first.
    /// </summary>
    public void CreateNewCustomerWaiting()
    {
        queuedCustomer = Instantiate(queuedCustomerPrefab, customerParentTransform);

        CustomerCreationInProgress = true;
        customerTimer = new CustomerTimer();

        StartCoroutine(customerTimer.Timer(20, customerNumber,(int num)=>
          {
              CustomerReadyToBeCreated(num);
          }));

        allCustomerTimers.Add(customerTimer);
    }

    public List<float> coinsForFruit;
    public List<float> coinsForJuice;
    /// <summary>
    /// Raises the next budget by one and adds one customer to the queue. A placeholder and timer
    /// start only when the queue was empty; otherwise the running chain takes the extra customer.
    /// Starting from 0 queued, one call starts a timer and leaves 1 queued.
    /// </summary>
    public void AddNewCustomer()
    {
        nextCustomerTotalCoins++;

		if (numQueuedCustomers == 0)
		{
			queuedCustomer = Instantiate(queuedCustomerPrefab, customerParentTransform);

			CustomerCreationInProgress = true;
			customerTimer = new CustomerTimer();

			StartCoroutine(customerTimer.Timer(20, customerNumber, (int num) =>
			  {
				  CustomerReadyToBeCreated(num);
			  }));

			allCustomerTimers.Add(customerTimer);
		}

            numQueuedCustomers++;
        
    }
   
    /// <summary>
    /// Frees the customer's sprite index and deletes its save entry, matched by customerNumber. If
    /// several entries match, the last one is removed; if none match, the list is unchanged.
    /// </summary>
    public void RemoveCustomer(CustomerScript _customer)
    {
        bool matchFound = false;
        int customerIndex = 0;

        listOfUsedSpriteIndices.Remove(_customer.customerData.customerSpriteIndex);

        for (int i=0;i< GridManager.instance.savedGameData.savedCustomerData.Count;i++)
        {
            if(GridManager.instance.savedGameData.savedCustomerData[i].customerNumber == _customer.customerData.customerNumber)
            {
                matchFound = true;
                customerIndex = i;
                
            }
        }
        if (matchFound)
        {
            GridManager.instance.savedGameData.savedCustomerData.RemoveAt(customerIndex);
        }

    }

    
    public int howManyFarmersPurchasedAProductSinceGameStart;
    /// <summary>
    /// Turns a finished timer into a real customer. It spends a coin budget on a random mix of
    /// unlocked fruits and juices, prices the order from the full price lists and saves it. While
    /// customers remain queued, it starts the next placeholder and timer.
    /// </summary>
    private void CustomerReadyToBeCreated(int customerNum)
    {
        numQueuedCustomers--;

        customerNumber++;
        if (CustomerCreationInProgress)
        {
            Destroy(queuedCustomer.gameObject);
            GameObject newCustomer = Instantiate(GenericCustomerPrefab, customerParentTransform);

            CustomerScript newCustomerScript = newCustomer.GetComponent<CustomerScript>();

            int numApples = CalculateAppleRequirement();
            newCustomerScript.SetCoinsToGive(CalculateCoins(numApples));
            newCustomerScript.CheckIfAvailableFruitsEnough();

            // The budget is a local copy: 12 stored coins with a multiplier of 2 gives 24 to
            // spend.
            float tempCurrentCoins = nextCustomerTotalCoins;
            tempCurrentCoins*= COMMON.tempCoinsMultiplier;

            List<float> coinsForFruitTemp = new List<float>(coinsForFruit);
            List<float> coinsForFruitTempToRemove = new List<float>();
            List<float> coinsForJuiceAvailable = new List<float>();

            // Juices unlock at levels 7, 12 and 15, and each is offered only if its price fits the
            // budget. The list holds prices, and the juice index chosen below is a position in
            // this list.
            if(GameManager.instance.currentLevelOfGame >= 7)
            {
                //Add Orange Juice
                if(coinsForJuice[0]<= tempCurrentCoins)
                {
                    coinsForJuiceAvailable.Add(coinsForJuice[0]);                   
                }
            }
            if(GameManager.instance.currentLevelOfGame >= 12)
            {
                //Add Blackcurrant Juice
                if (coinsForJuice[1] <= tempCurrentCoins)
                {
                    coinsForJuiceAvailable.Add(coinsForJuice[1]);
                }
            }
            if(GameManager.instance.currentLevelOfGame >= 15)
            {
                //Add Pomegranate Juice
                if (coinsForJuice[2] <= tempCurrentCoins)
                {
                    coinsForJuiceAvailable.Add(coinsForJuice[2]);
                }
            }
            bool juicesAvailable;
            if (coinsForJuiceAvailable.Count > 0)
            {
                juicesAvailable = true;
            }
            else
            {
                juicesAvailable = false;
            }
            // A fruit stays a candidate only if its position is no higher than the current level
            // and its price fits the budget; at level 3, only positions 0 to 3 can stay.
            for (int i=0;i< coinsForFruitTemp.Count; i++)
            {
                if(i > GameManager.instance.currentLevelOfGame)
                {
                    coinsForFruitTempToRemove.Add(coinsForFruitTemp[i]);
                }
                else
                {
                    if (coinsForFruitTemp[i] > tempCurrentCoins)
                    {
                        coinsForFruitTempToRemove.Add(coinsForFruitTemp[i]);
                    }
                }

                
            }

            for (int i = 0; i < coinsForFruitTempToRemove.Count; i++)
            {
                // Removal is by price value, from the end, so an allowed fruit that shares its
                // price with an excluded one above it stays at its index.
                coinsForFruitTemp.RemoveAt(coinsForFruitTemp.LastIndexOf(coinsForFruitTempToRemove[i]));
            }


            List<int> indicesOfThoseFruitsToBeAddedToCustomerIndexList = new List<int>();
            List<float> customerFruitCoinsToBeReduced = new List<float>();
            int currentJuiceIndex = 0;
            float currentJuiceCoin = 0;
            // The int overload excludes the upper bound, so 1 to 3 distinct fruits are wanted, cut
            // to the number of candidates left. With no candidates the picking loop does nothing.
            int _randomNumOfFruitRequired = UnityEngine.Random.Range(1, 4);
            if (_randomNumOfFruitRequired > coinsForFruitTemp.Count)
            {
                _randomNumOfFruitRequired = coinsForFruitTemp.Count;
            }

            bool containsJuice = false;
            if (juicesAvailable&&_randomNumOfFruitRequired<=2)
            {
                currentJuiceIndex = UnityEngine.Random.Range(0, coinsForJuiceAvailable.Count);
                currentJuiceCoin = coinsForJuiceAvailable[currentJuiceIndex];
                containsJuice = true;              
            }
          
            int t = 0;
            while (t<_randomNumOfFruitRequired)
            {

                int randomIndex = UnityEngine.Random.Range(0, coinsForFruitTemp.Count);
                if (!indicesOfThoseFruitsToBeAddedToCustomerIndexList.Contains(randomIndex))
                {
                    indicesOfThoseFruitsToBeAddedToCustomerIndexList.Add(randomIndex);
                    customerFruitCoinsToBeReduced.Add(coinsForFruitTemp[randomIndex]);
                    t++;
                }
                
            }
            
            // Spends the budget. Each pass drops picked fruits, and the juice, once they cost more
            // than what is left. It stops when no picked fruit fits; otherwise it adds the juice
            // with a one-in-three chance, or else one random picked fruit. With 5 coins and picks
            // priced 3 and 2, adding the 3 first leaves 2, the 3 is dropped, and adding the 2
            // leaves 0.
            while (tempCurrentCoins>0)
            {
                
                List<float> listToRemove = new List<float>();
                List<int> indicesToRemove = new List<int>();
                for (int i = 0; i < customerFruitCoinsToBeReduced.Count; i++)
                {
                    if (customerFruitCoinsToBeReduced[i] > tempCurrentCoins)
                    {
                        listToRemove.Add(customerFruitCoinsToBeReduced[i]);
                        indicesToRemove.Add(indicesOfThoseFruitsToBeAddedToCustomerIndexList[i]);
                    }
                }
                for (int i = 0; i < indicesToRemove.Count; i++)
                {
                    // Both parallel lists lose every entry priced above the remaining budget, so
                    // removing by value keeps them aligned. Picked positions are distinct, so each
                    // removal hits one entry.
                    indicesOfThoseFruitsToBeAddedToCustomerIndexList.Remove(indicesToRemove[i]);
                }

                for (int i = 0; i < listToRemove.Count; i++)
                {
                    customerFruitCoinsToBeReduced.Remove(listToRemove[i]);
                }

                if(containsJuice)
                {
                    if(currentJuiceCoin > tempCurrentCoins)
                    {
                        containsJuice = false;
                    }
                }

                if (customerFruitCoinsToBeReduced.Count == 0)
                {
                    break;
                }

                bool addJuices = false;
                if (containsJuice)
                {
                    int randomChance = UnityEngine.Random.Range(0, 3);
                    if(randomChance == 0)
                    {
                        addJuices = true;
                    }
                }

                if (addJuices)
                {                                     
                    newCustomerScript.customerData.IncrementJuiceRequired(currentJuiceIndex);
                    tempCurrentCoins -= currentJuiceCoin;
                }
                else
                {
                    int _randomFruitToBeAdded = UnityEngine.Random.Range(0, customerFruitCoinsToBeReduced.Count);
                    // The chosen position in the filtered price list is used as the fruit slot in
                    // numFruitsRequired, and that position's filtered price is charged.
                    newCustomerScript.customerData.numFruitsRequired[indicesOfThoseFruitsToBeAddedToCustomerIndexList[_randomFruitToBeAdded]]++;
                    tempCurrentCoins -= coinsForFruitTemp[indicesOfThoseFruitsToBeAddedToCustomerIndexList[_randomFruitToBeAdded]];
                }
            }
            // Final coins are counts times list prices, so coinsForFruit needs at least as many
            // entries as numFruitsRequired, and coinsForJuice at least three. For example, 2
            // fruits at 3 plus 1 juice at 5 pays 11.
            float totalCoinsForCustomer = 0;
            for (int i=0;i< newCustomerScript.customerData.numFruitsRequired.Length;i++)
            {
                totalCoinsForCustomer += newCustomerScript.customerData.numFruitsRequired[i] * coinsForFruit[i];
            }

            for(int i=0;i< newCustomerScript.customerData.numJuiceRequired.Length;i++)
            {
                totalCoinsForCustomer += newCustomerScript.customerData.numJuiceRequired[i] * coinsForJuice[i];
            }
            newCustomerScript.SetCoinsToGive((int)totalCoinsForCustomer);

            SetRandomCustomerSprite(newCustomer);
            currentNumCustomers++;

            // Numbers follow the saved lastCustomerNumber, so they keep rising across loads.
            newCustomerScript.customerData.customerNumber = GridManager.instance.savedGameData.lastCustomerNumber + 1;
            GridManager.instance.savedGameData.lastCustomerNumber++;

            newCustomerScript.customerData.customerName = GetRandomName(newCustomerScript.customerData.customerSpriteIndex) + " 's " + allMealNames[UnityEngine.Random.Range(0, allMealNames.Length)];
            newCustomerScript.UpdateNameUI();
            newCustomerScript.UpdateFruitsInfo();
            newCustomerScript.CheckIfAvailableFruitsEnough();
            GridManager.instance.savedGameData.savedCustomerData.Add(newCustomerScript.customerData);

            // Ends creation when the queue is empty, which stops FixedUpdate's countdown text;
            // otherwise the next placeholder and timer start at once.
            if (numQueuedCustomers <= 0)
            {
                CustomerCreationInProgress = false;
            }
            else
            {
                queuedCustomer = Instantiate(queuedCustomerPrefab, customerParentTransform);

                CustomerCreationInProgress = true;
                customerTimer = new CustomerTimer();

                StartCoroutine(customerTimer.Timer(20, customerNumber, (int num) =>
                {
                    CustomerReadyToBeCreated(num);
                }));
            }
        }
    }

    /// <summary>
    /// Redraws until the index is not in use, so at least one sprite must be free when this is
    /// called. The sprite goes on the image under child 2 and is recorded as used.
    /// </summary>
    private void SetRandomCustomerSprite(GameObject customerObject)
    {
        int randomSpriteIndex;       

        do
        {
            randomSpriteIndex = CustomerSpritesManager.instance.GetRandomSpriteIndex();
        }
        while (listOfUsedSpriteIndices.Contains(randomSpriteIndex));

        customerObject.transform.GetChild(2).GetChild(0).GetComponent<Image>().sprite = CustomerSpritesManager.instance.customerSprites[randomSpriteIndex];
       
        customerObject.GetComponent<CustomerScript>().customerData.customerSpriteIndex = randomSpriteIndex;

        listOfUsedSpriteIndices.Add(randomSpriteIndex);
    }
    /// <summary>
    /// Sets a saved sprite without adding it to listOfUsedSpriteIndices; LoadCustomers records it
    /// itself.
    /// </summary>
    private void SetCustomerSprite(GameObject customerObject, int _index)
    {
      
        customerObject.transform.GetChild(2).GetChild(0).GetComponent<Image>().sprite = CustomerSpritesManager.instance.GetSprite(_index);
        customerObject.GetComponent<CustomerScript>().customerData.customerSpriteIndex = _index;

    }
    #endregion

    /// <summary>
    /// Never decreases: each call has an even chance of adding one, so from 7 the next call returns
    /// 7 or 8.
    /// </summary>
    int previousCustomerApplesRequirement = 7;    
    private int CalculateAppleRequirement()
    {        
        int incrementChance = UnityEngine.Random.Range(0, 2);

        if (incrementChance == 0)
        {
            previousCustomerApplesRequirement++;
        }

        return previousCustomerApplesRequirement;        
    }
    /// <summary>
    /// Half the apples rounded up: 4 gives 2, 5 gives 3 and 1 gives 1.
    /// </summary>
    private int CalculateCoins(int numApples)
    {
        if(numApples%2 == 0)
        {
            return numApples / 2;
        }
        else
        {
            return numApples / 2 + 1;
        }
    }


    /// <summary>
    /// Counts timeLeft down once per one-second WaitForSeconds and calls back with the given number
    /// at zero, so a start of 20 fires after about 20 seconds of scaled time. A start of zero or
    /// less still waits one second first.
    /// </summary>
    class CustomerTimer : MonoBehaviour
    {
        public int timeLeft;
        int customerNumber;


        public IEnumerator Timer(int timer, int customerNum,System.Action<int> callback)
        {
            timeLeft = timer;
            customerNumber = customerNum;
            while (true)
            {
                yield return new WaitForSeconds(1f);
                timeLeft--;
                if (timeLeft <= 0)
                {
                    callback(customerNum);
                    break;
                }
            }

        }
    }

}
