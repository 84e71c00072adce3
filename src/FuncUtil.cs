/*
 * Static helpers for raycasts against named layers, player caps per versus mode, lookup of a child
 * by name, merged mesh bounds and TripleDES string encryption. Encrypt and Decrypt are a matched
 * pair under one key. In ECB mode there is no IV, so the same text and key give the same Base64
 * text on every call, which is what lets GameData rebuild its storage keys.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public static class FuncUtil
{
    /// <summary>
    /// Returns true when the ray from the UI camera through this screen point hits a collider on
    /// the "UI" layer; 1 &lt;&lt; index masks out every other layer.
    /// </summary>
    public static bool IsNoFurtherProcessing(Vector3 rPos)
    {
        Ray rRay = UICamera.mainCamera.ScreenPointToRay(rPos);
        RaycastHit rRaycastHit;

        if (Physics.Raycast(rRay.origin, rRay.direction, out rRaycastHit, Mathf.Infinity, 1 << LayerMask.NameToLayer("UI")))
        {
            return true;
        }

        return false;
    }

    public static int GetMaxPlayersByVersusType(VersusType eVersusType)
    {
        switch (eVersusType)
        {
            case VersusType.VT_COLISEUM_1VSAI:
                return 1;
            case VersusType.VT_COLISEUM_FFA:
                return 10;
            case VersusType.VT_DESTRUCTION_1VS1:
                return 2;
            case VersusType.VT_DESTRUCTION_2VS2:
                return 4;
            case VersusType.VT_DESTRUCTION_3VS3:
                return 6;
            case VersusType.VT_BOSS_COOP:
                return 3;
            // Versus types not listed yield 0.
            default:
                return 0;
        }
    }

    public static Transform GetTransformByName(GameObject rGameObject, string strName)
    {
        Transform[] rTransforms = rGameObject.GetComponentsInChildren<Transform>();
        foreach (Transform rTransform in rTransforms)
        {
            // Returns the first exact match in the object and its children, the root included, or
            // null when none matches.
            if (rTransform.name == strName)
                return rTransform;
        }

        return null;
    }

    public static Bounds GetMeshBounds(GameObject rGameObject)
    {
        MeshFilter[] rMeshFilters = rGameObject.GetComponentsInChildren<MeshFilter>();

        Bounds rBounds;
        Bounds rTotalBounds = new Bounds(Vector3.zero, Vector3.zero);

        foreach (MeshFilter rMeshFilter in rMeshFilters)
        {
            // Only the filter's own localScale sizes the box: a size of (1, 2, 1) with scale (2,
            // 1, 1) becomes (2, 2, 1). The center is then moved into the root's local space so all
            // boxes share one frame.
            rBounds = rMeshFilter.sharedMesh.bounds;
            Vector3 rSize = rBounds.size;
            rSize.x *= rMeshFilter.transform.localScale.x;
            rSize.y *= rMeshFilter.transform.localScale.y;
            rSize.z *= rMeshFilter.transform.localScale.z;
            rBounds.size = rSize;
            rBounds.center = rGameObject.transform.InverseTransformPoint(rMeshFilter.transform.TransformPoint(rBounds.center));

            // The first filter seeds the total so the zero box at the origin is not merged in;
            // with no meshes, that zero box is what is returned.
            if (rMeshFilter == rMeshFilters[0]) rTotalBounds = rBounds; else rTotalBounds.Encapsulate(rBounds);
        }

        return rTotalBounds;
    }

    public static float GetGroundHeight(float fX, float fZ)
    {
        RaycastHit rRaycastHit;

        // Casts straight down from y = +1000 to -1000; if nothing on "Ground" is hit in that span,
        // the result is 0, the same as ground at height 0.
        if (Physics.Linecast(new Vector3(fX, +1000.0f, fZ), new Vector3(fX, -1000.0f, fZ), out rRaycastHit, 1 << LayerMask.NameToLayer("Ground")))
        {
            return rRaycastHit.point.y;
        }

        return 0.0f;
    }

    public static string Encrypt(string strValue, byte[] rPublicKey)
    {
        byte[] rByte = Encoding.UTF8.GetBytes(strValue);
        TripleDES rFormatter = new TripleDESCryptoServiceProvider();
        rFormatter.Key = rPublicKey;
        rFormatter.Mode = CipherMode.ECB;

        ICryptoTransform rEncryptor = rFormatter.CreateEncryptor();
        byte[] rEncryptedData = rEncryptor.TransformFinalBlock(rByte, 0, rByte.Length);
        return System.Convert.ToBase64String(rEncryptedData);
    }

    public static string Decrypt(string strValue, byte[] rPublicKey)
    {
        byte[] rByte = System.Convert.FromBase64String(strValue);
        TripleDES rFormatter = new TripleDESCryptoServiceProvider();
        rFormatter.Key = rPublicKey;
        rFormatter.Mode = CipherMode.ECB;

        ICryptoTransform rDecryptor = rFormatter.CreateDecryptor();
        byte[] rDecryptedData = rDecryptor.TransformFinalBlock(rByte, 0, rByte.Length);
        return Encoding.UTF8.GetString(rDecryptedData);
    }
}
