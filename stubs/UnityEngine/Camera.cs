// Stand-in for the Unity engine (UnityEngine.Camera): real projection math for the size Screen reports, renders nothing.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.Live<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		// Viewport x, y in 0..1 over the camera's rect; z = distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfSize(v.z);
			return new Vector3(0.5f + 0.5f * v.x / half.x, 0.5f + 0.5f * v.y / half.y, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfSize(position.z);
			Vector3 v = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * v;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// From the near plane, through the point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}

		// Half the width and height of the view at that distance.
		Vector2 HalfSize(float depth)
		{
			float h = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			return new Vector2(h * aspect, h);
		}
	}
}
