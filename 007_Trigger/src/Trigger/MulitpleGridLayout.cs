/*
 * Stacks a list of grid layout groups vertically and then resizes this RectTransform to fit them.
 * Each group's parent is moved down from the first group's starting position by the accumulated
 * height of the non-empty groups above it. The first and last groups are always positioned, while
 * middle groups with no children are hidden and take no space. The layout is recomputed on Start,
 * on every enable and on any call to UpdateGroups.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Trigger
{
    public class MulitpleGridLayout : MonoBehaviour
    {
        [SerializeField]
        private List<GridLayoutGroup> _gridGroups;
        [SerializeField]
        private float _spacingY;

        private RectTransform _recTransfrom;

        private Vector3 _startPosition;
        /// <summary>
        /// The start position is captured only on the first Initialize, so later layouts measure
        /// from the original spot rather than a shifted one.
        /// </summary>
        private bool _hasBeenInitialized = false;

        private RectTransform RectTransform
        {
            get
            {
                if (this._recTransfrom == null)
                {
                    this._recTransfrom = GetComponent<RectTransform>();
                }
                return _recTransfrom;
            }
        }

        public void Initialize()
        {
            if (!_hasBeenInitialized)
            {
                _startPosition = _gridGroups[0].transform.parent.localPosition;
            }

            _hasBeenInitialized = true;
        }

        void Start()
        {
            UpdateGroups();
        }

        void OnEnable()
        {
            UpdateGroups();
        }

        public void UpdateGroups()
        {
            Initialize();

            GridLayoutGroup previousGroup = null;
            GridLayoutGroup currentGroup = null;

            float heightDif = 0;

            currentGroup = _gridGroups[0];
            currentGroup.transform.parent.localPosition = _startPosition;
            // An empty first group still reserves its cell height divided by 1.5 while
            // collectibles remain locked, which is 100 for a 150 cell. The next group then adds
            // only _spacingY for its zero rows.
            if (currentGroup.transform.childCount == 0 && TriggerData.PinUnlockCount < CollectibleData.MaxCollectibles)
            {
                heightDif += (currentGroup.cellSize.y / 1.5f);
                previousGroup = currentGroup;
            }
            else if (currentGroup.transform.childCount > 0)
            {
                previousGroup = currentGroup;
            }

            // Middle groups run from index 1 to Count - 2, and the last group is placed separately
            // below them, so the list needs at least two entries.
            for (int i = 1; i < _gridGroups.Count - 1; ++i)
            {
                currentGroup = _gridGroups[i];
                currentGroup.transform.parent.gameObject.SetActive(currentGroup.transform.childCount > 0);
                
                if (currentGroup.transform.childCount > 0)
                {
                    if (previousGroup != null)
                    {
                        heightDif += FindNextHeighDistance(previousGroup);

                        currentGroup.transform.parent.localPosition = _startPosition + (Vector3.down * heightDif);
                    }
                    else
                    {
                        currentGroup.transform.parent.localPosition = _startPosition;
                    }
                    previousGroup = currentGroup;
                }
            }

            if (previousGroup != null)
            {
                heightDif += FindNextHeighDistance(previousGroup);

                // Only the last group's offset is multiplied again by its parent's Y scale.
                _gridGroups[_gridGroups.Count - 1].transform.parent.localPosition = _startPosition + (Vector3.down * heightDif * _gridGroups[_gridGroups.Count - 1].transform.parent.localScale.y);
            }
            else
            {
                _gridGroups[_gridGroups.Count - 1].transform.parent.localPosition = _startPosition;
            }

            // The height is the stacked offset plus the last group's own height, minus _spacingY
            // once per gap between groups.
            RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightDif + FindNextHeighDistance(_gridGroups[_gridGroups.Count - 1]) - (_spacingY * (_gridGroups.Count - 1)));
        }

        private float FindNextHeighDistance(GridLayoutGroup gridLayout)
        {
            // Rows round up with constraintCount children per row. For example, 7 children at 3
            // per row give 3 rows, and with cell height 100, spacing 10, _spacingY 20 and scale 1
            // the distance is 3 * 110 + 20 = 350.
            var rows = Mathf.CeilToInt((float)gridLayout.transform.childCount / (float)gridLayout.constraintCount);

            var cellHeight = gridLayout.cellSize.y;
            var spacingHeight = gridLayout.spacing.y;

            return (rows * (cellHeight + spacingHeight) + _spacingY) * gridLayout.transform.parent.localScale.y;
        }
    }
}
