/*
 * Serializable hint data: an array of path points and a bezier flag.
 */
using UnityEngine;

[System.Serializable]
public class HintHelperModel
{
    public Vector3[] path;
    public bool bezier;
}
