/*
 * Pairs a finished level's name with an integer timestamp, both set in the constructor.
 */
using UnityEngine;

public class FinishLevel
{
    public string levelName;
    public int timestamp;

    public FinishLevel(string levelName, int timestamp)
    {
        this.levelName = levelName;
        this.timestamp = timestamp;
    }
}
