using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Garravel
{
	/// <summary>
	/// Helpers over a UI object and its children.
	/// </summary>
	public static class NGUIUtils
	{
		/// <summary>
		/// Sets the alpha of every graphic and canvas group under the object.
		/// </summary>
		public static void SetUIAlpha(GameObject gameObject, float alpha)
		{
			foreach (Graphic graphic in gameObject.GetComponentsInChildren<Graphic>(true))
			{
				Color color = graphic.color;
				color.a = alpha;
				graphic.color = color;
			}
			foreach (CanvasGroup group in gameObject.GetComponentsInChildren<CanvasGroup>(true))
			{
				group.alpha = alpha;
			}
		}

		/// <summary>
		/// Stops the tweens running on the object's transforms, those of the children too when asked.
		/// </summary>
		public static void DisableUITweens(GameObject gameObject, bool includeChildren)
		{
			Transform[] transforms = includeChildren ? gameObject.GetComponentsInChildren<Transform>(true) : new[] { gameObject.transform };
			foreach (Transform transform in transforms)
			{
				DOTween.Kill(transform);
			}
		}
	}
}
