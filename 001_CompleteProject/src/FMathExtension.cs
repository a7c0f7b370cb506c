/*
 * Returns the heading of a direction in the world XZ plane, measured from the world +X axis and
 * mapped to 0 to 360 degrees, or the raw acos value when pInDegree is false. The first overload
 * uses a transform's forward vector and the second uses the direction from one point to another.
 */
using UnityEngine;
using System;

public static class FMathExtension
{
    /// <summary>
    /// determine the look at angle to 360 project to xy ( 0 to 360 ) from world
    /// </summary>
    public static float determineLookAtAngleTo360AccordingToXWorldAxis(Transform pObject, bool pInDegree = true)
    {
        float lRadiantOrDegreeMapping = pInDegree ? Mathf.Rad2Deg : 1f;

        Vector3 lRelativeToPoint = pObject.position.normalized;
        Vector3 lLookAtPos = pObject.forward.normalized;
        Vector2 lXZProjectDir = new Vector2(lLookAtPos.x, lLookAtPos.z);
        lXZProjectDir.Normalize();
        
        // The test reduces to the z of the direction being below 0. Then acos, which only spans 0
        // to 180, is mirrored: (0,0,-1) gives 360 - 90 = 270, while (1,0,0) gives 0.
        if ((lRelativeToPoint.z + lLookAtPos.z) < lRelativeToPoint.z)
        {
            return 360 - Mathf.Acos(lXZProjectDir.x) * lRadiantOrDegreeMapping;
        }

        return (Mathf.Acos(lXZProjectDir.x) * lRadiantOrDegreeMapping);
    }

    public static float determineLookAtAngleTo360AccordingToXWorldAxis(Vector3 pRelativeToPoint, Vector3 pLookAtPos, bool pInDegree = true)
    {
        float lRadiantOrDegreeMapping = pInDegree ? Mathf.Rad2Deg : 1f;
        Vector3 lDirection = (pLookAtPos - pRelativeToPoint).normalized;
        Vector2 lDir = new Vector2(lDirection.x, lDirection.z);
        lDir.Normalize();

        if ((pRelativeToPoint.z + lDirection.z) < pRelativeToPoint.z)
        {
            return 360 - Mathf.Acos(lDir.x) * lRadiantOrDegreeMapping;
        }
        return (Mathf.Acos(lDir.x) * lRadiantOrDegreeMapping);
    }
    
}
