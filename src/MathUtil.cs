/*
 * Compares floats within a fixed inclusive tolerance and measures a signed angle between two
 * directions around an axis.
 */
using UnityEngine;

public static class MathUtil
{
    public const float EPSILON = 0.0001f;

    public static bool Equals(float fVarA, float fVarB)
    {
        return fVarA + EPSILON >= fVarB && fVarA - EPSILON <= fVarB;
    }

    public static float AngleAroundAxis(Vector3 rDirA, Vector3 rDirB, Vector3 rAxis)
    {
        rDirA -= Vector3.Project(rDirA, rAxis);
        rDirB -= Vector3.Project(rDirB, rAxis);
        float fAngle = Vector3.Angle(rDirA, rDirB);
        // The sign follows the axis: from +X to +Z about +Y, the cross product is -Y, so the
        // result is -90.
        return fAngle * (Vector3.Dot(rAxis, Vector3.Cross(rDirA, rDirB)) < 0 ? -1 : 1);
    }
}
