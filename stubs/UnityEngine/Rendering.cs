// Stand-in for Unity's rendering and audio components (the engine is not here): nothing is drawn or heard; state is kept for the game and the host.
namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		internal Renderer owner;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
		internal Material() { }
		public bool HasProperty(string propertyName) => propertyName == "_Color" || propertyName == "_MainTex";
	}

	public class Renderer : Component
	{
		Material _material;
		public bool enabled { get; set; } = true;

		// Each renderer gets its own copy of a shared material on first use, as Unity's Renderer.material does.
		public Material material
		{
			get
			{
				if (_material == null) _material = new Material { name = "Default-Material", owner = this };
				else if (_material.owner != this) _material = new Material(_material) { name = _material.name + " (Instance)", owner = this };
				return _material;
			}
			set => _material = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float aspect => Screen.width / (float)Screen.height;

		public static Camera main
		{
			get
			{
				foreach (var go in Engine.objects)
					if (!go.destroyed && go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}

		// Orthographic projection: the view is 2*orthographicSize high and aspect times that wide.
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float vx = (pos.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, vy = (pos.y / Screen.height - 0.5f) * 2f * orthographicSize;
			Transform t = transform;
			return new Ray(t.position + t.right * vx + t.up * vy, t.forward);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((v.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width, (v.y / (2f * orthographicSize) + 0.5f) * Screen.height, v.z);
		}
	}

	public class AudioSource : Behaviour
	{
		public bool playOnAwake = true, loop;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Pause() => isPlaying = false;
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
