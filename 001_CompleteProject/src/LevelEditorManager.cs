/*
 * Turns the level editor's scene into a JSON string and builds the scene back from such a string.
 * CreateLevelJson reads the dot RectTransforms, every obstacle child of container and the tutorial
 * manager's hint paths. ParseLevelJson turns JSON into a LevelDefinition and fills defaults for
 * missing keys. LoadLevel empties the container with CleanLevel, copies the definition's header
 * and hint settings onto this component and the tutorial manager, then passes it to levelBuilder.
 * Reload runs both steps, so the current scene makes a round trip through JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityHelpers;

public class LevelEditorManager : MonoBehaviour
{
	public int levelId;
	public string levelName = string.Empty;
	public LevelTheme levelTheme = LevelTheme.PRESENT;
	public WallController.WALL_TYPE wallType = WallController.WALL_TYPE.FULL_WALL;
	public Transform container;

	private string lastJson = string.Empty;
	private SimpleJSON.JSONNode _levelJson;
	public WallController wallController;
	private LevelDefinition _levelDefinition;
	public LevelBuilder levelBuilder;
	private string reloadJson = string.Empty;
	public RectTransform[] dots;
	public LevelEditorTutorialManager tutorialManger;

	/// <summary>
	/// Every read rebuilds the JSON from the current scene, so the result includes any dot,
	/// obstacle or hint edits made since the last read.
	/// </summary>
	public string levelString {
		get {
			return _levelJson = CreateLevelJson ();
		}
	}

	public void UpdateWallView ()
	{
		wallController.UpdateWallView (wallType);
	}

	/// <summary>
	/// Enums are stored as integers through GetHashCode, which for int-based enums returns the
	/// value itself; ParseLevelJson casts them back.
	/// </summary>
	private string CreateLevelJson ()
	{
		
		_levelJson = string.Empty;
		JSONObject levelObject = new JSONObject ();
		levelObject.AddField (LevelJsonConst.LEVEL_NAME, levelName);
		levelObject.AddField (LevelJsonConst.LEVEL_ID, levelId);
		levelObject.AddField (LevelJsonConst.LEVEL_THEME, levelTheme.GetHashCode ());
		levelObject.AddField (LevelJsonConst.WALL_TYPE, wallType.GetHashCode ());
		// The dots array keeps the order of the dots field, and ParseLevelJson reads it back into
		// dotsPosition in that same order.
		levelObject.AddField (LevelJsonConst.DOTS_ARRAY, new JSONObject (JSONObject.Type.ARRAY));

		JSONObject jsonDotsArray = levelObject.GetField (LevelJsonConst.DOTS_ARRAY);
		for (int dotsIter = 0, iterCount = dots.Length; dotsIter < iterCount; dotsIter++) {
			JSONObject jsonDot = new JSONObject ();
			jsonDot.AddField (LevelJsonConst.DOT_POS_X, dots [dotsIter].anchoredPosition.x);
			jsonDot.AddField (LevelJsonConst.DOT_POS_Y, dots [dotsIter].anchoredPosition.y);
			jsonDotsArray.Add (jsonDot);
		}

		levelObject.AddField (LevelJsonConst.LEVEL_CONTENT, new JSONObject (JSONObject.Type.ARRAY));
		JSONObject jsonContentArray = levelObject.GetField (LevelJsonConst.LEVEL_CONTENT);
		// Each direct child of container is one obstacle and must carry an
		// ObstacleDefinitionEditor and a RectTransform; its anchored position, rect size, local
		// Euler angles and local scale are written as floats.
		foreach (Transform child in container) {
			JSONObject jsonObstacle = new JSONObject ();

			ObstacleDefinitionEditor def = child.GetComponent<ObstacleDefinitionEditor> ();
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_NAME, def.obstacleName);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_TYPE, def.obstacleType.GetHashCode ());
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_IS_FRONT_OF_DOTS, def.isFrontOfDots);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_POS_X, child.GetComponent<RectTransform> ().anchoredPosition.x);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_POS_Y, child.GetComponent<RectTransform> ().anchoredPosition.y);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_WIDHT, child.GetComponent<RectTransform> ().rect.width);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_HEIGHT, child.GetComponent<RectTransform> ().rect.height);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_LOCAL_ROTATION_X, child.GetComponent<RectTransform> ().localEulerAngles.x);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_LOCAL_ROTATION_Y, child.GetComponent<RectTransform> ().localEulerAngles.y);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_LOCAL_ROTATION_Z, child.GetComponent<RectTransform> ().localEulerAngles.z);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_LOCAL_SCALE_X, child.GetComponent<RectTransform> ().localScale.x);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_LOCAL_SCALE_Y, child.GetComponent<RectTransform> ().localScale.y);
			jsonObstacle.AddField (LevelJsonConst.OBSTACLE_LOCAL_SCALE_Z, child.GetComponent<RectTransform> ().localScale.z);

			jsonContentArray.Add (jsonObstacle);
		}

		// Each hint path becomes an object with a bezier flag and an array of x,y points; the z of
		// a point is not written.
		levelObject.AddField (LevelJsonConst.HINT_IS_TUTORIAL, tutorialManger.isTutorial);
		levelObject.AddField (LevelJsonConst.HINT_RADIUS, tutorialManger.radius);
		levelObject.AddField (LevelJsonConst.HINT_ELEMENT_COUNT, tutorialManger.elementCount);
		levelObject.AddField (LevelJsonConst.HINT_PATHS, new JSONObject (JSONObject.Type.ARRAY));

		JSONObject jsonHintArray = levelObject.GetField (LevelJsonConst.HINT_PATHS);

		for (int i = 0; i < tutorialManger.paths.Length; i++) {
			JSONObject jsonPath = new JSONObject ();
			jsonPath.AddField (LevelJsonConst.HINT_PATH_IS_BEZIER, tutorialManger.paths [i].bezier);
			jsonPath.AddField (LevelJsonConst.HINT_PATH_ELEMENT, new JSONObject (JSONObject.Type.ARRAY));
			JSONObject jsonHintElementArray = jsonPath.GetField (LevelJsonConst.HINT_PATH_ELEMENT);
			//custom hint builder
			for (var pointIndex = 0; pointIndex < tutorialManger.paths [i].path.Length; pointIndex++) {
				JSONObject vec = new JSONObject ();
				vec.AddField (LevelJsonConst.HINT_VECTOR_X, tutorialManger.paths [i].path [pointIndex].x);
				vec.AddField (LevelJsonConst.HINT_VECTOR_Y, tutorialManger.paths [i].path [pointIndex].y);
				jsonHintElementArray.Add (vec);
			}

			jsonHintArray.Add (jsonPath);
		}

		_levelJson = levelObject.ToString ();
		ParseLevelJson((string)_levelJson);
		return _levelJson;
	}

	/// <summary>
	/// CleanLevel must run first so the old obstacles are gone before BuildLevel adds new ones; it
	/// also sets paths to an empty array, which stays in place when the parsed definition has no
	/// paths.
	/// </summary>
	public void LoadLevel (string json)
	{
		CleanLevel ();
		_levelDefinition = ParseLevelJson (json);
		wallType = _levelDefinition.wallType;
		levelId = _levelDefinition.levelId;
		levelName = _levelDefinition.levelName;
		levelTheme = _levelDefinition.levelTheme;
		tutorialManger.elementCount = _levelDefinition.elementCount;
		tutorialManger.isTutorial = _levelDefinition.isTutorial;
		tutorialManger.radius = _levelDefinition.radius;
		if (_levelDefinition.paths != null) {
			tutorialManger.paths = _levelDefinition.paths;
		}
		levelBuilder.BuildLevel (_levelDefinition);
	}

	/// <summary>
	/// The JSON has to be built before LoadLevel, because LoadLevel starts with CleanLevel, which
	/// destroys the obstacles and empties the hint paths that CreateLevelJson reads.
	/// </summary>
	public void Reload ()
	{
		reloadJson = CreateLevelJson ();
		LoadLevel (reloadJson);
	}

	/// <summary>
	/// Uses no instance state. Missing header keys fall back to these defaults: empty name, id -1,
	/// theme and wall type 0.
	/// </summary>
	public static LevelDefinition ParseLevelJson (string json)
	{
		JSONObject jsonData = new JSONObject (json);

		string _levelName;
		jsonData.GetField (out _levelName, LevelJsonConst.LEVEL_NAME, string.Empty);
		int _levelId;
		jsonData.GetField (out _levelId, LevelJsonConst.LEVEL_ID, -1);
		int _levelTheme;
		jsonData.GetField (out _levelTheme, LevelJsonConst.LEVEL_THEME, 0);
		LevelDefinition tmpLevelDef = new LevelDefinition (_levelName, _levelId, (LevelTheme)_levelTheme);
		int _wallType;
		jsonData.GetField (out _wallType, LevelJsonConst.WALL_TYPE, 0);
		tmpLevelDef.wallType = (WallController.WALL_TYPE)_wallType;

		int i = 0;
		JSONObject contentData = jsonData.GetField (LevelJsonConst.LEVEL_CONTENT);
		for (i = 0; i < contentData.Count; i++) {
			ObstacleDefinition definition = new ObstacleDefinition ();
			JSONObject item = contentData [i];

			item.GetField (ref definition.obstacleName, LevelJsonConst.OBSTACLE_NAME);
			int obstacleType;
			item.GetField (out obstacleType, LevelJsonConst.OBSTACLE_TYPE, 0);
			definition.obstacleType = (ObstacleDefinition.TYPE)obstacleType;

			item.GetField (ref definition.posX, LevelJsonConst.OBSTACLE_POS_X);
			item.GetField (ref definition.posY, LevelJsonConst.OBSTACLE_POS_Y);
			item.GetField (ref definition.width, LevelJsonConst.OBSTACLE_WIDHT);
			item.GetField (ref definition.height, LevelJsonConst.OBSTACLE_HEIGHT);
			item.GetField (ref definition.isFrontOfDots, LevelJsonConst.OBSTACLE_IS_FRONT_OF_DOTS);
			item.GetField (ref definition.rotX, LevelJsonConst.OBSTACLE_LOCAL_ROTATION_X);
			item.GetField (ref definition.rotY, LevelJsonConst.OBSTACLE_LOCAL_ROTATION_Y);
			item.GetField (ref definition.rotZ, LevelJsonConst.OBSTACLE_LOCAL_ROTATION_Z);
			item.GetField (ref definition.rotW, LevelJsonConst.OBSTACLE_LOCAL_ROTATION_W);
			// Scale is read only when all three axes are present; an entry with only x and y gets
			// scale 1,1,1 and the two stored values are dropped.
			if (item.HasField (LevelJsonConst.OBSTACLE_LOCAL_SCALE_X)
			    && item.HasField (LevelJsonConst.OBSTACLE_LOCAL_SCALE_Y)
			    && item.HasField (LevelJsonConst.OBSTACLE_LOCAL_SCALE_Z)) {
				item.GetField (ref definition.scaleX, LevelJsonConst.OBSTACLE_LOCAL_SCALE_X);
				item.GetField (ref definition.scaleY, LevelJsonConst.OBSTACLE_LOCAL_SCALE_Y);
				item.GetField (ref definition.scaleZ, LevelJsonConst.OBSTACLE_LOCAL_SCALE_Z);
			} else {
				definition.scaleX = 1f;
				definition.scaleY = 1f;
				definition.scaleZ = 1f;
			}

			// This out-read sets isFrontOfDots again and gives false when the key is absent; mass
			// and gravity default to 1.
			item.GetField (out definition.isFrontOfDots, LevelJsonConst.OBSTACLE_IS_FRONT_OF_DOTS, false);
			item.GetField (out definition.mass, LevelJsonConst.OBSTACLE_MASS, 1f);
			item.GetField (out definition.gravity, LevelJsonConst.OBSTACLE_GRAVITY, 1f);

			tmpLevelDef.AddObstacle (definition);
		}

		// A dot with a missing x or y key takes 0 for that axis.
		JSONObject dotsData = jsonData.GetField (LevelJsonConst.DOTS_ARRAY);
		for (i = 0; i < dotsData.Count; i++) {
			float posx;
			dotsData [i].GetField (out posx, LevelJsonConst.DOT_POS_X, 0f);
			float posy;
			dotsData [i].GetField (out posy, LevelJsonConst.DOT_POS_Y, 0f);
			tmpLevelDef.dotsPosition.Add (new Vector2 (posx, posy));
		}
		//Complete Hint


		jsonData.GetField (out tmpLevelDef.elementCount, LevelJsonConst.HINT_ELEMENT_COUNT, 30);
		jsonData.GetField (out tmpLevelDef.radius, LevelJsonConst.HINT_RADIUS, 1f);
		jsonData.GetField (out tmpLevelDef.isTutorial, LevelJsonConst.HINT_IS_TUTORIAL, false);

		// Without HINT_PATHS, paths keeps the value LevelDefinition gives it, and LoadLevel then
		// leaves the tutorial manager's paths unchanged.
		JSONObject hints = jsonData.GetField (LevelJsonConst.HINT_PATHS);
		if (hints != null) {
			tmpLevelDef.paths = new HintHelperModel[hints.Count];
			for (i = 0; i < hints.Count; i++) {
				JSONObject item = hints [i];
				HintHelperModel def = new HintHelperModel ();

				item.GetField (out def.bezier, LevelJsonConst.HINT_PATH_IS_BEZIER, true);
				JSONObject path = item.GetField (LevelJsonConst.HINT_PATH_ELEMENT);
				Vector3[] elements = new Vector3[path.Count];
				def.path = elements;
				for (int j = 0; j < path.Count; j++) {

					// z stays 0 because only x and y are stored; a saved point (3.5, -2) comes
					// back as (3.5, -2, 0).
					float x = 0.0f, y = 0.0f, z = 0.0f;
					path [j].GetField (ref x, LevelJsonConst.HINT_VECTOR_X);
					path [j].GetField (ref y, LevelJsonConst.HINT_VECTOR_Y);
					elements [j] = new Vector3 (x, y, z);
				}
				tmpLevelDef.paths [i] = def;
			}
		}
			
		return tmpLevelDef;
	}

	/// <summary>
	/// Children are copied to a list first so that destroying them does not change the set being
	/// enumerated. DestroyImmediate empties the container at once, before a following BuildLevel
	/// call. Only levelName and the hint paths are reset; the other header fields keep their
	/// values.
	/// </summary>
	public void CleanLevel ()
	{
		List<GameObject> children = new List<GameObject> ();
		foreach (Transform child in container) {
			children.Add (child.gameObject);
		}
		children.ForEach (child => DestroyImmediate (child));
		levelName = string.Empty;
		tutorialManger.paths = new HintHelperModel[0];
	}
}
