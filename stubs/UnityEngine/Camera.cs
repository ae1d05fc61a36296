// Stand-in for UnityEngine.Camera (no engine here): Camera.main made on demand ("Main Camera" at (0,0,-10)), field of view, screen-to-world projection.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

		// The first active camera tagged MainCamera; the scene's default one is made when there is none.
		public static Camera main
		{
			get
			{
				foreach (var go in Engine.objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent(typeof(Camera)) is Camera c && c.enabled) return c;
				var cam = new GameObject("Main Camera") { tag = "MainCamera" };
				cam.transform.position = new Vector3(0, 0, -10);
				return cam.AddComponent<Camera>();
			}
		}

		// position.z is the distance in front of the camera
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float nx = Screen.width == 0 ? 0 : position.x / Screen.width * 2 - 1;
			float ny = Screen.height == 0 ? 0 : position.y / Screen.height * 2 - 1;
			float halfHeight = orthographic ? orthographicSize : position.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			var local = new Vector3(nx * halfHeight * aspect, ny * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}
	}
}
