/*
 * Runs a one-time, five-step guided tutorial. On first launch, Start records in PlayerPrefs that
 * the tutorial was played and schedules StartTutorial, which locks two scroll views, opens the
 * tutorial screen and spawns tutorial fruits. Outside code calls each StepNCompleteMoveToStep
 * method when a step is done. It shows only the matching child of the tutorial background parent
 * and points an animated hand at the next target. Hand motion uses iTween ValueTo tweens on this
 * object, whose onupdate callbacks write one axis of the hand's local position or scale. The final
 * step closes the screen, clears isTutorialOn and unlocks scrolling.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager _instance;

    /// <summary>
    /// Easing for the looping hand movement between two points. The next field is used for the
    /// pulsing scale instead.
    /// </summary>
    public iTween.EaseType easeTypeMovingHand;
    public iTween.EaseType easeTypeScalingHand;

    /// <summary>
    /// Helper objects. Each gets a world position from a target, and its localPosition is then fed
    /// to the hand tweens. This only lines up when these helpers and the hand share the same parent
    /// space.
    /// </summary>
    public GameObject startPosForHandGameobject;
    public GameObject finalPosForHandGameobject;
    /// <summary>
    /// Subtracted from a target's world position to place the hand below and left of it. For
    /// example, a target at (2, 3) with diffs 0.5 and 0.4 puts the hand at (1.5, 2.6).
    /// </summary>
    public float xDiffForStartPosGameobject, yDiffForStartPosGameobject;

    /// <summary>
    /// Set true by StartTutorial and false only by Step5CompleteMoveToStep6.
    /// </summary>
    public bool isTutorialOn;

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // The flag is saved before the tutorial runs, so leaving partway through means it will not
        // start again on a later launch.
        if (PlayerPrefs.GetString("DidPlayedTutorialAlready") != "Yes")
        {
            PlayerPrefs.SetString("DidPlayedTutorialAlready", "Yes");
            // Invoke calls by method name after 0.2 s, so renaming StartTutorial silently stops
            // the tutorial from starting.
            Invoke("StartTutorial",0.2f);
        }
    }

    public void StartTutorial()
    {
        Debug.Log("StartTutorial Called");
        isTutorialOn = true;
        
        // Scrolling is disabled so the targets the hand points at stay where they were measured;
        // the last step turns it back on.
        GridManager.instance.groundScrollView.GetComponent<ScrollRect>().enabled = false;
        GameManager.instance.peopleDemandsAreaScrollView.GetComponent<ScrollRect>().enabled = false;

        // UIManager.Awake leaves the tutorial screen off, so this toggle opens it.
        // Step5CompleteMoveToStep6 toggles it again to close it.
        UIManager._instance.ToggleTutorialUIScreen();
        // Hide every background child, then show only the current step's child. Every step repeats
        // this pattern with the next index, from 0 to 5.
        for (int x = 0; x < UIManager._instance.tutorialScreen.allTutorialBGParent.transform.childCount; x++)
            UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(x).gameObject.SetActive(false);

        UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(0).gameObject.SetActive(true);

        UIManager._instance.tutorialScreen.handGameobject.SetActive(false);

        GridManager.instance.InstantiateTutorialFruits();

        // After 0.5 s, background child 1 and the hand appear.
        Invoke("StartAnimatingHandAfterStartingTheTutorial",0.5f);
    }

    void StartAnimatingHandAfterStartingTheTutorial()
    {
        for (int x = 0; x < UIManager._instance.tutorialScreen.allTutorialBGParent.transform.childCount; x++)
            UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(x).gameObject.SetActive(false);

        UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(1).gameObject.SetActive(true);

        UIManager._instance.tutorialScreen.handGameobject.SetActive(true);

        startPosForHandGameobject.transform.position = new Vector3(GameManager.instance.basketImage.transform.position.x - xDiffForStartPosGameobject,
            GameManager.instance.basketImage.transform.position.y - yDiffForStartPosGameobject);

        // GameObject.Find looks up the exact object name. If nothing has that name it returns
        // null, and the .transform access then throws.
        finalPosForHandGameobject.transform.position = new Vector3(GameObject.Find("GridCell (69)").transform.position.x - xDiffForStartPosGameobject,
            GameObject.Find("GridCell (69)").transform.position.y - yDiffForStartPosGameobject);

        // localPosition is passed as a Vector2, so z is dropped and the hand tweens only x and y.
        AnimateHandPositionAnimation(startPosForHandGameobject.transform.localPosition, finalPosForHandGameobject.transform.localPosition);

        // Resets any rotation or scale the hand may already have before it is shown.
        UIManager._instance.tutorialScreen.handGameobject.transform.localEulerAngles = new Vector3(0, 0, 0);
        UIManager._instance.tutorialScreen.handGameobject.transform.localScale = new Vector3(1, 1, 1);
    }

    void AnimateHandPositionAnimation(Vector2 startPos, Vector2 endPos)
    {
        // Stops tweens already running on this object, so new ones do not fight earlier position
        // or scale loops for the same hand.
        iTween.Stop(this.gameObject);
        iTween.Stop(this.gameObject);

        // Two separate 1-second ping-pong tweens, one per axis, that loop without end. With the
        // same time and ease they stay in step and trace a straight line back and forth.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", startPos.x, "to", endPos.x, "time", 1, "onupdatetarget", this.gameObject, "onupdate", "UpdateHandXPosition", "looptype", iTween.LoopType.pingPong, "easetype", easeTypeMovingHand));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", startPos.y, "to", endPos.y, "time", 1, "onupdatetarget", this.gameObject, "onupdate", "UpdateHandYPosition", "looptype", iTween.LoopType.pingPong, "easetype", easeTypeMovingHand));
    }

    /// <summary>
    /// Same as the position animation, but it pulses the hand's scale in place.
    /// </summary>
    void AnimateHandScaleAnimation(Vector2 startScale, Vector2 endScale)
    {
        iTween.Stop(this.gameObject);
        iTween.Stop(this.gameObject);

        iTween.ValueTo(this.gameObject, iTween.Hash("from", startScale.x, "to", endScale.x, "time", 1, "onupdatetarget", this.gameObject, "onupdate", "UpdateHandXScale", "looptype", iTween.LoopType.pingPong, "easetype", easeTypeScalingHand));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", startScale.y, "to", endScale.y, "time", 1, "onupdatetarget", this.gameObject, "onupdate", "UpdateHandYScale", "looptype", iTween.LoopType.pingPong, "easetype", easeTypeScalingHand));
    }

    /// <summary>
    /// Writes only x and keeps the current y. The two-argument Vector3 constructor sets z to 0.
    /// </summary>
    void UpdateHandXPosition(float newValue)
    {
        UIManager._instance.tutorialScreen.handGameobject.transform.localPosition = new Vector3(newValue, UIManager._instance.tutorialScreen.handGameobject.transform.localPosition.y);
    }

    void UpdateHandYPosition(float newValue)
    {
        UIManager._instance.tutorialScreen.handGameobject.transform.localPosition = new Vector3(UIManager._instance.tutorialScreen.handGameobject.transform.localPosition.x, newValue);
    }

    /// <summary>
    /// Writes only the x scale. As with position, the two-argument constructor sets the z scale to
    /// 0.
    /// </summary>
    void UpdateHandXScale(float newValue)
    {
        UIManager._instance.tutorialScreen.handGameobject.transform.localScale = new Vector3(newValue, UIManager._instance.tutorialScreen.handGameobject.transform.localScale.y);
    }

    void UpdateHandYScale(float newValue)
    {
        UIManager._instance.tutorialScreen.handGameobject.transform.localScale = new Vector3(UIManager._instance.tutorialScreen.handGameobject.transform.localScale.x, newValue);
    }

    /// <summary>
    /// Step 1 to step 2: shows background 2 and moves the hand back and forth between two named
    /// grid cells, using the same offsets as the start.
    /// </summary>
    public void Step1CompleteMoveToStep2()
    {
        for (int x = 0; x < UIManager._instance.tutorialScreen.allTutorialBGParent.transform.childCount; x++)
            UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(x).gameObject.SetActive(false);

        UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(2).gameObject.SetActive(true);

        startPosForHandGameobject.transform.position = new Vector3(GameObject.Find("GridCell (69)").transform.position.x - xDiffForStartPosGameobject,
            GameObject.Find("GridCell (69)").transform.position.y - yDiffForStartPosGameobject);

        finalPosForHandGameobject.transform.position = new Vector3(GameObject.Find("GridCell (88)").transform.position.x - xDiffForStartPosGameobject,
            GameObject.Find("GridCell (88)").transform.position.y - yDiffForStartPosGameobject);

        AnimateHandPositionAnimation(startPosForHandGameobject.transform.localPosition, finalPosForHandGameobject.transform.localPosition);

        Debug.Log(startPosForHandGameobject.transform.position + " " + finalPosForHandGameobject.transform.position);
    }

    public void Step2CompleteMoveToStep3()
    {
        for (int x = 0; x < UIManager._instance.tutorialScreen.allTutorialBGParent.transform.childCount; x++)
            UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(x).gameObject.SetActive(false);

        UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(3).gameObject.SetActive(true);

        // Places the hand near the third child of the customer parent, 0.1 right and one y offset
        // below it.
        startPosForHandGameobject.transform.position = new Vector3(CustomerManager.instance.customerParentTransform.GetChild(2).position.x + 0.1f, CustomerManager.instance.customerParentTransform.GetChild(2).position.y - yDiffForStartPosGameobject);

        // The scale tween below never moves the hand, so it has to be placed here first.
        // AnimateHandScaleAnimation stops the previous position loop.
        UIManager._instance.tutorialScreen.handGameobject.transform.localPosition = startPosForHandGameobject.transform.localPosition;       //must for setting scale

        // Pulses between full and half size. With a 1-second time and ping-pong looping, the scale
        // goes 1 → 0.5 → 1 every 2 seconds.
        AnimateHandScaleAnimation(new Vector2(1f, 1f), new Vector2(0.50f, 0.50f));
    }

    public void Step3CompleteMoveToStep4()
    {
        Debug.Log("Step3CompleteMoveToStep4 Called");

        for (int x = 0; x < UIManager._instance.tutorialScreen.allTutorialBGParent.transform.childCount; x++)
            UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(x).gameObject.SetActive(false);

        UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(4).gameObject.SetActive(true);

        // Same customer target, but further down. With a y offset of 0.5, for example, the hand
        // sits 1.4 below it.
        startPosForHandGameobject.transform.position = new Vector3(CustomerManager.instance.customerParentTransform.GetChild(2).position.x + 0.1f, CustomerManager.instance.customerParentTransform.GetChild(2).position.y - yDiffForStartPosGameobject * 2.8f);

        UIManager._instance.tutorialScreen.handGameobject.transform.localPosition = startPosForHandGameobject.transform.localPosition;       //must for setting scale

        AnimateHandScaleAnimation(new Vector2(1f, 1f), new Vector2(0.50f, 0.50f));
    }

    public void Step4CompleteMoveToStep5()
    {
        Debug.Log("Step4CompleteMoveToStep5 Called");

        for (int x = 0; x < UIManager._instance.tutorialScreen.allTutorialBGParent.transform.childCount; x++)
            UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(x).gameObject.SetActive(false);

        UIManager._instance.tutorialScreen.allTutorialBGParent.transform.GetChild(5).gameObject.SetActive(true);

        // Points at the first child of the buy-fruits parent, offset 0.6 right and 0.5 up.
        startPosForHandGameobject.transform.position = new Vector3(LoadingScript.instance.buyFruitsParent.transform.GetChild(0).position.x + 0.6f, LoadingScript.instance.buyFruitsParent.transform.GetChild(0).position.y + 0.5f);

        UIManager._instance.tutorialScreen.handGameobject.transform.localPosition = startPosForHandGameobject.transform.localPosition;       //must for setting scale
        // A 130-degree turn about z. No earlier step rotates the hand;
        // StartAnimatingHandAfterStartingTheTutorial set the angles to zero.
        UIManager._instance.tutorialScreen.handGameobject.transform.localEulerAngles = new Vector3(0, 0, 130f);


        AnimateHandScaleAnimation(new Vector2(1f, 1f), new Vector2(0.50f, 0.50f));
    }

    public void Step5CompleteMoveToStep6()
    {
        Debug.Log("Step5CompleteMoveToStep6 Called");

        // This second toggle closes the tutorial screen that StartTutorial opened.
        UIManager._instance.ToggleTutorialUIScreen();
        
        isTutorialOn = false;

        GridManager.instance.groundScrollView.GetComponent<ScrollRect>().enabled = true;

        GameManager.instance.peopleDemandsAreaScrollView.GetComponent<ScrollRect>().enabled = true;
    }
}
