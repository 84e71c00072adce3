/*
 * Keeps the game's named string settings and a dictionary of robot entries, restores them from
 * PlayerPrefs in Init and writes them back in Save. Both the PlayerPrefs key names and the values
 * pass through FuncUtil.Encrypt under a key derived from this device's identifier. Init must run
 * before Save or before any read of loaded values.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class GameData : Singleton<GameData>
{
    /// <summary>
    /// This is the 16-byte MD5 hash of SystemInfo.deviceUniqueIdentifier. If the identifier
    /// changes, the encrypted key names change too, so HasKey finds nothing and Init keeps the
    /// defaults.
    /// </summary>
    private byte[] m_rPublicKey;
    private Dictionary<string, GVar> m_rGVarDic = new Dictionary<string, GVar>();
    private Dictionary<int, RVar> m_rRVarDic = new Dictionary<int, RVar>();

    public override void Init()
    {
        m_rPublicKey = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

        // Defaults are created first so each GVar exists before a saved value overwrites its Val;
        // a name with no saved entry keeps its default, so a fresh install starts with SILVER
        // "3000".
        CreateGVar("BGM", "1");
        CreateGVar("SFX", "1");
        CreateGVar("REGION", "us");
        CreateGVar("LOCALE", "0");
        CreateGVar("NICKNAME", "Guest Pilot");
        CreateGVar("ROBOT", "-1");
        CreateGVar("PAINT", "-1");
        CreateGVar("GOLD", "0");
        CreateGVar("SILVER", "3000");
        CreateGVar("WAVE", "0");

        string strKey = string.Empty;

        // The lookup key is the encrypted name, and it matches what Save wrote only because
        // encryption with the same key is deterministic.
        strKey = FuncUtil.Encrypt("BGM", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("BGM").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("SFX", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("SFX").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("REGION", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("REGION").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("LOCALE", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("LOCALE").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("NICKNAME", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("NICKNAME").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("ROBOT", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("ROBOT").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("PAINT", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("PAINT").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("GOLD", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("GOLD").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("SILVER", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("SILVER").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        strKey = FuncUtil.Encrypt("WAVE", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey)) GetGVar("WAVE").Val = FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey);

        // The stored text decrypts to Base64 of a BinaryFormatter stream. The result replaces the
        // empty dictionary outright, and a corrupt entry throws out of Init.
        strKey = FuncUtil.Encrypt("ROBOTLIST", m_rPublicKey);
        if (PlayerPrefs.HasKey(strKey))
        {
            BinaryFormatter rFormatter = new BinaryFormatter();
            MemoryStream rMemoryStream = new MemoryStream(Convert.FromBase64String(FuncUtil.Decrypt(PlayerPrefs.GetString(strKey), m_rPublicKey)));
            m_rRVarDic = (Dictionary<int, RVar>)rFormatter.Deserialize(rMemoryStream);
        }
    }

    /// <summary>
    /// Writes every setting and the robot dictionary under the same encrypted names Init reads,
    /// then flushes PlayerPrefs to disk.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetString(FuncUtil.Encrypt("BGM", m_rPublicKey), FuncUtil.Encrypt(GetGVar("BGM").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("SFX", m_rPublicKey), FuncUtil.Encrypt(GetGVar("SFX").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("REGION", m_rPublicKey), FuncUtil.Encrypt(GetGVar("REGION").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("LOCALE", m_rPublicKey), FuncUtil.Encrypt(GetGVar("LOCALE").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("NICKNAME", m_rPublicKey), FuncUtil.Encrypt(GetGVar("NICKNAME").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("ROBOT", m_rPublicKey), FuncUtil.Encrypt(GetGVar("ROBOT").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("PAINT", m_rPublicKey), FuncUtil.Encrypt(GetGVar("PAINT").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("GOLD", m_rPublicKey), FuncUtil.Encrypt(GetGVar("GOLD").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("SILVER", m_rPublicKey), FuncUtil.Encrypt(GetGVar("SILVER").Val, m_rPublicKey));
        PlayerPrefs.SetString(FuncUtil.Encrypt("WAVE", m_rPublicKey), FuncUtil.Encrypt(GetGVar("WAVE").Val, m_rPublicKey));

        BinaryFormatter rFormatter = new BinaryFormatter();
        MemoryStream rMemoryStream = new MemoryStream();
        // RVar and everything it references must be serializable for BinaryFormatter, or Serialize
        // throws.
        rFormatter.Serialize(rMemoryStream, m_rRVarDic);
        PlayerPrefs.SetString(FuncUtil.Encrypt("ROBOTLIST", m_rPublicKey), FuncUtil.Encrypt(Convert.ToBase64String(rMemoryStream.GetBuffer()), m_rPublicKey));

        PlayerPrefs.Save();
    }

    /// <summary>
    /// The first value for a name is kept and later calls with that name change nothing; to update
    /// a value, assign through GetGVar(name).Val.
    /// </summary>
    public void CreateGVar(string strKey, string strValue)
    {
        if (m_rGVarDic.ContainsKey(strKey))
            return;

        GVar rVar = new GVar();
        rVar.Val = strValue;
        m_rGVarDic.Add(strKey, rVar);
    }

    /// <summary>
    /// Returns null for an unknown name, so a caller that reads .Val directly assumes the name was
    /// created in Init.
    /// </summary>
    public GVar GetGVar(string strKey)
    {
        if (!m_rGVarDic.ContainsKey(strKey))
            return null;

        return m_rGVarDic[strKey];
    }

    /// <summary>
    /// This is the live dictionary, not a copy; changes made through it are what the next Save
    /// writes.
    /// </summary>
    public Dictionary<int, RVar> GetRVar
    {
        get { return m_rRVarDic; }
    }
}
