// Stand-in for Unity's UnityEngine.Camera (no drawing): an orthographic camera that maps screen pixels to world points.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// Enabled cameras in the order they were enabled; main is the first one still active.
		private static readonly List<Camera> s_cameras = new List<Camera>();

		[SerializeField] private bool m_orthographic = true;
		[SerializeField] private float m_orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				for (int i = 0; i < s_cameras.Count; ++i)
				{
					Camera camera = s_cameras[i];
					if (camera && camera.isActiveAndEnabled)
					{
						return camera;
					}
				}
				return null;
			}
		}

		public bool orthographic
		{
			get { return m_orthographic; }
			set { m_orthographic = value; }
		}

		public float orthographicSize
		{
			get { return m_orthographicSize; }
			set { m_orthographicSize = value; }
		}

		public float aspect
		{
			get { return Screen.width / (float)Screen.height; }
		}

		/// <summary>
		/// Orthographic mapping: the screen spans 2 * orthographicSize world units vertically around
		/// the camera position; z is the distance in front of the camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = m_orthographicSize;
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3(
				(position.x / Screen.width * 2f - 1f) * halfWidth,
				(position.y / Screen.height * 2f - 1f) * halfHeight,
				position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(origin, transform.rotation * Vector3.forward);
		}

		private void OnEnable()
		{
			s_cameras.Remove(this);
			s_cameras.Add(this);
		}

		private void OnDisable()
		{
			s_cameras.Remove(this);
		}
	}
}
