using UnityEngine;

namespace AssetLookup
{
	/// <summary>
	/// A pickup object on the track; the object a pickup handler was started by. The runner's range cast sends it
	/// OnTriggerEnter on each frame it touches it: the first hides it (until the lane items are reset) and picks
	/// up what its tag names.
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

		void OnTriggerEnter(Collider pCollider)
		{
			GameController.Instance.endlessController.HideLaneItem(gameObject);
			PickupManager.Instance.OnPickup(this, tag);
		}

		/// <summary>
		/// Checks the object is set up as its kind of pickup needs.
		/// </summary>
		public virtual void RunValidation()
		{
		}
	}
}
