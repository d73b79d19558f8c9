/*
 * Horizontal form of the dynamic list. It builds its container with a HorizontalLayoutGroup and a
 * width-fitting content, and it maps the base class's spacing, flex sizes, measured sizes, view
 * size and progress onto widths and horizontalNormalizedPosition.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIHorizontalDynamicListView : UIHorizontalOrVerticalDynamicList
{
    [SerializeField]
    private RectTransform _viewPort;

    protected override void BuildContentConfig()
    {
        BuildContentConfig(true);
    }
    
    protected override void BuildItemContainer()
    {
        BuildItemContainer(true);
    }

    protected override void SetLayoutMinSize(LayoutElement layout, float size)
    {
        SetLayoutMinSize(layout, size, true);
    }

    protected override float spacing
    {
        // Read from the container's HorizontalLayoutGroup on each access; BuildItemContainer(true)
        // adds that group when it creates the container.
        get { return itemContainer.GetComponent<HorizontalLayoutGroup>().spacing; }
    }

    public override float progress
    {
        get
        {
            // Progress 0 is the left end, which the base class treats as showing the first data
            // items.
            return scrollRect.horizontalNormalizedPosition;
        }
        set
        {
            scrollRect.horizontalNormalizedPosition = value;
        }
    }

    protected override float nextFlexPreferSize
    {
        set { _nextFlexRect.preferredWidth = value; }
    }

    protected override float preFlexPreferSize
    {
        set { _preFlexRect.preferredWidth = value; }
    }

    protected override float GetPreferSize(RectTransform rect)
    {
        return LayoutUtility.GetPreferredWidth(rect);
    }

    protected override float viewSize
    {
        get
        {
            // Without an assigned viewport it takes the ScrollRect's viewport and stores it, so
            // viewPort returns it from then on.
            if (_viewPort == null)
            {
                _viewPort = scrollRect.viewport;
            }
            return _viewPort.rect.width;
        }
    }

    public RectTransform viewPort
    {
        get
        {
            return _viewPort;
        }
        set
        {
            _viewPort = value;
        }
    }
}
