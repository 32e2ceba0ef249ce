// Stand-in for UnityEngine's Camera: renders nothing; screen/world point mapping is real orthographic maths
// against Screen and the camera's transform.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		float aspect => pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f;

		/// <summary>
		/// Always orthographic maths; Unity maps a perspective camera's points through its field of
		/// view instead.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect pr = pixelRect;
			float nx = (p.x - pr.x) / pr.width * 2f - 1f, ny = (p.y - pr.y) / pr.height * 2f - 1f;
			var local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Rect pr = pixelRect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(pr.x + (local.x / (orthographicSize * aspect) + 1f) * 0.5f * pr.width,
				pr.y + (local.y / orthographicSize + 1f) * 0.5f * pr.height, local.z);
		}
	}
}
