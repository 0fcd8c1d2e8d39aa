/*
 * Lets the player drag a basket UI element around the screen, and pans the main horizontal
 * ScrollRect while the pointer is near either edge. OnBeginDrag stores the dragged object in a
 * static field, stops the basket from blocking raycasts and raises GameManager's dragging flag.
 * OnDrag moves the basket with the pointer and picks a scroll direction, and FixedUpdate applies
 * that direction one step at a time. OnEndDrag and OnApplicationPause undo all of this and snap
 * the basket back to basketRealPos.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class BasketProperties : MonoBehaviour, IBeginDragHandler,IDragHandler, IEndDragHandler
{
    public static GameObject itemBeingDragged;
    /// <summary>
    /// Taken in Awake. OnEnable restores it each time the basket is re-enabled, then re-reads
    /// basketRealPos from the restored position.
    /// </summary>
    public Vector3 startPosition;
    Vector3 currentPlacedPosition;

    private ScrollState scrollState;
    private ScrollRect mainScrollRect;
    float minXForLeftScroll;
    float maxXForRightScroll;
    public Vector3 basketRealPos;

    private enum ScrollState
    {
        stop,
        left,
        right
    }

    void Awake()
    {
        startPosition = this.transform.GetComponent<RectTransform>().anchoredPosition;
        basketRealPos = transform.position;
    }
    void Start()
    {
        mainScrollRect = UIManager._instance.mainScrollRect;
        // The edge zones are 5% of the screen width, so on a 1080-pixel screen left scrolling
        // starts below x 54 and right scrolling starts above x 1026.
        minXForLeftScroll = 0.05f * Screen.width;
        maxXForRightScroll = ( Screen.width) - (minXForLeftScroll);
    }
    private void OnEnable()
    {
        transform.GetComponent<RectTransform>().anchoredPosition = startPosition;
        basketRealPos = transform.position;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        itemBeingDragged = gameObject;
        currentPlacedPosition = transform.position;
        // With raycast blocking off, drop targets under the dragged basket receive pointer events;
        // FixedUpdate and OnEndDrag turn blocking back on.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        GameManager.instance.isDraggingBasket = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 position = Input.mousePosition;
        // ScreenToWorldPoint needs a depth, so the basket is placed 10 units in front of the main
        // camera.
        position.z = 10.0f;
        transform.position = Camera.main.ScreenToWorldPoint(position);

        if (position.x < minXForLeftScroll)
        {
            // Scrolling starts only if there is room left to move, above 0.01 on the left or below
            // 0.95 on the right; otherwise the previous state is kept.
            if (mainScrollRect.horizontalNormalizedPosition > 0.01f)
            {
                scrollState = ScrollState.left;
            }
        }
        else if (position.x > maxXForRightScroll)
        {
            if (mainScrollRect.horizontalNormalizedPosition < 0.95f)
            {
                scrollState = ScrollState.right;
            }
        }
        else
        {
            scrollState = ScrollState.stop;
        }

    }

    private void FixedUpdate()
    {
        ScrollWithBasket();
        // Restores raycast blocking whenever mouse button 0 is up, whether or not OnEndDrag has
        // run.
        if (!Input.GetMouseButton(0))
        {
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Moves 0.02 per fixed step. Going left, 0.03 becomes 0.01 and the next step snaps to 0 and
    /// stops. Going right, 0.95 becomes 0.97 and is then set back to 0.96. Nothing scrolls while
    /// the tutorial is on.
    /// </summary>
    private void ScrollWithBasket()
    {
        if (TutorialManager._instance.isTutorialOn)
        {
            return;
        }
        if (scrollState == ScrollState.left)
        {
            if (mainScrollRect.horizontalNormalizedPosition <= 0.01)
            {
                scrollState = ScrollState.stop;
                mainScrollRect.horizontalNormalizedPosition = 0;
                return;
            }
            mainScrollRect.horizontalNormalizedPosition -= 0.02f;
        }
        if (scrollState == ScrollState.right)
        {
            if (mainScrollRect.horizontalNormalizedPosition >= 0.96f)
            {
                scrollState = ScrollState.stop;
                mainScrollRect.horizontalNormalizedPosition = 0.96f;
                return;
            }
            mainScrollRect.horizontalNormalizedPosition += 0.02f;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        scrollState = ScrollState.stop;
        itemBeingDragged = null;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
       transform.position = basketRealPos;
        GameManager.instance.isDraggingBasket = false;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        scrollState = ScrollState.stop;
        itemBeingDragged = null;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        transform.position = basketRealPos;
        GameManager.instance.isDraggingBasket = false;
    }
}
