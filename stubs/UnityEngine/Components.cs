// Stand-in for the Unity 4 engine (UnityEngine.dll): cameras, rendering, physics, animation, audio,
// particles, navigation and assets. Not Unity's code: nothing is drawn, heard, simulated or animated;
// these objects hold what the scripts set on them, and missing art is a blank placeholder.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public float[] layerCullDistances { get; set; } = new float[32];
		public float nearClipPlane { get; set; } = 0.3f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && camera.enabled)
					{
						return camera;
					}
				}
				return null;
			}
		}

		// A perspective camera looking down its forward axis, over a screen of Screen.width x Screen.height.
		Vector3 ViewDirection(Vector3 position)
		{
			float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			float sx = (position.x / Screen.width * 2f - 1f) * halfHeight * aspect;
			float sy = (position.y / Screen.height * 2f - 1f) * halfHeight;
			return transform.rotation * new Vector3(sx, sy, 1f);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(transform.position, ViewDirection(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + ViewDirection(position) * position.z;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material()
		{
			name = "Default-Material";
		}

		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Color GetColor(string propertyName)
		{
			return colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		/// <summary>
		/// These four setters keep nothing, unlike Unity's Material, which stores each value under
		/// its property name; only colors are read back here.
		/// </summary>
		public void SetFloat(string propertyName, float value) { }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { }
		public void SetTexture(string propertyName, Texture texture) { }
		public void SetTextureOffset(string propertyName, Vector2 offset) { }
	}

	public class Renderer : Component
	{
		Material rendererMaterial;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		/// <summary>
		/// True whenever the renderer is enabled and its object is active, whereas Unity's
		/// isVisible is true only while some camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material material
		{
			get { return rendererMaterial ?? (rendererMaterial = new Material()); }
			set { rendererMaterial = value; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class ParticleRenderer : Renderer
	{
	}

	public sealed class Mesh : Object
	{
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public sealed class MeshCollider : Collider
	{
	}

	public enum CollisionFlags
	{
		None = 0, Sides = 1, Above = 2, Below = 4
	}

	// Moves without collisions; the ground is never touched.
	// No physics scene: the ground is flat, at the height the character first moved from.
	public sealed class CharacterController : Collider
	{
		float? ground;

		/// <summary>
		/// Reads true before the first Move, while ground is still null, whereas Unity's isGrounded
		/// is false until a move has touched the ground.
		/// </summary>
		public bool isGrounded { get { return ground == null || transform.position.y <= ground.Value; } }

		public CollisionFlags Move(Vector3 motion)
		{
			ground = ground ?? transform.position.y;
			Vector3 position = transform.position + motion;
			CollisionFlags flags = CollisionFlags.None;
			if (position.y <= ground.Value)
			{
				position.y = ground.Value;
				flags = CollisionFlags.Below;
			}
			transform.position = position;
			return flags;
		}
	}

	public sealed class Rigidbody : Component
	{
		public bool freezeRotation { get; set; }
	}

	public enum WrapMode
	{
		Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8
	}

	public enum QueueMode
	{
		CompleteOthers = 0, PlayNow = 5
	}

	public class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y)
		{
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y)
		{
			return !ReferenceEquals(x, y);
		}
	}

	public sealed class AnimationState : TrackedReference
	{
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	// Clips are not played: an animation is over as soon as it starts.
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		// The model's clip is art the repository does not hold: a blank one.
		public AnimationClip clip { get; set; } = new AnimationClip();
		public WrapMode wrapMode { get; set; }
		public bool isPlaying { get { return false; } }

		/// <summary>
		/// Any name gets a new state with speed 1 and length 0, kept after first use, whereas Unity
		/// returns null for a name with no clip.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState state))
				{
					states[name] = state = new AnimationState();
				}
				return state;
			}
		}

		public bool Play() { return clip != null; }
		public bool Play(string animation) { return true; }
		public void Stop() { }
		public bool IsPlaying(string name) { return false; }
		public void CrossFade(string animation) { }
		public void CrossFade(string animation, float fadeLength) { }
		public AnimationState CrossFadeQueued(string animation) { return this[animation]; }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return this[animation]; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void PlayOneShot(AudioClip clip) { }
		public void Stop() { }
	}

	public sealed class AudioListener : Behaviour
	{
	}

	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public sealed class ParticleSystem : Component
	{
		bool playing;

		public bool isStopped { get { return !playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	// No navigation mesh: the agent is placed at its destination.
	public sealed class NavMeshAgent : Behaviour
	{
		public float angularSpeed { get; set; } = 120f;
		public int avoidancePriority { get; set; } = 50;
		public float radius { get; set; } = 0.5f;

		public bool SetDestination(Vector3 target)
		{
			transform.position = target;
			return true;
		}
	}

	public sealed class NavMeshObstacle : Behaviour
	{
		public float radius { get; set; } = 0.5f;
	}

	public class GUIElement : Behaviour
	{
	}

	public sealed class GUIText : GUIElement
	{
		public string text { get; set; }

		public Material material { get; set; } = new Material();
	}

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}

		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			// Every rectangle comes back all zero and nothing is packed, whereas Unity packs the
			// textures and returns each one's UV rectangle in the atlas.
			return new Rect[textures.Length];
		}
	}

	public class TextAsset : Object
	{
		public TextAsset()
		{
		}

		// The host hands in the text of a file shipped with the game, as Unity loads a text asset.
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; } = "";
	}

	public sealed class AudioClip : Object
	{
	}

	public sealed class AnimationClip : Object
	{
	}

	public class ScriptableObject : Object
	{
	}

	public sealed class GUISkin : ScriptableObject
	{
	}
}
