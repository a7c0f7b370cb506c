/*
 * Drives a horizontal ScrollRect whose content glides toward the element nearest a center marker,
 * scaling each element by its distance from that marker. Init calls SetElements to collect the
 * elements, then allocates the distance buffers that Update relies on, so it must run before
 * Update does real work. Each frame, Update measures every element against _center, enlarges the
 * nearer ones and makes only the nearest interactable. It raises selected when the nearest element
 * changes and lerps the panel toward that element. SnapToElement and the scroll buttons set the
 * panel position directly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
[AddComponentMenu("Layout/Extensions/Horizontal Scroller")]
public class SnapListHorizontal : MonoBehaviour
{
    public delegate void SnapListHorizontalDelegate();
    /// <summary>
    /// Raised from Update each time the index of the nearest element changes.
    /// </summary>
    public event SnapListHorizontalDelegate selected;

    [Tooltip("Scrollable area (content of desired ScrollRect)")]
    public RectTransform _scrollingPanel;

    [Tooltip("Elements to populate inside the scroller")]
    public GameObject[] _arrayOfElements;

    [Tooltip("Center display area (position of zoomed content)")]
    public RectTransform _center;

    [Tooltip("Button to go to the next page. (optional)")]
    public GameObject ScrollUpButton;
    [Tooltip("Button to go to the previous page. (optional)")]
    public GameObject ScrollDownButton;

    [Tooltip("Event fired when a specific item is clicked, exposes index number of item. (optional)")]
    public UnityEvent<int> ButtonClicked;

    /// <summary>
    /// -1 means no starting element; set it through StartingIndex before calling Init.
    /// </summary>
    private int _startingIndex = -1;

	private float[] distReposition;
	private float[] distance;
	/// <summary>
	/// Index of the element currently nearest _center; it starts at 0 and Update keeps it current.
	/// </summary>
	private int minElementsNum;
	private int elementLength;
	private float deltaX;
	private string result;
    private float snapSpeed = 3f;
    private Vector2 newPosition;
    private float newX;

    #region Properties
    public int StartingIndex
    {
        set
        {
            _startingIndex = value;
        }
    }
    public int MinElementsNum
    {
        get
        {
            return minElementsNum;
        }
    }
    #endregion

    public SnapListHorizontal()
    {
    }

    public SnapListHorizontal( RectTransform scrollingPanel, GameObject[] arrayOfElements, RectTransform center)
    {
        _scrollingPanel = scrollingPanel;
        _arrayOfElements = arrayOfElements;
        _center = center;
    }

    public void SetElements()
    {
        ScrollRect _scrollRect = GetComponent<ScrollRect>();

        // Falls back to the ScrollRect's own content when no panel was assigned.
        if (!_scrollingPanel)
        {
            _scrollingPanel = _scrollRect.content;
        }
        if (!_center)
        {
            Debug.LogError("Please define the RectTransform for the Center viewport of the scrollable area");
        }
        // With no assigned elements, every direct child of the content is taken in hierarchy
        // order; with no children the array is left as it was.
        if (_arrayOfElements == null || _arrayOfElements.Length == 0)
        {
            int childCount = _scrollRect.content.childCount;
            if (childCount > 0)
            {
                _arrayOfElements = new GameObject[childCount];
                for (int i = 0; i < childCount; i++)
                {
                    _arrayOfElements[i] = _scrollRect.content.GetChild(i).gameObject;
                }
            }
        }
    }

    public void Init()
    {
        SetElements();
        if (_arrayOfElements.Length < 1)
        {
            Debug.Log("No child content found, exiting..");
            return;
        }


        elementLength = _arrayOfElements.Length;
        distance = new float[elementLength];
        distReposition = new float[elementLength];

        deltaX = _arrayOfElements[0].GetComponent<RectTransform>().rect.width * elementLength / 3f * 2f;

        // Resets the horizontal scroll to zero before any snapping, keeping the vertical offset.
        _scrollingPanel.anchoredPosition = new Vector2(0, _scrollingPanel.anchoredPosition.y);

        if (ScrollUpButton)
        {
            ScrollUpButton.GetComponent<Button>().onClick.AddListener(() => { ScrollUp(); });
        }
        if (ScrollDownButton)
        {
            ScrollDownButton.GetComponent<Button>().onClick.AddListener(() => { ScrollDown(); });
        }
        //If we added initial element show it
        if (_startingIndex > -1)
        {
            // Clamps the index to the last element and also makes it the current nearest; for
            // example, 7 with 5 elements becomes 4.
            _startingIndex = minElementsNum = _startingIndex >= _arrayOfElements.Length ? _arrayOfElements.Length - 1 : _startingIndex;
            SnapToElement(_startingIndex);
        }
    }

    private void AddListener(GameObject button, int index)
    {
        button.GetComponent<Button>().onClick.AddListener(() => { OnElementClicked(index); });
    }

    private void OnElementClicked(int index)
    {
        if (ButtonClicked != null)
            ButtonClicked.Invoke(index);
    }

    public void Update()
    {
        if (_arrayOfElements.Length < 1)
            return;
        for (int i = 0; i < elementLength; i++)
        {
            // Signed horizontal gap in world space between the center marker and this element.
            distReposition[i] = _center.GetComponent<RectTransform>().position.x - _arrayOfElements[i].GetComponent<RectTransform>().position.x;
            distance[i] = Mathf.Abs(distReposition[i]);
            // Scale is 1.2 at the center and 0.96 at 50 units away. It reaches the 0.85 floor at
            // about 82 units, so elements farther out all share the same size.
            float scale = Mathf.Max(0.85f, 1 * (1.2f / (1 + distance[i] / 200)));
            _arrayOfElements[i].GetComponent<RectTransform>().transform.localScale = new Vector3(scale, scale, 1f);
        }


        // Smallest absolute distance across all elements this frame.
        float minDistance = Mathf.Min(distance);

        for (int a = 0; a < elementLength; a++)
        {

            _arrayOfElements[a].GetComponent<CanvasGroup>().interactable = false;
            // An exact match against the minimum identifies the nearest element. With ties, each
            // tied index in turn reassigns minElementsNum and fires selected, so the last one
            // wins.
            if (minDistance == distance[a] && minElementsNum != a)
            {
                minElementsNum = a;
				if (selected!=null)
					selected.Invoke();
                //notify
            }
        }
        // Only the nearest item can be clicked, for as long as it stays the nearest.
        _arrayOfElements[minElementsNum].GetComponent<CanvasGroup>().interactable = true;

        // Aims at the negated anchored x of the nearest element, which brings that element to the
        // panel's origin.
        ScrollingElements(-_arrayOfElements[minElementsNum].GetComponent<RectTransform>().anchoredPosition.x);
    }

    private void ScrollingElements(float position)
    {
        // Covers a fraction Time.deltaTime*snapSpeed of the remaining gap each frame, for example
        // 3% at 100 fps, so the motion eases out without landing exactly.
        newX = Mathf.Lerp(_scrollingPanel.anchoredPosition.x, position, Time.deltaTime * snapSpeed);
        newPosition = new Vector2(newX, _scrollingPanel.anchoredPosition.y);
        _scrollingPanel.anchoredPosition = newPosition;
    }

    public string GetResults()
    {
        return result;
    }

    public void SnapToElement(int element)
    {
        // Assumes every element has the first one's width and the row starts at x 0; element 2 at
        // width 100 gives x -200.
        float newX = _arrayOfElements[0].GetComponent<RectTransform>().rect.width * element;
        Vector2 newPosition = new Vector2(-newX, 0);
        _scrollingPanel.anchoredPosition = newPosition;
    }

    /// <summary>
    /// For GUI button
    /// </summary>
    public void ScrollUp()
    {
        // Steps by the first element's height divided by 1.2, so a height of 120 gives 100. A Lerp
        // with t of 1 returns newPosition, so the move is immediate.
        var height = _arrayOfElements[0].GetComponent<RectTransform>().rect.height / 1.2f;
        Vector2 newPosition = new Vector2(_scrollingPanel.anchoredPosition.x, _scrollingPanel.anchoredPosition.y - height);
        _scrollingPanel.anchoredPosition = Vector2.Lerp(_scrollingPanel.anchoredPosition, newPosition, 1f);
    }
    /// <summary>
    /// For GUI button
    /// </summary>
    public void ScrollDown()
    {
        // Same step as ScrollUp but in the opposite vertical direction, applied directly.
        var height = _arrayOfElements[0].GetComponent<RectTransform>().rect.height / 1.2f;
        Vector2 newPosition = new Vector2(_scrollingPanel.anchoredPosition.x, _scrollingPanel.anchoredPosition.y + height);
        _scrollingPanel.anchoredPosition = newPosition;
    }
}
