/*
 * Renders the camera into an off-screen texture the size of the canvas rect and reads it into a
 * Texture2D. It passes the texture to TextureScale.Bilinear with 216 by 160 and writes it as a PNG
 * to persistentDataPath under Level_ plus the level name. LoadPNG reads the same path back.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class LevelEditorScreenshotManager : MonoBehaviour
{
	public Camera cam;
	public Canvas canvas;

	public void saveScreenToDisk (string levelName)
	{
		Debug.Log ("screen w " + Screen.width + " " + Screen.height);
		RenderTexture rt = new RenderTexture ((int)canvas.GetComponent<RectTransform> ().rect.width, (int)canvas.GetComponent<RectTransform> ().rect.height, 16);
		rt.Create ();
		// ReadPixels copies from RenderTexture.active, so the render texture must be active and
		// rendered into before the read; both references are reset afterwards.
		RenderTexture.active = rt;
		cam.targetTexture = rt;
		cam.Render();

		try {
			Texture2D screenshot = new Texture2D (cam.targetTexture.width, cam.targetTexture.height, TextureFormat.RGB24, false);
			screenshot.ReadPixels (new Rect (0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
			screenshot.Apply ();
			RenderTexture.active = null;
			cam.targetTexture = null;

			TextureScale.Bilinear (screenshot, 216, 160);
			Debug.Log ("Application.persistentDataPath " + Application.persistentDataPath);
			var bytes = screenshot.EncodeToPNG ();
			var filename = Application.persistentDataPath + "/Level_" + levelName + ".png";
			File.WriteAllBytes (filename, bytes);
			Destroy (screenshot);
			Debug.Log ("Screenshot saved");
		} catch {
			Debug.Log ("Screenshot failed");
		}
		Destroy (rt);
	}

	/// <summary>
	/// Returns null when no file exists for the name; LoadImage replaces the 2 by 2 size with the
	/// image's own size.
	/// </summary>
	public Texture2D LoadPNG (string levelName)
	{
		string path = Application.persistentDataPath + "/Level_" + levelName + ".png";

		Texture2D tex = null;
		if (File.Exists (path)) {
			byte[] fileData = File.ReadAllBytes (path);
			tex = new Texture2D (2, 2);
			tex.LoadImage (fileData);
		}
		return tex;
	}
}
