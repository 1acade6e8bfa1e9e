// Stands in for Unity's renderers, cameras (plain projection math) and canvases; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		// The size of the bounds, given where the object is made (there is no mesh); the centre follows the transform.
		public Vector3 size { get; set; } = Vector3.one;
		public Material material { get; set; }
		public Bounds bounds { get { return new Bounds(transform.position, size); } set { size = value.size; } }
	}

	public class MeshRenderer : Renderer { }

	// Looks along its +z; the screen is Screen.width x Screen.height pixels, origin bottom left.
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public float fieldOfView { get; set; } = 60;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The enabled camera tagged MainCamera, else the first enabled one.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in Engine.ActiveObjects(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					first = first ?? c;
				}
				return first;
			}
		}

		float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hh = HalfHeight(l.z);
			return new Vector3((0.5f + l.x / (2 * hh * aspect)) * Screen.width, (0.5f + l.y / (2 * hh)) * Screen.height, l.z);
		}

		// position.z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float hh = HalfHeight(position.z);
			Vector3 l = new Vector3((position.x / Screen.width - 0.5f) * 2 * hh * aspect, (position.y / Screen.height - 0.5f) * 2 * hh, position.z);
			return transform.position + transform.rotation * l;
		}
	}

	// A root canvas covers the screen: its rect is the screen, its centre the screen's centre.
	public class Canvas : Behaviour
	{
		internal override void OnAttach()
		{
			gameObject.MakeRect();
			if (transform.parent == null) transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		}
	}
}
