/*
 * Snaps a horizontal ScrollRect so that one child of its content ends at a computed stop position
 * after each drag. Init waits until the content's HorizontalLayoutGroup has a width, then fills
 * _childrenPos with one x offset per child, in child order. A drag turns easing off. OnEndDrag or
 * SetCenterIndex then choose a _targetPos, and Update eases the content's anchoredPosition.x
 * toward it each frame. FindClosestPos raises onCenter with the chosen child, so listeners hear
 * the new center when the drag ends, before the easing finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollSnap : MonoBehaviour, IEndDragHandler, IDragHandler
{
    public float centerSpeed = 9f;
    /// <summary>
    /// Offset added to or subtracted from the release position before the nearest stop is chosen;
    /// zero picks the plain nearest stop.
    /// </summary>
    public float scrollSensitive;
    public float minDistance = 1f;
    public ScrollCurveSize _CurveSize;

    private ScrollRect _scrollView;
    private RectTransform _container;

    private float _targetPos;
    private bool _centering;

    private List<float> _childrenPos = new List<float>();

    public delegate void OnCenterHandler(GameObject centerChild, int index);
    public delegate void OnInitHandler();

    public bool _bChangeUI;
    private float _MinPos = 0.0f;
    private float _MaxPos = 0.0f;

    public event OnCenterHandler onCenter;
    public event OnInitHandler onInit;

    void Awake()
    {
        _scrollView = GetComponent<ScrollRect>();
        _CurveSize = GetComponentInChildren<ScrollCurveSize>();
        if (_scrollView == null)
        {
            Debug.LogError("CenterOnChild: No ScrollRect");

            return;
        }

        _container = _scrollView.content.gameObject.GetComponent<RectTransform>();
        if (_container.GetComponent<HorizontalLayoutGroup>() == null)
        {
            Debug.LogError("CenterOnChild: No GridLayoutGroup on the ScrollRect's content");

            return;
        }

        // Unrestricted movement keeps ScrollRect's elastic or clamped movement from pulling
        // against the easing done in Update.
        _scrollView.movementType = ScrollRect.MovementType.Unrestricted;
    }

    void Start()
    {
        this.StartCoroutine(Init());
    }

    IEnumerator Init()
    {   
        yield return new WaitForEndOfFrame();
        var layout = _container.GetComponent<HorizontalLayoutGroup>();

        // The layout reports zero width until it has been calculated, so stop positions are built
        // only once the width is non-zero.
        while(layout.preferredWidth == 0)
            yield return 0;
        // Cleared after the wait, so the runs from Start and OnEnable each rebuild the list once.
        _childrenPos.Clear();

        var scrollViewRect = _scrollView.GetComponent<RectTransform>().rect;

        // Stops step down from half the content width by one child share plus spacing; e.g. width
        // 600, three children and spacing 0 give 300, 100 and -100.
        var childPos = (layout.preferredWidth * 0.5f);
        //Add first
        _childrenPos.Add(childPos);

        // Min and max start at the extremes and then track only the stops added in the loop, not
        // the first one.
        _MinPos = float.MaxValue;
        _MaxPos = float.MinValue;
        //Then add rest of the children
        for (var i = 0; i < _container.childCount - 1; i++)
        {
            childPos -= ((layout.preferredWidth) / _container.childCount + layout.spacing);
            _childrenPos.Add(childPos);
            _MinPos = Mathf.Min(childPos,_MinPos);
            _MaxPos = Mathf.Max(childPos,_MaxPos);
        }

        // Easing starts at once toward whatever _targetPos holds, which is still 0 on the first
        // run unless SetCenterIndex set it.
        _centering = true;
        this.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;


        if (onInit != null)
            onInit();
    }

    protected void OnEnable()
    {
        this.StartCoroutine(Init());
    }

    void Update()
    {
        if (_centering)
        {
            var pos = _container.anchoredPosition;
            // The factor is clamped to 0..1 so a long frame cannot overshoot; with centerSpeed 9
            // and a 0.016 s frame, each step covers about 14% of the remaining gap.
            pos.x = Mathf.Lerp(_container.anchoredPosition.x, _targetPos, Mathf.Clamp01(centerSpeed * Time.deltaTime));

            _container.anchoredPosition = pos;
            ATrace.Log("Centering: " + _targetPos + ":" + _container.localPosition.x);

            // Within minDistance the position is set exactly and the velocity cleared, because the
            // lerp alone only approaches the target and ScrollRect inertia could carry the content
            // on.
            if (Mathf.Abs(_container.anchoredPosition.x - _targetPos) < minDistance)
            {
                var tempPos = _container.anchoredPosition;
                tempPos.x = _targetPos;
                _container.anchoredPosition = tempPos;
                this.gameObject.GetComponent<ScrollRect>().velocity = Vector2.zero;
                _centering = false;
            }
        }
        else if(_bChangeUI)
        {
           var pos = _container.anchoredPosition;
            // Scaling runs only while x is already inside 0..120, before the clamp below pulls any
            // outside value back into that band.
            if(pos.x <= 120 && pos.x >= 0)
                _CurveSize.ProcessScale();
            pos.x = Mathf.Clamp(pos.x,0,120);
            _container.anchoredPosition = pos;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _centering = true;

        // Compares the release x with the previous target to tell which way the content moved,
        // then biases the search that way.
        var dragLeft = _targetPos < _container.anchoredPosition.x;

        // E.g. previous target 100, release at 160 and scrollSensitive 50: the search uses 210,
        // which is closer to 300 than to 100, so the content snaps onward, while plain 160 would
        // snap back to 100.
        _targetPos = FindClosestPos(dragLeft ? _container.anchoredPosition.x + scrollSensitive : _container.anchoredPosition.x - scrollSensitive);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Stops the easing so that Update does not fight the user's drag.
        _centering = false;
    }

    public void SetCenterIndex(int index)
    {
        // Indices at or past the stop count are ignored, which includes every call made before
        // Init has filled the list.
        if( _childrenPos.Count > index)
        {
            _targetPos = _childrenPos[index];
            _centering = true;
        }
    }

    /// <summary>
    /// Scans linearly for the stop nearest currentPos, and the strict comparison keeps the lowest
    /// index on ties. The index is reused as a child index, which relies on the list being built in
    /// child order.
    /// </summary>
    float FindClosestPos(float currentPos)
    {
        int closestPosIndex = 0;
        float closest = 0;
        float distance = Mathf.Infinity;

        for (int i = 0; i < _childrenPos.Count; i++)
        {
            float childPos = _childrenPos[i];
            float childDistance = Mathf.Abs(childPos - currentPos);

            if (childDistance < distance)
            {
                distance = childDistance;
                closest = childPos;
                closestPosIndex = i;
            }
        }

        var goCenter = _container.GetChild(closestPosIndex).gameObject;

        Debug.Log(goCenter.gameObject.name);

        if (onCenter != null)
            onCenter(goCenter, closestPosIndex);

        return closest;
    }
}
