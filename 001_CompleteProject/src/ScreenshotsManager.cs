/*
 * Renders a camera into an offscreen texture sized from the screen height and reads it back. It
 * then writes a smaller copy as a PNG named after the level in the persistent data folder, and
 * LoadPNG reads that same path back. The larger readback is exposed as shareTexture. The PNG is
 * written by a coroutine at the end of the frame, which then detaches the camera's target texture,
 * clears the active render texture and calls onFinish(true).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ScreenshotsManager : MonoBehaviour {
	
	public Action<bool> onFinish;

	private RenderTexture mediumTexture;
	private RenderTexture miniTexture;
	private Texture2D miniTexture2D;
	private Texture2D mediumTexture2D;
	public Texture2D shareTexture{ get; private set; }

	public float shareTextureHeightMultiplier = 0.5f;
	public float miniTextureHeightMultiplier = 0.25f;

	public void SaveScreenToDisk(Camera cam, string levelName)
	{
		// Width is 4:3 of the height; for example, a screen height of 1080 with the multiplier 0.5
		// gives 540 rows and RoundToInt(540 * 1.333) = 720 columns.
		int mediumResolutionHeight = Mathf.RoundToInt(Screen.height * shareTextureHeightMultiplier);
		int mediumResolutionWidth = Mathf.RoundToInt(mediumResolutionHeight * 1.333f);
		int miniResolutionHeight = Mathf.RoundToInt(Screen.height * miniTextureHeightMultiplier);
		int miniResolutionWidth = Mathf.RoundToInt(miniResolutionHeight * 1.333f);

		// All four textures are created on the first call and reused afterwards, so sizes computed
		// on later calls are not applied to them.
		if(mediumTexture == null){
			mediumTexture = new RenderTexture(mediumResolutionWidth, mediumResolutionHeight, 16, RenderTextureFormat.ARGB32);
		}

		if(mediumTexture2D == null){
			mediumTexture2D = new Texture2D(mediumResolutionWidth, mediumResolutionHeight, TextureFormat.RGB24, false);
		}

		if(miniTexture == null){
			miniTexture = new RenderTexture(miniResolutionWidth, miniResolutionHeight, 16, RenderTextureFormat.ARGB32);
		}

		if(miniTexture2D == null){
			miniTexture2D = new Texture2D(miniResolutionWidth, miniResolutionHeight, TextureFormat.RGB24, false);
		}
		
		RenderTexture.active = mediumTexture;
		cam.targetTexture = mediumTexture;
		cam.Render();

		// ReadPixels copies from RenderTexture.active, which is why mediumTexture is made active
		// before the camera renders.
		mediumTexture2D.ReadPixels(new Rect(0, 0, mediumTexture.width, mediumTexture.height), 0, 0);
		// The mini image is produced by scaling the medium render, and mini is then made active so
		// the next ReadPixels reads the small image.
		Graphics.Blit(mediumTexture, miniTexture);

		RenderTexture.active = miniTexture;
		miniTexture2D.ReadPixels(new Rect(0, 0, miniTexture.width, miniTexture.height), 0, 0);
		// shareTexture points at the reused medium Texture2D, so the next capture overwrites what
		// it shows.
		shareTexture = mediumTexture2D;

		StartCoroutine(Save(cam, levelName));
	}

	/// <summary>
	/// Returns null when no PNG exists for the level; otherwise the 2x2 texture is replaced by the
	/// decoded image size.
	/// </summary>
	public Texture2D LoadPNG(string levelName) {
		string filePath = GetPath(levelName);
		Texture2D texture = null;
		if(File.Exists(filePath))
		{
			var fileData = File.ReadAllBytes(filePath);
			texture = new Texture2D(2, 2);
			texture.name = levelName;
			texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.
		}
		return texture;
	}

	string GetPath(string levelName)
	{	
		return Application.persistentDataPath + "/Level_" + levelName + ".png";
	}

	IEnumerator Save(Camera cam, string levelName)
	{
		yield return new WaitForEndOfFrame();
		// Only the mini image is encoded and written, overwriting any earlier file for the same
		// level.
		File.WriteAllBytes(GetPath(levelName), miniTexture2D.EncodeToPNG());
		RenderTexture.active = null;
		cam.targetTexture = null;

		if(onFinish != null){
			onFinish(true);
		}
	}
}
