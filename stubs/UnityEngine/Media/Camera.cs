// Stand-in for the Unity engine: Camera (orthographic projection between screen pixels and world space; nothing is drawn).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		// The normalized viewport rectangle on the screen.
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		private float aspectOverride = -1f;

		// First enabled camera on an active object tagged MainCamera, else the first such camera at all.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in EngineHost.AllGameObjects)
				{
					if (!go.activeInHierarchy)
					{
						continue;
					}
					Camera camera = go.GetComponent<Camera>();
					if (camera == null || !camera.enabled)
					{
						continue;
					}
					if (go.tag == "MainCamera")
					{
						return camera;
					}
					if (first == null)
					{
						first = camera;
					}
				}
				return first;
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = EngineHost.ScreenWidth;
				float h = EngineHost.ScreenHeight;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public float pixelWidth
		{
			get { return pixelRect.width; }
		}

		public float pixelHeight
		{
			get { return pixelRect.height; }
		}

		// Width over height of the viewport unless set.
		public float aspect
		{
			get { return aspectOverride > 0f ? aspectOverride : pixelWidth / pixelHeight; }
			set { aspectOverride = value; }
		}

		// Screen pixels (0,0 bottom-left; z = distance in front of the camera) to world space.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			float vx = (position.x - pr.x) / pr.width;
			float vy = (position.y - pr.y) / pr.height;
			return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z);
		}

		// Viewport (0..1 across the camera's rect) to world: the visible height is 2 * orthographicSize around the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x * 2f - 1f) * orthographicSize * aspect, (position.y * 2f - 1f) * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f, (local.y / orthographicSize + 1f) * 0.5f, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(origin, transform.rotation * Vector3.forward);
		}
	}
}
