// Stand-in for Unity's physics queries (the engine is not here): box colliders as axis-aligned world bounds, and raycasts against them.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 s = t.lossyScale, world_size = Vector3.Scale(s, size);
				// Only the centre offset is rotated and the size stays axis-aligned, whereas
				// Unity's world bounds of a rotated box grow to enclose it.
				return new Bounds(t.position + t.rotation * Vector3.Scale(s, center), new Vector3(Mathf.Abs(world_size.x), Mathf.Abs(world_size.y), Mathf.Abs(world_size.z)));
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			float best = float.PositiveInfinity;
			foreach (var go in Engine.objects)
			{
				if (go.destroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
				foreach (var c in go.components)
					if (c is Collider col && col.enabled && col.bounds.IntersectRay(ray, out float d) && d <= maxDistance && d < best)
					{
						best = d;
						hitInfo = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
					}
			}
			return hitInfo.collider != null;
		}
	}
}
