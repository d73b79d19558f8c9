/*
 * Virtualizes a scrolling list: only items whose slots fall inside the visible window are created
 * through a caller-supplied callback. Two flex LayoutElements before and after the item container
 * stand in for the sizes of all unrendered items. Data changes, scrolling and size overrides only
 * set a dirty flag. Update then runs MakeUpdate, which sums per-item sizes to find the visible
 * index range, sizes the spacers, rebuilds changed items, and recycles or requests items at both
 * ends. Subclasses supply the axis through spacing, progress, view size and size readers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public abstract class UIHorizontalOrVerticalDynamicList : MonoBehaviour
{
    /// <summary>
    /// Spacer before the item container, sized to the total of the data items before the rendered
    /// range; found or created by BuildFlexRect when unassigned.
    /// </summary>
    [SerializeField]
    protected LayoutElement _preFlexRect;
    /// <summary>
    /// Spacer after the item container, sized to the total of the items after the rendered range.
    /// </summary>
    [SerializeField]
    protected LayoutElement _nextFlexRect;
    [SerializeField]
    private RectTransform _itemContainer;

    public RectTransform itemContainer
    {
        get { return _itemContainer; }
    }

    protected abstract void BuildItemContainer();
    protected abstract void BuildContentConfig();

    public ScrollRect scrollRect
    {
        get { return GetComponent<ScrollRect>(); }
    }

    /// <summary>
    /// Given a data object and its data index, returns the RectTransform to show for it.
    /// </summary>
    public Func<object, int, RectTransform> onRequestItem
    {
        set { _onRequestItem = value; }
    }

    /// <summary>
    /// Receives items leaving the view after they are deactivated; when unset, those items are
    /// destroyed.
    /// </summary>
    public Action<RectTransform> onReleaseItem
    {
        set { _onReleaseItem = value; }
    }

    private Func<object, int, RectTransform> _onRequestItem;
    private Action<RectTransform> _onReleaseItem;
    private List<object> _datas;
    private bool _dirty;
    /// <summary>
    /// Returns true when the old and new data at one index can keep the existing rendered item;
    /// MakeUpdate rebuilds the item when it returns false.
    /// </summary>
    private Func<object, object, bool> _comparsion;
    /// <summary>
    /// The list before the last change, compared index by index with _datas in MakeUpdate and then
    /// cleared; null skips the comparison.
    /// </summary>
    private List<object> _oldDatas;
    /// <summary>
    /// Set when items are requested, so the next update measures rendered items and stores their
    /// sizes as overrides.
    /// </summary>
    private bool _itemSizeDirty;

    //渲染范围
    private int _renderDataStartIndex;
    /// <summary>
    /// Inclusive rendered data range; _renderTransforms[i - _renderDataStartIndex] is the item for
    /// data index i. Start 0 with end -1 means nothing rendered.
    /// </summary>
    private int _renderDataEndIndex;

    /// <summary>
    /// Measured or caller-set size per data index; indices without an entry count as _minItemSize
    /// in every size sum.
    /// </summary>
    private Dictionary<int, float> _overrideItemSize = new Dictionary<int, float>();
    private float _minItemSize = 10;
    /// <summary>
    /// Data indices rebuilt on the next update even when the comparison reports them unchanged.
    /// </summary>
    private HashSet<int> _forceDirtyMap = new HashSet<int>();
    /// <summary>
    /// Data index to scroll to on updates; -1 means none.
    /// </summary>
    private int _focusIndex = -1;

    private void Awake()
    {
        // Awake runs before OnEnable, so the spacers and container exist before OnEnable activates
        // them.
        Reset();
    }



    /// <summary>
    /// Rendered items in ascending data order; element 0 belongs to _renderDataStartIndex.
    /// </summary>
    private List<RectTransform> _renderTransforms = new List<RectTransform>();

    /// <summary>
    /// Finds children named PreFlexRect and NextFlexRect under the content or creates them as first
    /// and last siblings, so the layout keeps them around the item container; each gets a
    /// LayoutElement.
    /// </summary>
    private void BuildFlexRect()
    {
        if (_preFlexRect == null)
        {
            Transform preFlex = scrollRect.content.Find("PreFlexRect");
            if (preFlex == null)
            {
                preFlex = new GameObject("PreFlexRect").AddComponent<RectTransform>();
                preFlex.SetParent(scrollRect.content);
                preFlex.localScale = Vector3.one;
                preFlex.localPosition = Vector3.zero;
                preFlex.SetAsFirstSibling();
            }
            _preFlexRect = preFlex.GetComponent<LayoutElement>();
            if (_preFlexRect == null)
            {
                _preFlexRect = preFlex.gameObject.AddComponent<LayoutElement>();
            }
        }

        if (_nextFlexRect == null)
        {
            Transform nextFlex = scrollRect.content.Find("NextFlexRect");
            if (nextFlex == null)
            {
                nextFlex = new GameObject("NextFlexRect").AddComponent<RectTransform>();
                nextFlex.SetParent(scrollRect.content);
                nextFlex.localPosition = Vector3.zero;
                nextFlex.localScale = Vector3.one;
                nextFlex.SetAsLastSibling();
            }
            _nextFlexRect = nextFlex.GetComponent<LayoutElement>();
            if (_nextFlexRect == null)
            {
                _nextFlexRect = nextFlex.gameObject.AddComponent<LayoutElement>();
            }
        }
    }


    protected abstract void SetLayoutMinSize(LayoutElement layout, float size);

    /// <summary>
    /// Finds or creates ItemContainer under the content with the axis's layout group; sibling index
    /// 1 puts it right after PreFlexRect.
    /// </summary>
    protected void BuildItemContainer(bool horizontal)
    {
        if (_itemContainer == null)
        {
            _itemContainer = scrollRect.content.Find("ItemContainer") as RectTransform;
            if (_itemContainer == null)
            {
                _itemContainer = new GameObject("ItemContainer").AddComponent<RectTransform>();
                if (!horizontal)
                {
                    VerticalLayoutGroup verticalGroup = _itemContainer.GetComponent<VerticalLayoutGroup>();
                    if (verticalGroup == null)
                    {
                        verticalGroup = _itemContainer.gameObject.AddComponent<VerticalLayoutGroup>();
                    }
                }
                else
                {
                    HorizontalLayoutGroup horizontalGroup = _itemContainer.GetComponent<HorizontalLayoutGroup>();
                    if (horizontalGroup == null)
                    {
                        horizontalGroup = _itemContainer.gameObject.AddComponent<HorizontalLayoutGroup>();
                    }
                }
                _itemContainer.SetParent(scrollRect.content);
                _itemContainer.localPosition = Vector3.zero;
                _itemContainer.localScale = Vector3.one;
                _itemContainer.SetSiblingIndex(1);
            }
        }
    }

    /// <summary>
    /// Adds a ContentSizeFitter that fits preferred size only along the scroll axis; an existing
    /// fitter is left as it is.
    /// </summary>
    protected void BuildContentConfig(bool horizontal)
    {
        ContentSizeFitter contentSizeFitter = scrollRect.content.GetComponent<ContentSizeFitter>();
        if (contentSizeFitter == null)
        {
            contentSizeFitter = scrollRect.content.gameObject.AddComponent<ContentSizeFitter>();

            contentSizeFitter.verticalFit = horizontal ? ContentSizeFitter.FitMode.Unconstrained : ContentSizeFitter.FitMode.PreferredSize;
            contentSizeFitter.horizontalFit = horizontal ? ContentSizeFitter.FitMode.PreferredSize : ContentSizeFitter.FitMode.Unconstrained;
        }
    }

    private void Reset()
    {
        BuildFlexRect();
        BuildItemContainer();
        BuildContentConfig();
    }

    private void OnEnable()
    {
        // Spacers are reactivated and the scroll listener is added on each enable; OnDisable
        // removes the listener again.
        _preFlexRect.gameObject.SetActive(true);
        _nextFlexRect.gameObject.SetActive(true);

        scrollRect.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnDisable()
    {
        scrollRect.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void OnDestroy()
    {
        // Hands all rendered items to the release callback before the callbacks are dropped.
        RecycleAll();
        _onReleaseItem = null;
        _onRequestItem = null;
        _comparsion = null;
    }

    private void OnValueChanged(Vector2 progress)
    {
        // Scrolling only flags the list; the rebuild happens once in the next Update.
        _dirty = true;
    }

    protected abstract float spacing { get; }
    public abstract float progress { get; set; }
    protected abstract float preFlexPreferSize { set; }
    protected abstract float nextFlexPreferSize { set; }
    protected abstract float GetPreferSize(RectTransform rect);
    protected abstract float viewSize { get; }
    public float minItemSize
    {
        get
        {
            return _minItemSize;
        }
    }

    /// <summary>
    /// Starts over with new data: copies the array, drops any pending comparison, recycles every
    /// rendered item, forgets size overrides and scrolls to the start. minItemSize is the size
    /// assumed for unmeasured items and the minimum layout size of each requested item; comparsion
    /// decides reuse on later data changes.
    /// </summary>
    public virtual void Setup(object[] datas, float minItemSize, Func<object, object, bool> comparsion)
    {
        Reset();

        _minItemSize = minItemSize;
        _oldDatas = null;
        _datas = new List<object>(datas);

        //重置
        _nextFlexRect.preferredHeight = 0;
        _preFlexRect.preferredHeight = 0;
        _dirty = true;
        _renderDataStartIndex = 0;
        _renderDataEndIndex = -1;
        _comparsion = comparsion;

        RecycleAll();
        _overrideItemSize.Clear();
        progress = 0;
    }

    private void RecycleAll()
    {
        // Each RecycleItem(0) removes that element from _renderTransforms, so the loop ends when
        // no items remain.
        while (_renderTransforms.Count > 0)
        {
            RecycleItem(0);
        }
    }

    public void UpdateDatas(object[] datas)
    {
        // The previous list becomes _oldDatas, so MakeUpdate rebuilds only rendered items whose
        // comparison fails.
        _oldDatas = _datas;
        _datas = new List<object>(datas);
        _dirty = true;
    }

    public void UpdateDatas(object[] datas, int fromDataIndex)
    {
        int k = 0;
        // Overwrites datas.Length entries in place and marks each for rebuild; for fromDataIndex 3
        // and two items, indices 3 and 4 change.
        for (int i = fromDataIndex; i < fromDataIndex + datas.Length; i++)
        {
            _datas[i] = datas[k++];
            MarkItemDirty(i);
        }
    }

    public void MarkItemsDirty(int[] itemIndexs)
    {
        for (int i = 0; i < itemIndexs.Length; i++)
        {
            _forceDirtyMap.Add(itemIndexs[i]);
        }
        _dirty = true;
        // _oldDatas points at the same list so the comparison pass runs; forced indices are
        // rebuilt although the comparison sees identical objects.
        _oldDatas = _datas;
    }

    public void MarkItemDirty(int itemIndex)
    {
        _forceDirtyMap.Add(itemIndex);
        _dirty = true;
        _oldDatas = _datas;
    }

    public void Clear()
    {
        Setup(new object[0], _minItemSize, _comparsion);
    }

    public void AppendData(object[] appendDatas)
    {
        _oldDatas = _datas;
        _datas = new List<object>(_oldDatas);
        _datas.AddRange(appendDatas);
        _dirty = true;

        // When the pivot is (1,1), as InsertDataFront leaves it, it returns to (0,1) and progress
        // is mirrored, so 0.2 becomes 0.8.
        if (scrollRect.content.pivot == new Vector2(1, 1))
        {
            scrollRect.content.pivot = new Vector2(0, 1);
            progress = 1 - progress;
        }
    }

    public void InsertDataFront(object[] insertDatas)
    {
        _oldDatas = _datas;
        _datas = new List<object>(_oldDatas);
        // Every existing item moves back by insertDatas.Length indices, so the comparison sees
        // different data at each rendered index. A (0,1) pivot is switched to (1,1) with progress
        // mirrored.
        _datas.InsertRange(0, insertDatas);
        _dirty = true;

        if (scrollRect.content.pivot == new Vector2(0, 1))
        {
            scrollRect.content.pivot = new Vector2(1, 1);
            progress = 1 - progress;
        }
    }

    /// <summary>
    /// Inserts mid-list without changing the pivot or progress.
    /// </summary>
    public void InsertData(int index, object[] insertDatas)
    {
        _oldDatas = _datas;
        _datas = new List<object>(_oldDatas);
        _datas.InsertRange(index, insertDatas);
        _dirty = true;
    }

    public void OverrideItemSize(int dataIndex, float size)
    {
        if (!_overrideItemSize.ContainsKey(dataIndex))
        {
            _overrideItemSize.Add(dataIndex, size);
        }
        else if (_overrideItemSize[dataIndex] != size)
        {
            _overrideItemSize[dataIndex] = size;
        }
        // MakeUpdate also calls this for each rendered item and clears _itemSizeDirty after that
        // loop, so its own calls do not trigger another measurement.
        _itemSizeDirty = true;
        _dirty = true;
    }

    protected void SetLayoutMinSize(LayoutElement layout, float size, bool horizontal)
    {
        if (horizontal)
        {
            layout.minWidth = size;
        }
        else
        {
            layout.minHeight = size;
        }
    }

    /// <summary>
    /// Gets an item from the callback, parents it to the container at siblingIndex, and inserts it
    /// into _renderTransforms at renderIndex. It also ensures a LayoutElement with _minItemSize as
    /// the axis minimum and flags sizes for measuring.
    /// </summary>
    private RectTransform RequestItem(int dataIndex, int renderIndex, int siblingIndex)
    {
        object data = _datas[dataIndex];
        RectTransform item = _onRequestItem(data, dataIndex);

        if (item == null)
        {
            return null;
        }

        item.SetParent(_itemContainer, false);
        item.SetSiblingIndex(siblingIndex);

        LayoutElement layout = item.GetComponent<LayoutElement>();
        if (layout == null)
        {
            layout = item.gameObject.AddComponent<LayoutElement>();
        }

        _renderTransforms.Insert(renderIndex, item);
        _itemSizeDirty = true;

        SetLayoutMinSize(layout, _minItemSize);

        return item;
    }

    /// <summary>
    /// Deactivates and releases or destroys an item without touching _renderTransforms.
    /// </summary>
    private void RecycleItem(RectTransform item)
    {
        item.gameObject.SetActive(false);
        if (_onReleaseItem != null)
        {
            _onReleaseItem(item);
        }
        else
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Removes the item at a render index and returns its sibling index, so a replacement can take
    /// the same place in the container.
    /// </summary>
    private int RecycleItem(int renderIndex)
    {
        RectTransform item = _renderTransforms[renderIndex];
        int siblingIndex = item.GetSiblingIndex();
        _renderTransforms.RemoveAt(renderIndex);
        item.gameObject.SetActive(false);

        if (_onReleaseItem != null)
        {
            _onReleaseItem(item);
        }
        else
        {
            Destroy(item.gameObject);
        }
        return siblingIndex;
    }

    /// <summary>
    /// Each item adds its size plus one spacing. For two items of 10, one override of 30 and
    /// spacing 5, the total is 10+5+10+5+30+5 = 65.
    /// </summary>
    public float contentSize
    {
        get
        {
            float s = 0;

            for (int i = 0; i < _datas.Count; i++)
            {
                if (_overrideItemSize.ContainsKey(i))
                {
                    s += _overrideItemSize[i];
                }
                else
                {
                    s += _minItemSize;
                }
                s += spacing;
            }

            return s;
        }
    }

    public void FocusTo(int dataIndex)
    {
        // Only records the index; MakeUpdate scrolls there on later updates, which run only while
        // the list is dirty.
        _focusIndex = dataIndex;
    }

    /// <summary>
    /// Walks from the front adding size plus spacing until the total passes preViewSize. It returns
    /// that first visible index and, through preContentSize, the total before it. For sizes 10,
    /// spacing 0 and preViewSize 25, index 2 brings the total to 30, so it returns 2 with 20. If
    /// the total never passes, it returns the last index; an empty list gives -1.
    /// </summary>
    private int IndexRenderStart(float preViewSize, out float preContentSize)
    {
        float s = 0;
        for (int i = 0; i < _datas.Count; i++)
        {
            preContentSize = s;

            if (_overrideItemSize.ContainsKey(i))
            {
                s += _overrideItemSize[i];
            }
            else
            {
                s += _minItemSize;
            }
            s += spacing;
            if (s > preViewSize)
            {
                return i;
            }
        }
        preContentSize = s;
        return _datas.Count - 1;
    }

    /// <summary>
    /// Same walk from the back against nextViewSize, giving the last visible index and the size
    /// after it; an empty list gives 0 with size 0.
    /// </summary>
    private int IndexRenderEnd(float nextViewSize, out float nextContentSize)
    {
        float s = 0;
        for (int i = _datas.Count - 1; i >= 0; i--)
        {
            nextContentSize = s;
            if (_overrideItemSize.ContainsKey(i))
            {
                s += _overrideItemSize[i];
            }
            else
            {
                s += _minItemSize;
            }
            s += spacing;
            if (s > nextViewSize)
            {
                return i;
            }
        }
        nextContentSize = s;
        return 0;
    }

    public RectTransform IndexOfRendererByData(object data)
    {
        // IndexOf compares with Equals; an unknown object gives -1, which maps to null.
        int index = _datas.IndexOf(data);
        return IndexOfRenderer(index);
    }

    public RectTransform IndexOfRenderer(int dataIndex)
    {
        // Returns null for any data index outside the rendered range.
        int renderIndex = dataIndex - _renderDataStartIndex;
        if (renderIndex < 0 || renderIndex > _renderTransforms.Count - 1)
        {
            return null;
        }
        return _renderTransforms[renderIndex];
    }

    public object GetData(int index)
    {
        if (index < 0 || index >= _datas.Count)
        {
            throw new ArgumentOutOfRangeException("index", "index = " + index);
        }
        return _datas[index];
    }

    public void UpdateData(int index, object data)
    {
        _datas[index] = data;
        MarkItemDirty(index);
    }

    public int dataCount
    {
        get
        {
            return _datas.Count;
        }
    }

    public int renderDataStartIndex
    {
        get
        {
            return _renderDataStartIndex;
        }
    }

    public int renderDataEndIndex
    {
        get
        {
            return _renderDataEndIndex;
        }
    }

    private void MakeUpdate()
    {
        if (_datas == null)
        {
            return;
        }
        //自动适应大小
        if (_itemSizeDirty)
        {
            // Replaces estimated sizes with each rendered item's preferred size along the axis, so
            // the size sums follow the real layout.
            for (int i = _renderDataStartIndex; i <= _renderDataEndIndex; i++)
            {
                float size = GetPreferSize(_renderTransforms[i - _renderDataStartIndex]);
                OverrideItemSize(i, size);
            }
            _itemSizeDirty = false;
        }

        float allContentSize = contentSize;

        float navProgress = this.progress;

        // While a focus index is set, progress is forced to its share of the list on each update:
        // index 25 of 100 gives 0.25. The focus clears once the scroll rect reads back within 0.01
        // of that value.
        if (_focusIndex >= 0)
        {
            navProgress = _focusIndex * 1f / dataCount;
            progress = navProgress;

            if (Mathf.Abs(progress - navProgress) < 0.01f)
            {
                _focusIndex = -1;
            }
        }

        float viewSize = this.viewSize;

        // Length scrolled past before the view and length remaining after it; content 1000, view
        // 200 and progress 0.25 give 200 before and 600 after.
        float preViewSize = (allContentSize - viewSize) * navProgress;
        float nextViewSize = allContentSize - viewSize - preViewSize;

        float preContentSize;
        float nextContentSize;

        int renderStartIndex = IndexRenderStart(preViewSize, out preContentSize);
        int renderEndIndex = IndexRenderEnd(nextViewSize, out nextContentSize);

        if (renderStartIndex < 0)
        {
            renderStartIndex = 0;
        }

        // Clamps to the last index; for an empty list that is -1, leaving the range empty.
        if (renderEndIndex > _datas.Count - 1)
        {
            renderEndIndex = _datas.Count - 1;
        }

        // The spacers stand in for all unrendered items, so the content keeps its full length and
        // the scrollbar stays proportional.
        preFlexPreferSize = preContentSize;
        nextFlexPreferSize = nextContentSize;

        // Only the overlap of the old and new rendered ranges is compared. Failing or forced items
        // are recycled and re-requested at the same render and sibling position.
        int dataIndex = Mathf.Max(_renderDataStartIndex, renderStartIndex);
        int to = Mathf.Min(_renderDataEndIndex, renderEndIndex);

        while (dataIndex <= to)
        {
            if (_oldDatas == null || _oldDatas.Count <= 0)
            {
                break;
            }

            object oldData = _oldDatas[dataIndex];
            object newData = _datas[dataIndex];
            if (_comparsion(oldData, newData) && (!_forceDirtyMap.Contains(dataIndex)))
            {
                dataIndex++;
            }
            else
            {
                _forceDirtyMap.Remove(dataIndex);

                int renderIndex = dataIndex - _renderDataStartIndex;

                int siblingIndex = RecycleItem(renderIndex);
                RequestItem(dataIndex, renderIndex, siblingIndex);
                dataIndex++;
            }
        }
        // Clearing the snapshot makes the comparison run once per data change.
        _oldDatas = null;

        // When the start moves forward, items are recycled from the front until the start is
        // reached or none remain; the assignment covers jumps past all rendered items.
        if (renderStartIndex > _renderDataStartIndex)//回收
        {
            while (_renderTransforms.Count > 0)
            {
                RecycleItem(0);
                _renderDataStartIndex++;
                if (renderStartIndex == _renderDataStartIndex)
                {
                    break;
                }
            }
            _renderDataStartIndex = renderStartIndex;
        }

        // When the end moves back, items are recycled from the back in the same way.
        if (renderEndIndex < _renderDataEndIndex)//回收
        {
            while (_renderTransforms.Count > 0)
            {
                RecycleItem(_renderTransforms.Count - 1);
                _renderDataEndIndex--;
                if (renderEndIndex == _renderDataEndIndex)
                {
                    break;
                }
            }
            _renderDataEndIndex = renderEndIndex;
        }

        if (renderStartIndex < _renderDataStartIndex)
        {
            // Requests from the nearest index down to renderStartIndex, each at render and sibling
            // index 0, which keeps ascending order; the cap at renderEndIndex handles a range that
            // moved entirely backward.
            for (int i = Mathf.Min(_renderDataStartIndex - 1, renderEndIndex); renderStartIndex <= i; i--)
            {
                RequestItem(i, 0, 0);
            }
            _renderDataStartIndex = renderStartIndex;
        }

        if (renderEndIndex > _renderDataEndIndex)
        {
            // Appends at the container's end, starting no earlier than renderStartIndex so a range
            // that jumped entirely forward starts at its new start.
            for (int i = Mathf.Max(_renderDataEndIndex + 1, renderStartIndex); renderEndIndex >= i; i++)
            {
                RequestItem(i, _renderTransforms.Count, _itemContainer.childCount);
            }
            _renderDataEndIndex = renderEndIndex;
        }
    }

    private void Update()
    {
        UpdateIfDirty();
    }

    /// <summary>
    /// Public so callers can apply pending changes at once. Exceptions from MakeUpdate are logged
    /// and the flag is still cleared, so a failing update is not repeated every frame.
    /// </summary>
    public void UpdateIfDirty()
    {
        if (_dirty)
        {
            try
            {
                MakeUpdate();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            _dirty = false;
        }
    }
}
