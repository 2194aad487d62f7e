// Stand-in for UnityEngine.UI.GridLayoutGroup (Unity engine UI): layout settings; no layout is done.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : EventSystems.UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }
}
