/*
 * Describes one level's layout: theme, wall type, dot positions, obstacles and hint paths. The
 * three-argument constructor creates empty obstacle and dot lists, so AddObstacle can append
 * straight away. The paths array stays null until something assigns it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDefinition
{
    public int levelId;
    /// <summary>
    /// The constructor always overwrites this default with its levelTheme argument.
    /// </summary>
    public LevelTheme levelTheme = LevelTheme.PRESENT;
    public string levelName = string.Empty;
    public WallController.WALL_TYPE wallType;
    public List<Vector2> dotsPosition;
    public List<ObstacleDefinition> obstacles;
    public int elementCount;
    public float radius;
    public bool isTutorial;
    public HintHelperModel[] paths;

    public LevelDefinition(string levelName, int levelId, LevelTheme levelTheme)
    {
        this.levelName = levelName;
        this.levelId = levelId;
        this.levelTheme = levelTheme;
        obstacles = new List<ObstacleDefinition>();
        dotsPosition = new List<Vector2>();
    }

    public void AddObstacle(ObstacleDefinition obstacle)
    {
        obstacles.Add(obstacle);
    }
}
