/*
 * Vertical form of the dynamic list. A VerticalLayoutGroup stacks the items, the content fitter
 * sizes the height, and the base class's sizes, spacers and view size are read along the height.
 * Progress is inverted so that 0 is the top.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIVerticalDynamicListView : UIHorizontalOrVerticalDynamicList
{
    protected override void BuildContentConfig()
    {
        BuildContentConfig(false);
    }

    protected override void BuildItemContainer()
    {
        BuildItemContainer(false);
    }

    protected override void SetLayoutMinSize(LayoutElement layout, float size)
    {
        SetLayoutMinSize(layout, size, false);
    }

    protected override float spacing
    {
        // Read from the container's VerticalLayoutGroup, which BuildItemContainer(false) adds when
        // creating the container.
        get { return itemContainer.GetComponent<VerticalLayoutGroup>().spacing; }
    }

    [SerializeField]
    private RectTransform _viewPort;

    public override float progress
    {
        get
        {
            // Vertical normalized position is 1 at the top, so inverting it makes progress 0 the
            // top where the first items sit; a position of 0.75 reads as progress 0.25.
            return 1 - scrollRect.verticalNormalizedPosition;
        }
        set
        {
            scrollRect.verticalNormalizedPosition = 1 - value;
        }
    }

    protected override float nextFlexPreferSize
    {
        set { _nextFlexRect.preferredHeight = value; }
    }


    protected override float preFlexPreferSize
    {
        set { _preFlexRect.preferredHeight = value; }
    }

    protected override float GetPreferSize(RectTransform rect)
    {
        return LayoutUtility.GetPreferredHeight(rect);
    }

    protected override float viewSize
    {
        get
        {
            // Falls back to the ScrollRect's viewport and stores it when none was assigned.
            if (_viewPort == null)
            {
                _viewPort = scrollRect.viewport;
            }
            return _viewPort.rect.height;
        }
    }
}
