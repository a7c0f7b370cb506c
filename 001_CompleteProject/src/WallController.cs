/*
 * Sizes and toggles four border walls around a canvas. Init caches each wall's BoxCollider2D and
 * gives the top and bottom colliders the canvas width as their length. The left and right
 * colliders get the canvas height. Any assigned helper collider is made helperOffset longer than
 * its wall, and Init records where the given type sits in wallTypes. UpdateWallView(WALL_TYPE)
 * turns each wall on or off to match the type. The Sprite overload puts one border sprite on every
 * wall's Image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WallController : MonoBehaviour {
    /// <summary>
    /// Each name lists the walls that are shown; NONE hides all four and FULL_WALL shows all four.
    /// </summary>
    public enum WALL_TYPE {
        NONE,
        BOTTOM,
        BOTTOM_LEFT,
        BOTTOM_RIGHT,
        BOTTOM_LEFT_RIGHT,
        FULL_WALL,
        LEFT,
        RIGHT,
        LEFT_RIGHT,
        TOP,
        BOTTOM_TOP,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT_TOP,
        BOTTOM_RIGHT_TOP

    }

    public GameObject wallTop;
    public GameObject wallBottom;
    public GameObject wallRight;
    public GameObject wallLeft;

    /// <summary>
    /// These four wall colliders are fetched and resized only in Init.
    /// </summary>
    BoxCollider2D wallTopCollider;

    BoxCollider2D wallBottomCollider;

    BoxCollider2D wallRightCollider;

    BoxCollider2D wallLeftCollider;

    /// <summary>
    /// Optional helper colliders; any left unassigned is skipped in Init.
    /// </summary>
    public BoxCollider2D helperWallTopCollider;

    public BoxCollider2D helperWallBottomCollider;

    public BoxCollider2D helperWallRightCollider;

    public BoxCollider2D helperWallLeftCollider;

    /// <summary>
    /// wallTypes lists every enum member once, so any defined type passed to Init gets a valid
    /// index; FindIndex returns -1 only for an undefined value.
    /// </summary>
    int currentWallIndex;

    public RectTransform canvasRect;


    /// <summary>
    /// Its order differs from the enum declaration, so a list index is not the enum's numeric
    /// value; NONE is 0 in the enum but 5 here.
    /// </summary>
    List<WALL_TYPE> wallTypes;
    /// <summary>
    /// Extra length added to each helper over its wall; a 1080-long top wall gets a 1134-long
    /// helper.
    /// </summary>
    static int helperOffset = 54;

    public void Init(WALL_TYPE currentType)
    {
        wallTypes = new List<WALL_TYPE>() { WALL_TYPE.BOTTOM, WALL_TYPE.BOTTOM_LEFT, WALL_TYPE.BOTTOM_LEFT_RIGHT, WALL_TYPE.BOTTOM_RIGHT, WALL_TYPE.FULL_WALL, WALL_TYPE.NONE, WALL_TYPE.LEFT, WALL_TYPE.RIGHT, WALL_TYPE.LEFT_RIGHT, WALL_TYPE.TOP, WALL_TYPE.BOTTOM_TOP, WALL_TYPE.TOP_LEFT, WALL_TYPE.TOP_RIGHT, WALL_TYPE.BOTTOM_LEFT_TOP, WALL_TYPE.BOTTOM_RIGHT_TOP };
        wallTopCollider = wallTop.GetComponent<BoxCollider2D>();
        // Only the x size follows the canvas; y keeps the thickness already set on the collider.
        wallTopCollider.size = new Vector2(canvasRect.sizeDelta.x, wallTopCollider.size.y);
        if (helperWallTopCollider != null)
        {
            // Must follow the wall resize, because it reads the wall's new x size and copies its
            // thickness.
            helperWallTopCollider.size = new Vector2(wallTopCollider.size.x + helperOffset, wallTopCollider.size.y);
        }

        wallBottomCollider = wallBottom.GetComponent<BoxCollider2D>();
        wallBottomCollider.size = new Vector2(canvasRect.sizeDelta.x, wallBottomCollider.size.y);
        if (helperWallBottomCollider != null)
        {
            helperWallBottomCollider.size = new Vector2(wallBottomCollider.size.x + helperOffset, wallBottomCollider.size.y);
        }

        wallRightCollider = wallRight.GetComponent<BoxCollider2D>();
        // The side walls take the canvas height, not its width, as their x size.
        wallRightCollider.size = new Vector2(canvasRect.sizeDelta.y, wallRightCollider.size.y);
        if (helperWallRightCollider != null)
        {
            helperWallRightCollider.size = new Vector2(wallRightCollider.size.x + helperOffset, wallRightCollider.size.y);
        }

        wallLeftCollider = wallLeft.GetComponent<BoxCollider2D>();
        wallLeftCollider.size = new Vector2(canvasRect.sizeDelta.y, wallLeftCollider.size.y);
        if (helperWallLeftCollider != null)
        {
            helperWallLeftCollider.size = new Vector2(wallLeftCollider.size.x + helperOffset, wallLeftCollider.size.y);
        }

        // Matches on the type value and returns its position in the reordered list above.
        currentWallIndex = wallTypes.FindIndex(element => element == currentType);
    }





  /// <summary>
  /// Applies the same sprite to all four walls, whether they are active or not; each wall object
  /// needs an Image component.
  /// </summary>
  public  void UpdateWallView(Sprite border)
    {
        wallTop.GetComponent<Image>().sprite = border;

        wallBottom.GetComponent<Image>().sprite = border;

        wallLeft.GetComponent<Image>().sprite = border;

        wallRight.GetComponent<Image>().sprite = border;
    }


    /// <summary>
    /// Every case sets all four walls explicitly, so the result does not depend on the previous
    /// type. A value that matches no case leaves the walls as they were.
    /// </summary>
    public void UpdateWallView(WALL_TYPE wallType)
    {

        switch (wallType)
        { 
            // Hides every wall, leaving all four sides open.
            case WALL_TYPE.NONE:
                wallTop.SetActive(false);
                wallBottom.SetActive(false);
                wallLeft.SetActive(false);
                wallRight.SetActive(false);
                break;


             case (WALL_TYPE.BOTTOM):

                wallTop.SetActive(false);
                wallBottom.SetActive(true);
                wallLeft.SetActive(false);
                wallRight.SetActive(false);
                break;
        case    (WALL_TYPE.BOTTOM_LEFT):

                wallTop.SetActive(false);
                wallBottom.SetActive(true);
                wallLeft.SetActive(true);
                wallRight.SetActive(false);
                break;
        case    (WALL_TYPE.BOTTOM_RIGHT):
                wallTop.SetActive(false);
                wallBottom.SetActive(true);
                wallLeft.SetActive(false);
                wallRight.SetActive(true);
                break;

        case (WALL_TYPE.BOTTOM_LEFT_RIGHT):

                wallTop.SetActive(false);
                wallBottom.SetActive(true);
                wallLeft.SetActive(true);
                wallRight.SetActive(true);
                break;
            // Shows all four walls, closing the area on every side.
            case (WALL_TYPE.FULL_WALL):

                wallTop.SetActive(true);
                wallBottom.SetActive(true);
                wallLeft.SetActive(true);
                wallRight.SetActive(true);
                break;

            case (WALL_TYPE.LEFT):

                wallTop.SetActive(false);
                wallBottom.SetActive(false);
                wallLeft.SetActive(true);
                wallRight.SetActive(false);
                break;
            case (WALL_TYPE.RIGHT):

                wallTop.SetActive(false);
                wallBottom.SetActive(false);
                wallLeft.SetActive(false);
                wallRight.SetActive(true);
                break;

            case (WALL_TYPE.LEFT_RIGHT):

                wallTop.SetActive(false);
                wallBottom.SetActive(false);
                wallLeft.SetActive(true);
                wallRight.SetActive(true);
                break;


            case (WALL_TYPE.TOP):

                wallTop.SetActive(true);
                wallBottom.SetActive(false);
                wallLeft.SetActive(false);
                wallRight.SetActive(false);
                break;


            // Only the top and bottom are shown, so both sides stay open.
            case(WALL_TYPE.BOTTOM_TOP): 

                wallTop.SetActive(true);
                wallBottom.SetActive(true);
                wallLeft.SetActive(false);
                wallRight.SetActive(false);
                break;


            case (WALL_TYPE.TOP_LEFT) :

                wallTop.SetActive(true);
                wallBottom.SetActive(false);
                wallLeft.SetActive(true);
                wallRight.SetActive(false);
                break;


            case (WALL_TYPE.TOP_RIGHT):
                wallTop.SetActive(true);
                wallBottom.SetActive(false);
                wallLeft.SetActive(false);
                wallRight.SetActive(true);
                break;


            // Three walls are shown and only the right side is left open.
            case (WALL_TYPE.BOTTOM_LEFT_TOP):
                wallTop.SetActive(true);
                wallBottom.SetActive(true);
                wallLeft.SetActive(true);
                wallRight.SetActive(false);


                break;


            // Three walls are shown and only the left side is left open.
            case (WALL_TYPE.BOTTOM_RIGHT_TOP):
                wallTop.SetActive(true);
                wallBottom.SetActive(true);
                wallLeft.SetActive(false);
                wallRight.SetActive(true);
                break;
        }



    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
