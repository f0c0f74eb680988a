// Stand-in for Unity's UnityEngine.UI GridLayoutGroup: it keeps its settings; layout is not computed (nothing draws).
namespace UnityEngine.UI
{
	public class GridLayoutGroup : EventSystems.UIBehaviour
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		int m_ConstraintCount = 2;
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public Constraint constraint { get; set; }
		public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
	}
}
