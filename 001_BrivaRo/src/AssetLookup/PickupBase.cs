using UnityEngine;

namespace AssetLookup
{
	/// <summary>
	/// A pickup object on the track; the object a pickup handler was started by.
	/// </summary>
	public class PickupBase : MonoBehaviour
	{
		[HideInInspector]
		public Transform m_Transform;

		public virtual void Awake()
		{
			m_Transform = transform;
		}

		public virtual void OnEnable()
		{
		}

		/// <summary>
		/// Checks the object is set up as its kind of pickup needs.
		/// </summary>
		public virtual void RunValidation()
		{
		}
	}
}
