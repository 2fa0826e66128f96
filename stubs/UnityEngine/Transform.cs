// Stands in for Unity's UnityEngine.Transform: position, rotation and scale in the parent tree.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		private Vector3 localPos;
		private Vector3 localScl = new Vector3(1f, 1f, 1f);
		private Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 position
		{
			get
			{
				if (parentTransform == null)
				{
					return localPos;
				}
				Vector3 s = parentTransform.lossyScale;
				Vector3 scaled = new Vector3(localPos.x * s.x, localPos.y * s.y, localPos.z * s.z);
				return parentTransform.position + Quaternion.Rotate(parentTransform.rotation, scaled);
			}
			set
			{
				if (parentTransform == null)
				{
					localPos = value;
					return;
				}
				Vector3 s = parentTransform.lossyScale;
				Vector3 v = Quaternion.Rotate(Quaternion.Inverse(parentTransform.rotation), value - parentTransform.position);
				localPos = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
			}
		}

		/// <summary>
		/// Public in Unity; internal here, so game scripts cannot use world rotation.
		/// </summary>
		internal Quaternion rotation
		{
			get { return parentTransform == null ? localRot : Quaternion.Multiply(parentTransform.rotation, localRot); }
			set { localRot = parentTransform == null ? value : Quaternion.Multiply(Quaternion.Inverse(parentTransform.rotation), value); }
		}

		/// <summary>
		/// Unity's lossyScale is a public read-only property; here it is internal.
		/// </summary>
		internal Vector3 lossyScale
		{
			get
			{
				if (parentTransform == null)
				{
					return localScl;
				}
				Vector3 s = parentTransform.lossyScale;
				return new Vector3(localScl.x * s.x, localScl.y * s.y, localScl.z * s.z);
			}
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		// Setting the parent keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (value == parentTransform)
				{
					return;
				}
				bool was = gameObject.activeInHierarchy;
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scl = lossyScale;
				Detach();
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
					Vector3 ps = value.lossyScale;
					localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
				}
				else
				{
					localScl = scl;
				}
				position = pos;
				rotation = rot;
				if (was != gameObject.activeInHierarchy)
				{
					gameObject.OnHierarchyActive(!was);
				}
			}
		}

		internal void Detach()
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
				parentTransform = null;
			}
		}

		// Attaches without keeping world values (used when copying a tree).
		internal void AttachLocal(Transform p)
		{
			parentTransform = p;
			p.children.Add(this);
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// A child by name, or by a path of names ("a/b"), inactive ones included.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children)
				{
					if (c.gameObject.name == part)
					{
						found = c;
						break;
					}
				}
				if (found == null)
				{
					return null;
				}
				t = found;
			}
			return t;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRot = Quaternion.Multiply(localRot, Quaternion.FromEuler(eulerAngles));
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
