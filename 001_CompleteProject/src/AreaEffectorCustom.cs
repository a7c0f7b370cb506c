/*
 * Holds a force magnitude and a speed that Unity never serializes or shows in the Inspector.
 */
using UnityEngine;

public class AreaEffectorCustom : MonoBehaviour {

    [System.NonSerialized]
    public float forceMagnitude;
    [System.NonSerialized]
    public float speed;
}
