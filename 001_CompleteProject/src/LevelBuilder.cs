/*
 * Builds a level scene from its definition. The string overload loads and parses Levels/<name>
 * JSON from Resources, and the LevelDefinition overload picks the theme, sets the background,
 * border and wall, then instantiates every obstacle. Each obstacle is sized, rotated, scaled,
 * parented and placed, and its colliders are fitted to its size. The two dots are placed last.
 * Every obstacle is kept in allObjects, and those with a MovingObstacle also go into
 * movingObjects, which GameManager activates. StopAllObjects stops each obstacle through
 * IObstacle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Garravel;

public class LevelBuilder : MonoBehaviour
{

    /// <summary>
    /// Only set by the string overload of BuildLevel; building from a LevelDefinition leaves it
    /// unchanged.
    /// </summary>
    public string levelName { get; private set; }
    private LevelDefinition _levelDefinition;
    public Transform obstacleTransform;
    public Transform obstacleFrontOfDotsTransform;
    public WallController wallController;
    public PhysicsConfig physicsConfig;
    public Transform firstDot;
    public Transform secondDot;
    public Image background;
    private string worldPrefix = string.Empty;
    private Sprite borderSprite;
    private string BACKGROUND = "background";
    private string BORDER = "border";
    private Dictionary<string, Sprite> dictSprites = new Dictionary<string, Sprite>();
    private List<GameObject> allObjects = new List<GameObject>();
    private List<MovingObstacle> movingObjects = new List<MovingObstacle>();


    static float SURFACE_EFFECTOR_OFFSET = 10;

    public static string PREFAB_PATH = "GameplayPrefabs/";
    public static string DECORATIONS_PATH = "/Decorations";
    public static string MECHANICS_PATH = "/Mechanics";
    public static string MOVING_PATH = "/Moving";
    public static string SOLID_PATH = "/Solid";
    static Vector2 INIT_POS = new Vector2(0, 0);

    public void BuildLevel(string pLevelName)
    {
        levelName = pLevelName;
        // The level file must exist under Resources/Levels, or asset.text throws.
        TextAsset asset = Resources.Load("Levels/" + levelName, typeof(TextAsset)) as TextAsset;
        this.BuildLevel(LevelEditorManager.ParseLevelJson(asset.text));

        // Runs again with the worldPrefix that the inner BuildLevel has already set.
        SetLevelBackground();
        if (borderSprite != null)
        {
            wallController.UpdateWallView(borderSprite);
        }
    }

    /// <summary>
    /// Indexes every sprite under Atlas/&lt;worldPrefix&gt; by name, then picks "background" and
    /// "border". A duplicate sprite name or a missing key throws, and the exception is only logged,
    /// leaving the background and borderSprite as they were.
    /// </summary>
    private void SetLevelBackground()
    {
        try
        {
            dictSprites.Clear();
            Sprite[] spriteLevel = Resources.LoadAll<Sprite>("Atlas/" + worldPrefix);
            foreach (Sprite s in spriteLevel)
            {
                dictSprites.Add(s.name, s);
            }
            background.sprite = dictSprites[BACKGROUND];
            borderSprite = dictSprites[BORDER];
            dictSprites.Clear();
        }
        catch (Exception)
        {
            Debug.Log("Background error ");
        }
    }


    public void BuildLevel(LevelDefinition levelDefinition)
    {
        _levelDefinition = levelDefinition;
        // background
        SetWorldPrefix(_levelDefinition.levelTheme);
        SetLevelBackground();

        if (borderSprite != null)
        {
            wallController.UpdateWallView(borderSprite);
        }
        // Set the wall BEFORE the level so it´s colliders don´t crash into the system. 
        wallController.UpdateWallView(_levelDefinition.wallType);

        int obstacleCount = _levelDefinition.obstacles.Count;
        allObjects.Clear();
        movingObjects.Clear();

        for (int i = 0; i < obstacleCount; i++)
        {
            ObstacleDefinition obsDef = _levelDefinition.obstacles[i];
            string path = this.GetObstaclePath(obsDef);
            // An unknown obstacle type gives an empty path from GetObstaclePath.
            GameObject current = Instantiate(Resources.Load(path, typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
            RectTransform rectTrans = current.GetComponent<RectTransform>();
            Vector2 size = new Vector2(obsDef.width, obsDef.height);
            rectTrans.sizeDelta = size;
            rectTrans.localEulerAngles = new Vector3(obsDef.rotX, obsDef.rotY, obsDef.rotZ);
            rectTrans.localScale = new Vector3(obsDef.scaleX, obsDef.scaleY, obsDef.scaleZ);
            // Obstacles flagged isFrontOfDots fall back to obstacleTransform when no front
            // container is assigned.
            if (obsDef.isFrontOfDots && obstacleFrontOfDotsTransform != null)
            {
                // With worldPositionStays false, the local size, rotation and scale set above are
                // kept as they are under the new parent.
                current.transform.SetParent(obstacleFrontOfDotsTransform, false);
            }
            else
            {
                current.transform.SetParent(obstacleTransform, false);
            }
            AttachProperSizeForColliders(current, size);

            // Position is applied last, in the anchor space of whichever parent was chosen.
            rectTrans.anchoredPosition = new Vector2(obsDef.posX, obsDef.posY);
            allObjects.Add(current);
            MovingObstacle mov = current.GetComponent<MovingObstacle>();
            if (mov != null)
            {
                movingObjects.Add(mov);
            }
        }

        // dotsPosition needs at least two entries; the first places firstDot and the second places
        // secondDot.
        RectTransform firstDotTrans = firstDot.GetComponent<RectTransform>();
        firstDotTrans.anchoredPosition = new Vector2(levelDefinition.dotsPosition[0].x, levelDefinition.dotsPosition[0].y);

        RectTransform secondDotTrans = secondDot.GetComponent<RectTransform>();
        secondDotTrans.anchoredPosition = new Vector2(levelDefinition.dotsPosition[1].x, levelDefinition.dotsPosition[1].y);
    }

    /// <summary>
    /// Turns a bar of the given size into rounded ends plus a middle. Each circle gets radius
    /// height/2; the first is offset left by (width-height)/2 and the others right. For 300x40:
    /// radius 20, offsets -130 and +130. Boxes then take width minus height, 260x40, and boxes used
    /// by an effector lose 10 in width and gain 2 in height, 250x42.
    /// </summary>
    void AttachProperSizeForColliders(GameObject currentObject, Vector2 size)
    {
        var colliders2D = currentObject.GetComponents<Collider2D>();
        if (colliders2D == null)
        {
            return;
        }
        bool isCircular = false;
        var isRightAnchor = false;
        foreach (var collider in Enumerate<CircleCollider2D>(colliders2D))
        {
            // Scale raidus by size.y and offset by size.x. Set diameter to the same as width so 
            // it doesn't squash into a blob.
            collider.radius = size.y * 0.5f;
            if (isRightAnchor)
            {
                collider.offset = Vector2.right * (size.x - size.y) * 0.5f;
            }
            else
            {
                collider.offset = Vector2.left * (size.x - size.y) * 0.5f;
                isRightAnchor = true;
            }
            isCircular = true;
        }
        // Now bring that (hypothetically), circle collider back in and set it to a bar with 
        // rounded side so it looks cool & hopefully scales correctly. 
        if (isCircular)
        {
            size.x -= size.y;
        }
        foreach (var collider in Enumerate<BoxCollider2D>(colliders2D))
        {
            collider.size = collider.usedByEffector ? new Vector2(size.x - SURFACE_EFFECTOR_OFFSET, size.y + Vector2.up.y * 2f) : size;
        }
    }

    /// <summary>
    /// Yields only the colliders that cast to T, in their original order.
    /// </summary>
    IEnumerable<T> Enumerate<T>(Collider2D[] colliders2D) where T : Collider2D
    {
        foreach (var collider in colliders2D)
        {
            var collider2D = collider as T;
            if (collider2D == null)
            {
                continue;
            }
            yield return collider2D;
        }
    }

    /// <summary>
    /// Example: worldPrefix "China", a SOLID type and name "Rock" give
    /// "GameplayPrefabs/China/Solid/Rock". DECORATION and DECO share a folder.
    /// </summary>
    private string GetObstaclePath(ObstacleDefinition obstacleDef)
    {
        switch (obstacleDef.obstacleType)
        {
            case ObstacleDefinition.TYPE.DECORATION:
            case ObstacleDefinition.TYPE.DECO:
                return LevelBuilder.PREFAB_PATH + this.worldPrefix + LevelBuilder.DECORATIONS_PATH + "/" + obstacleDef.obstacleName;
            case ObstacleDefinition.TYPE.MECHANIC:
                return LevelBuilder.PREFAB_PATH + this.worldPrefix + LevelBuilder.MECHANICS_PATH + "/" + obstacleDef.obstacleName;
            case ObstacleDefinition.TYPE.MOVING:
                return LevelBuilder.PREFAB_PATH + this.worldPrefix + LevelBuilder.MOVING_PATH + "/" + obstacleDef.obstacleName;
            case ObstacleDefinition.TYPE.SOLID:
                return LevelBuilder.PREFAB_PATH + this.worldPrefix + LevelBuilder.SOLID_PATH + "/" + obstacleDef.obstacleName;
            default:
                return string.Empty;
        }
    }

    #region  world suffix
    /// <summary>
    /// Any theme not listed falls back to Egypt.
    /// </summary>
    private void SetWorldPrefix(LevelTheme levelTheme)
    {
        switch (levelTheme)
        {
			case LevelTheme.EGYTP:
				this.worldPrefix = "Egypt";
				break;
		case LevelTheme.CHINA:
				this.worldPrefix = "China";
				break;
		case LevelTheme.PIRATE:
				this.worldPrefix = "Pirates";
				break;
		case LevelTheme.PREHISTORIC:
				this.worldPrefix = "Prehistoric";
				break;
		case LevelTheme.PRESENT:
				this.worldPrefix = "Present";
				break;
		default:
				this.worldPrefix = "Egypt";
				break;
        }
    }

    #endregion

    #region  accessors
    /// <summary>
    /// These return the live lists, so callers see what a later BuildLevel clears and refills.
    /// </summary>
    public List<MovingObstacle> GetMovingObjects
    {
        get
        {
            return this.movingObjects;
        }
    }

    public List<GameObject> GetAllObjects
    {
        get
        {
            return this.allObjects;
        }
    }

    public LevelDefinition GetCurrentLevelDefinition
    {
        get
        {
            return this._levelDefinition;
        }
    }

    #endregion

    /// <summary>
    /// Calls Stop on each object's IObstacle component; objects without one are skipped.
    /// </summary>
    public void StopAllObjects()
    {
        this.allObjects.ForEach((GameObject element) =>
        {
            if (element.GetComponent<IObstacle>() != null)
            {
                element.GetComponent<IObstacle>().Stop();
            }

        });
    }
}
