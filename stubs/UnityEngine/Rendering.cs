// Stand-in for UnityEngine cameras, renderers, materials and particles (engine replacement; nothing is drawn): camera projections are computed, the rest holds values and times.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> all = new List<Camera>();

		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] float m_Aspect;

		internal override void OnAttached() { all.Add(this); }

		internal override void OnDetached() { all.Remove(this); }

		public static Camera main { get { return all.Find(c => c.enabled && c.go.activeInHierarchy && c.go.tag == "MainCamera"); } }

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

		public float aspect
		{
			get { Rect r = pixelRect; return m_Aspect > 0f ? m_Aspect : r.height > 0f ? r.width / r.height : 1f; }
			set { m_Aspect = value; }
		}

		/// <summary>
		/// Draws nothing. Unity renders the camera's view to its target.
		/// </summary>
		public void Render() { }

		// Half the view's height and width at distance z in front of the camera.
		float HalfHeight(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			if (h == 0f)
				return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(0.5f + l.x / (h * aspect) * 0.5f, 0.5f + l.y / h * 0.5f, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * l;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
	}

	public class Skybox : Behaviour
	{
		public Material material;
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero;
		public Color color = Color.white;

		public Material() { }

		/// <summary>
		/// The copy keeps the source's name unchanged. Unity's instanced material gets "
		/// (Instance)" appended.
		/// </summary>
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			color = source.color;
		}
	}

	// material gives this renderer its own copy of the shared material on first use, as the engine does.
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		public Material sharedMaterial;
		Material instance;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material material
		{
			get
			{
				if (instance == null || instance != sharedMaterial)
					sharedMaterial = instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
				return instance;
			}
			set { sharedMaterial = instance = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float startWidth = 1f;
		public float endWidth = 1f;
		public float time = 5f;

		/// <summary>
		/// Empty here. Unity removes the trail's recorded points.
		/// </summary>
		public void Clear() { }
	}

	// Alive from Play for startDelay + duration, or until Stop when it loops (off by default, so a blank effect ends); playOnAwake plays it each time it is enabled.
	public class ParticleSystem : Component
	{
		public float startDelay;
		public float duration = 5f;
		public bool loop;
		public bool playOnAwake = true;

		bool playing, awaitingEnable = true;
		float playedAt;

		public void Play()
		{
			playing = true;
			awaitingEnable = false;
			playedAt = Time.time;
		}

		public void Stop() { playing = false; }

		public void Clear() { }

		public bool IsAlive() { return IsAlive(true); }

		public bool IsAlive(bool withChildren)
		{
			if (awaitingEnable && playOnAwake && go.activeInHierarchy)
				Play();
			bool alive = playing && (loop || Time.time < playedAt + startDelay + duration);
			if (!alive && withChildren)
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
					if (child != this && child.IsAlive(false))
						return true;
			return alive;
		}

		void OnEnable()
		{
			if (awaitingEnable && playOnAwake)
				Play();
		}

		void OnDisable()
		{
			playing = false;
			awaitingEnable = true;
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public void ClearParticles() { }
	}
}
