// Stand-in for EnhancedUI.EnhancedScroller (the EnhancedScroller plugin; nothing is drawn): ReloadData
// builds one cell view per data index through the delegate (setting the delegate reloads on the next
// Update); JumpToDataIndex moves to a page (tweened over tweenTime, unscaled) and, with snapping on,
// reports the snap through scrollerSnapped.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void CellViewSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        [System.NonSerialized] public int cellIndex;
        [System.NonSerialized] public int dataIndex;

        public virtual void RefreshCellView()
        {
        }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate,
            easeOutSine,
        }

        // Parent of the cell views; the scroller's own transform when not set.
        public RectTransform container;
        public bool snapping;
        public CellViewSnappedDelegate scrollerSnapped;

        private readonly List<EnhancedScrollerCellView> cellViews = new List<EnhancedScrollerCellView>();
        private Coroutine jump;
        private IEnhancedScrollerDelegate scrollerDelegate;
        private bool reloadData;

        // Setting the delegate reloads the data on the scroller's next Update.
        public IEnhancedScrollerDelegate Delegate
        {
            get => scrollerDelegate;
            set
            {
                scrollerDelegate = value;
                reloadData = true;
            }
        }

        // The data index the scroller rests on (the page shown).
        public int StartDataIndex { get; private set; }

        public void ReloadData()
        {
            reloadData = false;
            foreach (var view in cellViews)
            {
                Destroy(view.gameObject);
            }
            cellViews.Clear();
            StartDataIndex = 0;
            int count = Delegate == null ? 0 : Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                // Every data index gets a view at once, whereas the plugin creates views only for
                // the cells in sight.
                var view = Delegate.GetCellView(this, i, i);
                view.cellIndex = i;
                view.dataIndex = i;
                cellViews.Add(view);
            }
        }

        private void Update()
        {
            if (reloadData)
            {
                ReloadData();
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            // This always makes a new instance, whereas the plugin first reuses a recycled view
            // with the same identifier.
            return Instantiate(cellPrefab, container != null ? container : transform, false);
        }

        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f)
        {
            if (jump != null)
            {
                StopCoroutine(jump);
                jump = null;
            }
            if (cellViews.Count == 0)
            {
                return;
            }
            dataIndex = Mathf.Clamp(dataIndex, 0, cellViews.Count - 1);
            if (tweenType == TweenType.immediate || tweenTime <= 0f)
            {
                Snap(dataIndex);
            }
            else
            {
                jump = StartCoroutine(Tween(dataIndex, tweenTime));
            }
        }

        private IEnumerator Tween(int dataIndex, float tweenTime)
        {
            // Nothing moves during the tween: the page changes only once the time has passed,
            // whereas the plugin scrolls there gradually with the chosen easing.
            for (float t = 0; t < tweenTime; t += Time.unscaledDeltaTime)
            {
                yield return null;
            }
            jump = null;
            Snap(dataIndex);
        }

        private void Snap(int dataIndex)
        {
            StartDataIndex = dataIndex;
            if (snapping && scrollerSnapped != null)
            {
                scrollerSnapped(this, dataIndex, dataIndex, cellViews[dataIndex]);
            }
        }
    }
}
