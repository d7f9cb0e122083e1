using System;
using UnityEngine;

namespace AssetLookup
{
	/// <summary>
	/// An object not set up as its kind needs, found by RunValidation.
	/// </summary>
	public class ValidationException : Exception
	{
		public readonly GameObject m_Object;

		public ValidationException(string pMessage, GameObject pObject) : base(pMessage + " (" + pObject.name + ")")
		{
			m_Object = pObject;
		}
	}
}
