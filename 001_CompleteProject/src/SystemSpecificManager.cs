/*
 * Whenever enabled, hides the editor and iOS objects and shows the Android one, without checking
 * the running platform.
 */
using UnityEngine;

public class SystemSpecificManager : MonoBehaviour{
	public GameObject editor;
	public GameObject iOS;
	public GameObject android; 
	void OnEnable()
	{
		editor.SetActive(false);
		iOS.SetActive(false);
		android.SetActive(true);
	}
}
