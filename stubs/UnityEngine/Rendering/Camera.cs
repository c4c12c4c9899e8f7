// Stand-in for Unity's UnityEngine.Camera: an orthographic camera as plain values. Its screen is
// Screen.width x Screen.height pixels; screen, viewport and world points convert through the
// camera's position and orthographicSize (its rotation is not applied). Camera.main is the first
// enabled camera on an active object tagged "MainCamera", as in Unity.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private float m_orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
					if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
						return camera;
				return null;
			}
		}

		public float orthographicSize
		{
			get { return m_orthographicSize; }
			set { m_orthographicSize = value; }
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		public float aspect
		{
			get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
		}

		// World units per screen pixel.
		private float UnitsPerPixel
		{
			get { return pixelHeight > 0 ? 2f * m_orthographicSize / pixelHeight : 0f; }
		}

		// position.z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float upp = UnitsPerPixel;
			return new Vector3(eye.x + (position.x - pixelWidth / 2f) * upp, eye.y + (position.y - pixelHeight / 2f) * upp, eye.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float upp = UnitsPerPixel;
			if (upp == 0f)
				return new Vector3(0f, 0f, position.z - eye.z);
			return new Vector3((position.x - eye.x) / upp + pixelWidth / 2f, (position.y - eye.y) / upp + pixelHeight / 2f, position.z - eye.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);
		}
	}
}
