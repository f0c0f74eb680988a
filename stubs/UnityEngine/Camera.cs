// Stand-in for Unity's Camera: it renders nothing; it maps world points to the screen with a plain orthographic projection.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public static Camera main { get { return System.Array.Find(FindObjectsOfType<Camera>(), c => c.CompareTag("MainCamera")); } }
		public static Camera current { get { return main; } }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>
		/// Always uses a plain orthographic mapping and ignores rect. Unity uses the camera's
		/// projection and viewport.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float unit = Screen.height / (2f * orthographicSize);
			return new Vector3(Screen.width / 2f + local.x * unit, Screen.height / 2f + local.y * unit, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = Screen.height / (2f * orthographicSize);
			return transform.TransformPoint(new Vector3((position.x - Screen.width / 2f) / unit, (position.y - Screen.height / 2f) / unit, position.z));
		}
	}
}
