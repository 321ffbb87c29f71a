using UnityEngine.EventSystems;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace DOW
{
    /// <summary>
	/// We just invert what ever the mask was doing
    /// </summary>
    public class InverseMask : Mask
    {
		/// <summary>
		/// Points inside the rect are rejected, so touches fall through the hole. While disabled,
		/// every point counts as a hit.
		/// </summary>
		public override bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
				return true;
			return !RectTransformUtility.RectangleContainsScreenPoint (rectTransform, sp, eventCamera);
		}
    }
}
