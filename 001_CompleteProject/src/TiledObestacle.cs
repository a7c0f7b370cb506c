/*
 * Scales the UICircle texture so it tiles in proportion to the width of the RectTransform. It runs
 * in edit mode too, and skips the work when no texture is set.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using DG.Tweening;

[ExecuteInEditMode]
public class TiledObestacle : MonoBehaviour {
	void Start() {
		if (GetComponent<UICircle>().material.mainTexture == null) {
			return;
		}
		GetComponent<UICircle>().material.SetTextureScale("_MainTex", new Vector2(2, 2));
		// The ratio of the rect width to the texture width sets the tiling; for example, 256 over
		// 128 gives kf 2, which gives a scale of (4, 4).
		var kf = (GetComponent<RectTransform>().sizeDelta[0] / GetComponent<UICircle>().material.mainTexture.width);
		GetComponent<UICircle>().material.SetTextureScale("_MainTex", new Vector2(2 * kf, 2 * kf));
		GetComponent<UICircle>().SetMaterialDirty();
	}

	void OnRectTransformDimensionsChange() {
		if (GetComponent<UICircle>().material.mainTexture == null) {
			return;
		}

		var kf = (GetComponent<RectTransform>().sizeDelta[0] / GetComponent<UICircle>().material.mainTexture.width);
		GetComponent<UICircle>().material.SetTextureScale("_MainTex", new Vector2(2 * kf, 2 * kf));
	}
}
