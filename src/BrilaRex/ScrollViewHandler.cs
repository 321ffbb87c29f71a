/*
 * Shows a long list through a ScrollRect while keeping objects only for the cells near the
 * viewport. Init sizes the content for a cell count and works out how many cells fit in the
 * viewport, plus one extra line. Each scroll event then turns the content offset into a first
 * visible line and binds only the cells in that window. Item objects are cloned through the
 * resource manager under the names given to LinkToResMgr, reused by finding an inactive one, and
 * deactivated when their index leaves the window. Cells form a grid with perLineMaxCount per line,
 * and lines advance along the scroll axis.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;
using UnityEngine.EventSystems;
using LuaFramework;

namespace BrilaRex {
    /// <summary>
    /// 简易的滑动列表的实现。
    /// 所有生成的item都会被放在content节点下面，移出视口的item会被隐藏并放回池中复用。
    /// item进入视口时调用lua的激活函数，移出视口时调用lua的反激活函数。
    /// </summary>

    [RequireComponent(typeof(ScrollRect))]
    public class ScrollViewHandler : MonoBehaviour {
        public float cellWidth;                     // 子节点宽度
        public float cellHeight;                    // 子节点高度
        public float cellWidthSpace;                // 子节单元在X轴方向上的隔离区域
        public float cellHeightSpace;               // 子节点单元在Y轴方向上的隔离区域
        public float maskAdjustX;                   // X轴方向Mask的调整优化，以对齐单元格的显示（上下左右的调整）
        public float maskAdjustY;                   // Y轴方向Mask的调整优化，以对齐单元格的显示（上下左右的调整）
        /// <summary>
        /// Set in Init as the number of lines that fit in ScrollViewLength plus one, rounded up,
        /// times perLineMaxCount; until then it is 0 and no cells are bound.
        /// </summary>
        private int maxShowdCellCount;              // 视口中最大可显示的单元数量
        /// <summary>
        /// Must be positive, because cell indexes are divided by it and taken modulo it to find
        /// their line and slot.
        /// </summary>
        public int perLineMaxCount;                 // 每一行（列）最大显示数量
        /// <summary>
        /// Starts at -1 so it never matches a real line index before the first refresh.
        /// </summary>
        int curPerLineIndex = -1;                   // 当前视口中滚动到了第几行（仅对垂直或水平其中一个方向生效）
        private int m_curCellCount;                 // 当前单元总个数

        #region Unity3D

        [SerializeField]
        private GameObject prefabItemModel;         // item prefab
        /// <summary>
        /// Replaced by an empty list in InitPrefabPool when a prefab is assigned, and cleared in
        /// OnDestroy.
        /// </summary>
        private List<ScrollViewHandlerItem> prefabItemPool = new List<ScrollViewHandlerItem>();
        /// <summary>
        /// Every item ever cloned by CreateNewItem: active items are bound to a cell, and inactive
        /// ones are free for reuse.
        /// </summary>
        private List<ScrollViewHandlerItem> m_privatePool = new List<ScrollViewHandlerItem>();
        private string poolItemBundleName;
        private string poolItemAssetName;
        #endregion

        private ScrollRect scrollRect;              // ScrolRect.面板节点容器。
        private RectTransform content;              // mask的容器
        private Mask mask;                          // 显示mask组件
        private bool inited = false;
        /// <summary>
        /// One slot per cell index, null when no object is bound. SetCellCount only ever adds
        /// slots, so after a count shrinks the extra slots are released by CheckItemStatus, because
        /// its window ends at m_curCellCount - 1.
        /// </summary>
        private List<ScrollViewHandlerItem> m_itemStatus = new List<ScrollViewHandlerItem>();
        private LuaFunction m_cellActiveCallback;
        private LuaFunction m_cellUnactiveCallback;

        private ScrollViewHandler() {
        }

        /// <summary>
        /// Viewport extent along the scroll axis: height by default and width when horizontal. It
        /// reads the child Mask's rect when there is one, otherwise the ScrollRect's sizeDelta.
        /// </summary>
        private float ScrollViewLength {
            get {
                float length = -1;
                if (length < 0) {
                    if (mask != null) {
                        length = mask.GetComponent<RectTransform>().rect.height;
                        if (scrollRect.horizontal) {
                            length = mask.GetComponent<RectTransform>().rect.width;
                        }
                    } else {
                        length = scrollRect.GetComponent<RectTransform>().sizeDelta.y;
                        if (scrollRect.horizontal) {
                            length = scrollRect.GetComponent<RectTransform>().sizeDelta.x;
                        }
                    }
                }
                return length;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(LuaFunction activeCallback, LuaFunction unactiveCallback, int maxCount) {
            // Runs only once; later calls return without replacing the callbacks or the count.
            if (inited) {
                return;
            }
            // A missing active callback is only logged, so init goes on and cells are placed
            // without any Lua binding.
            if (activeCallback == null) {
                Debug.LogError(string.Format("初始化{0}滑动列表时出错，没有设置lua item的激活函数呢！！！", gameObject.name));
            }

            this.m_cellActiveCallback = activeCallback;
            this.m_cellUnactiveCallback = unactiveCallback;

            scrollRect = this.GetComponent<ScrollRect>();
            content = scrollRect.content;
            mask = GetComponentInChildren<Mask>();

            // Clears runtime listeners first, so wiring the handler again cannot make it refresh
            // twice per scroll.
            scrollRect.onValueChanged.RemoveAllListeners();
            scrollRect.onValueChanged.AddListener(OnValueChagned);

            // Pins content to the top-left corner with its pivot there too, so a positive
            // anchoredPosition.y means scrolled down and a negative x means scrolled right, which
            // GetCurScrollPerLineIndex and the item positions depend on.
            content.anchoredPosition = new Vector2(0, 0);
            content.anchorMin = new Vector2(0, 1);
            content.anchorMax = new Vector2(0, 1);
            content.sizeDelta = new Vector2(0, 0);
            content.pivot = new Vector2(0, 1);

            // Negative counts become zero. This runs before maxShowdCellCount is set, so on a
            // first call its refresh binds nothing, and the refresh at the end of Init does the
            // binding.
            SetCellCount(Mathf.Max(maxCount, 0));

            // 可显示的单元格数量
            if (scrollRect.horizontal) {
                // Example: a length of 400 with cellWidth 90 and cellWidthSpace 10 gives 400/100 +
                // 1 = 5 lines. With 3 per line that is 15 cells, and a length of 450 would give
                // ceil(5.5) = 6 lines.
                maxShowdCellCount = Mathf.CeilToInt(ScrollViewLength / (cellWidth + cellWidthSpace) + 1) * perLineMaxCount;
            } else {
                maxShowdCellCount = Mathf.CeilToInt(ScrollViewLength / (cellHeight + cellHeightSpace) + 1) * perLineMaxCount;
            }

            // 初始化ScrollViewItem池
            if (prefabItemModel != null) {
                // Only assigns a new empty list.
                InitPrefabPool();
            }

            inited = true;

            // Forced, so the first window is bound now that the count and the visible capacity are
            // both known.
            CheckItemStatus(true);
        }

        /// <summary>
        /// Clones the asset named in LinkToResMgr with this GameObject as the requester, which is
        /// also what OnDestroy hands back to the resource manager. Adds a ScrollViewHandlerItem if
        /// the clone lacks one, and returns null when cloning fails.
        /// </summary>
        private ScrollViewHandlerItem CreateNewItem() {
            GameObject tmp = ELTools.ResourceManager.Instance.CloneAsset(poolItemBundleName, poolItemAssetName, gameObject);
            if (tmp == null) {
                Debug.LogError(string.Format("初始化滑动列表失败，找不到资源{0} -> {1}", poolItemBundleName, poolItemAssetName));
                return null;
            }
            ScrollViewHandlerItem scrollItem = tmp.GetComponent<ScrollViewHandlerItem>();
            if (!scrollItem) {
                scrollItem = tmp.AddComponent<ScrollViewHandlerItem>();
            }

            m_privatePool.Add(scrollItem);
            return scrollItem;
        }

        /// <summary>
        /// Must run before Init, since Init's final refresh may need CreateNewItem and so these
        /// names. Capacity clones are made up front.
        /// </summary>
        public void LinkToResMgr(string abName, string assetName, int capacity) {
            poolItemBundleName = abName;
            poolItemAssetName = assetName;

            for (int i = 0; i < capacity; ++i) {
                CreateNewItem();
            }
        }

        /// <summary>
        /// An item's activeSelf is the only mark of whether it is free. The scan takes the first
        /// inactive pooled item, clones a new one if none is found, and activates the result.
        /// </summary>
        private ScrollViewHandlerItem ActiveItem() {
            ScrollViewHandlerItem ret = null;
            for (int i = 0; i < m_privatePool.Count; i++) {
                if (!m_privatePool[i].gameObject.activeSelf) {
                    ret = m_privatePool[i];
                    break;
                }
            }

            if (ret == null) {
                ret = CreateNewItem();
            }

            // Null when the item could not be cloned.
            if (ret != null) {
                ret.gameObject.SetActive(true);
            }

            return ret;
        }
        /// <summary>
        /// Only deactivates; the item stays under content and in m_privatePool for reuse.
        /// </summary>
        private void UnactiveItem(ScrollViewHandlerItem item) {
            item.gameObject.SetActive(false);
        }

        private void InitPrefabPool() {
            prefabItemPool = new List<ScrollViewHandlerItem>();
        }

        /// <summary>
        /// Stores the count, resizes content and pads m_itemStatus with null slots. The forced
        /// refresh then calls the active callback again for every bound cell in the window, so Lua
        /// can redraw changed data.
        /// </summary>
        public void SetCellCount(int count) {
            m_curCellCount = count;
            UpdateContentSize();

            if (m_curCellCount > m_itemStatus.Count) {
                int addCount = m_curCellCount - m_itemStatus.Count;
                for (int i = 0; i < addCount; ++i) {
                    m_itemStatus.Add(null);
                }
            }

            if (scrollRect == null || content == null) {
                Debug.LogError("[ScrollViewHandler] 初始化不正确:");
                return;
            }

            CheckItemStatus(true);
        }

        /// <summary>
        /// Not forced, so scrolling only does work when the first visible line changes.
        /// </summary>
        private void OnValueChagned(Vector2 data) {
            CheckItemStatus();
        }

        private void CheckItemStatus(bool enforceRefresh = false) {
            int newPerLineIndex = this.GetCurScrollPerLineIndex();
            if (newPerLineIndex == curPerLineIndex && !enforceRefresh) {
                return;
            }

            curPerLineIndex = newPerLineIndex;
            int startIndex = curPerLineIndex * perLineMaxCount;
            int endIndex = Mathf.Min(startIndex + maxShowdCellCount - 1, m_curCellCount - 1);

            for (int i = 0; i < m_itemStatus.Count; ++i) {
                if (i >= startIndex && i <= endIndex) {
                    if (m_itemStatus[i] == null) {
                        ScrollViewHandlerItem itemObj = ActiveItem();
                        // A failed clone leaves the slot null, so the next refresh tries again.
                        if (itemObj == null) {
                            continue;
                        }
                        itemObj.name = i.ToString();
                        m_itemStatus[i] = itemObj;
                        itemObj.transform.SetParent(content);


                        int rowsIndex = Mathf.FloorToInt((i * 1.0f / perLineMaxCount));
                        int linesIndex = i % perLineMaxCount;
                        if (scrollRect.horizontal) {
                            itemObj.transform.localPosition = new Vector2(
                                maskAdjustX + rowsIndex * (cellWidth + cellWidthSpace),
                                -maskAdjustY - linesIndex * (cellHeight + cellHeightSpace));
                        } else {
                            itemObj.transform.localPosition = new Vector2(
                                maskAdjustX + linesIndex * (cellWidth + cellWidthSpace),
                                -maskAdjustY - rowsIndex * (cellHeight + cellHeightSpace));
                        }
                        // SetParent keeps world scale by default, so the local scale is reset
                        // after reparenting.
                        itemObj.transform.localScale = Vector3.one;
                        if (m_cellActiveCallback != null) {
                            LuaBehaviour luabehv = itemObj.gameObject.GetComponent<LuaBehaviour>();
                            // Lua gets the object, its cell index and, when there is a
                            // LuaBehaviour, its Lua class.
                            m_cellActiveCallback.Call(itemObj.gameObject, i, luabehv != null ? luabehv.GetLuaClass() : null);
                        }
                    } else {
                        // On a forced refresh an already bound cell is handed to Lua again and
                        // repositioned from its index, because the count or offset may have
                        // changed.
                        if (enforceRefresh) {
                            if (m_cellActiveCallback != null) {
                                int rowsIndex = Mathf.FloorToInt((i * 1.0f / perLineMaxCount));
                                int linesIndex = i % perLineMaxCount;
                                LuaBehaviour luabehv = m_itemStatus[i].gameObject.GetComponent<LuaBehaviour>();
                                m_cellActiveCallback.Call(m_itemStatus[i].gameObject, i, luabehv != null ? luabehv.GetLuaClass() : null);

                                if (scrollRect.horizontal) {
                                    m_itemStatus[i].transform.localPosition = new Vector2(
                                        maskAdjustX + rowsIndex * (cellWidth + cellWidthSpace),
                                        -maskAdjustY - linesIndex * (cellHeight + cellHeightSpace));
                                } else {
                                    m_itemStatus[i].transform.localPosition = new Vector2(
                                        maskAdjustX + linesIndex * (cellWidth + cellWidthSpace),
                                        -maskAdjustY - rowsIndex * (cellHeight + cellHeightSpace));
                                }
                                m_itemStatus[i].transform.localScale = Vector3.one;
                            }
                        }
                    }
                } else {
                    // Releases the slot before telling Lua, and the unactive callback gets only
                    // the index.
                    if (m_itemStatus[i] != null) {
                        UnactiveItem(m_itemStatus[i]);
                        m_itemStatus[i] = null;
                        if (m_cellUnactiveCallback != null) {
                            m_cellUnactiveCallback.Call(i);
                        }
                    }
                }
            }
        }

        private int GetCurScrollPerLineIndex() {
            if (scrollRect.vertical) {
                float posY = Mathf.Max(content.anchoredPosition.y, 0);
                return Mathf.FloorToInt(posY / (cellHeight + cellHeightSpace));
            }
            if (scrollRect.horizontal) {
                float posX = Mathf.Abs(Mathf.Min(content.anchoredPosition.x, 0));
                return Mathf.FloorToInt(posX / (cellWidth + cellWidthSpace));
            }
            return 0;
        }

        /// <summary>
        /// Scroll到指定的行
        /// </summary>
        public void ScrollTo(int cellIdx, bool anim) {
            // The offset below is cellIdx times one line step, so cellIdx counts lines along the
            // scroll axis, while the clamp uses the cell count.
            cellIdx = Mathf.Clamp(cellIdx, 0, m_curCellCount - 1);
            if (scrollRect.horizontal) {
                // When content fits inside the viewport, the list is just reset to the start.
                if (ScrollViewLength >= content.sizeDelta.x) {
                    content.anchoredPosition = Vector2.zero;
                } else {
                    // Example: width 100, space 10 and cellIdx 3 give -330. With a viewport of 400
                    // and content of 600, 330 + 400 > 600, so the offset is limited to -200 and
                    // the end of the list lines up with the viewport edge.
                    float tmpPosX = -maskAdjustX - cellWidthSpace * cellIdx - cellIdx * cellWidth;
                    if (-tmpPosX + ScrollViewLength > content.sizeDelta.x) {
                        tmpPosX = -(content.sizeDelta.x - ScrollViewLength);
                    }
                    content.anchoredPosition = new Vector2(tmpPosX, 0);
                }
            } else {
                if (ScrollViewLength >= content.sizeDelta.y) {
                    content.anchoredPosition = Vector2.zero;
                } else {
                    float tmpPosY = maskAdjustY + cellHeightSpace * cellIdx + cellIdx * cellHeight;
                    if (tmpPosY + ScrollViewLength > content.sizeDelta.y) {
                        tmpPosY = content.sizeDelta.y - ScrollViewLength;
                    }
                    content.anchoredPosition = new Vector2(0, tmpPosY);
                }
            }

            // Forced, so cells already bound are also rebound after the jump.
            CheckItemStatus(true);
        }


        /// <summary>
        /// Extent along the scroll axis is the adjustment plus all cells plus the gaps between
        /// them. Example: 10 cells with 3 per line give 4 lines, so height = maskAdjustY +
        /// 4*cellHeight + 3*cellHeightSpace. If the current offset would show more than 10 units of
        /// empty space past the new end, it is reset to the start.
        /// </summary>
        private void UpdateContentSize() {
            int lineCount = Mathf.CeilToInt(m_curCellCount * 1.0f / perLineMaxCount);
            if (scrollRect.vertical) {
                content.sizeDelta = new Vector2(
                    maskAdjustX + cellWidth * perLineMaxCount + cellWidthSpace * (perLineMaxCount - 1),
                    maskAdjustY + cellHeight * lineCount + cellHeightSpace * (lineCount - 1));
                if (content.anchoredPosition.y + ScrollViewLength > (content.sizeDelta.y + 10)) {
                    content.anchoredPosition = Vector2.zero;
                }
            } else if (scrollRect.horizontal) {
                content.sizeDelta = new Vector2(
                    maskAdjustX + cellWidth * lineCount + cellWidthSpace * (lineCount - 1),
                    maskAdjustY + cellHeight * perLineMaxCount + cellHeightSpace * (perLineMaxCount - 1));
                if (-content.anchoredPosition.x + ScrollViewLength > (content.sizeDelta.x + 10)) {
                    content.anchoredPosition = Vector2.zero;
                }
            }
        }

        /// <summary>
        /// Returns null for out-of-range indexes and for cells not bound at present.
        /// </summary>
        public GameObject GetItemByIndex(int index) {
            if (index >= 0 && index < m_itemStatus.Count) {
                return m_itemStatus[index] != null ? m_itemStatus[index].gameObject : null;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Removes the scroll listener, destroys the ScrollViewHandlerItem component on each pooled
        /// object, and then hands everything requested by this GameObject back to the resource
        /// manager.
        /// </summary>
        void OnDestroy() {
            if (scrollRect) {
                scrollRect.onValueChanged.RemoveAllListeners();
            }

            if (prefabItemPool != null) {
                prefabItemPool.Clear();
                prefabItemPool = null;
            }

            for (int i = 0; i < m_privatePool.Count; i++) {
                ScrollViewHandlerItem itm = m_privatePool[i].GetComponent<ScrollViewHandlerItem>();
                if (itm != null) {
                    UnityEngine.Object.Destroy(itm);
                }
            }
            ELTools.ResourceManager.Instance.ReturnAllByRequester(this.gameObject, true, true);

            content = null;
            scrollRect = null;
            prefabItemModel = null;
        }
    }
}
