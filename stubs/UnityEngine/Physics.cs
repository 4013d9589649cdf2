// Stand-in for the Unity engine (UnityEngine): plain physics. A Rigidbody moves by its velocity
// each frame; when one of its colliders comes to overlap a trigger, OnTriggerEnter goes to the
// components of both objects, each with the other's collider.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;

		static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static void Step(float deltaTime)
		{
			Collider[] triggers = Object.FindObjectsOfType<Collider>().Where(c => c.isTrigger).ToArray();
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				body.transform.position += body.velocity * deltaTime;
				foreach (Collider own in body.gameObject.components.OfType<Collider>().Where(c => !c.destroyed))
					foreach (Collider trigger in triggers)
					{
						var pair = new KeyValuePair<Collider, Collider>(own, trigger);
						if (!own.Overlaps(trigger)) touching.Remove(pair);
						else if (touching.Add(pair))
						{
							foreach (Component c in trigger.gameObject.components.ToArray()) Player.Send(c, "OnTriggerEnter", own);
							foreach (Component c in body.gameObject.components.ToArray()) Player.Send(c, "OnTriggerEnter", trigger);
						}
					}
			}
			touching.RemoveWhere(p => p.Key == null || p.Value == null);
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;

		internal virtual Vector3 HalfSize { get { return Vector3.zero; } }
		internal virtual Vector3 Center { get { return transform.position; } }

		/// <summary>
		/// Box against box, in the other box's frame, with this box's extents taken as they are;
		/// enough for objects that lie roughly along each other, as a car in a gate.
		/// </summary>
		internal bool Overlaps(Collider other)
		{
			Vector3 d = Quaternion.Inverse(other.transform.rotation) * (Center - other.Center);
			Vector3 a = HalfSize, b = other.HalfSize;
			return Mathf.Abs(d.x) <= a.x + b.x && Mathf.Abs(d.y) <= a.y + b.y && Mathf.Abs(d.z) <= a.z + b.z;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal override Vector3 HalfSize { get { return size / 2; } }
		internal override Vector3 Center { get { return transform.TransformPoint(center); } }
	}
}
