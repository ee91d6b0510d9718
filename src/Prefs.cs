/*
 * Adds array, Vector3 and Transform helpers on top of PreviewLabs.PlayerPrefs by splitting each
 * value into one scalar key per element or component. Arrays use keys name_0, name_1 and so on; a
 * Vector3 uses name_x, name_y and name_z, so element 2 of a Vector3 array named pos is stored
 * under pos_2_x, pos_2_y and pos_2_z. Lengths are never stored: every array getter fills the
 * caller's array in place, for its current length.
 */
using UnityEngine;
using PreviewLabs;

/// <summary>
/// PreviewLabs.PlayerPrefs extension.
/// </summary>
public class Prefs : PreviewLabs.PlayerPrefs
{
    /// <summary>
    /// Every member is static and used through the class name.
    /// </summary>
    protected Prefs() { }

    public static void SetBoolArray(string name, bool[] vector)
    {
        int len = vector.Length;
        for (int i = 0; i < len; ++i)
        {
            SetBool(name + "_" + i, vector[i]);
        }
    }

    public static void GetBoolArray(string name, bool[] vector)
    {
        int len = vector.Length;
        for (int i = 0; i < len; ++i)
        {
            vector[i] = GetBool(name + "_" + i);
        }
    }

    public static void GetBoolArray(string name, bool[] vector, bool defaultValue)
    {
        int len = vector.Length;
        for (int i = 0; i < len; ++i)
        {
            // The same defaultValue applies to each missing element.
            vector[i] = GetBool(name + "_" + i, defaultValue);
        }
    }

    public static void SetIntArray(string name, int[] vector)
    {
        int len = vector.Length;
        for (int i = 0; i < len; ++i)
        {
            SetInt(name + "_" + i, vector[i]);
        }
    }

    public static void GetIntArray(string name, int[] vector)
    {
        int len = vector.Length;
        for (int i = 0; i < len; ++i)
        {
            vector[i] = GetInt(name + "_" + i);
        }
    }

    public static void GetIntArray(string name, int[] vector, int defaultValue)
    {
        int len = vector.Length;
        for (int i = 0; i < len; ++i)
        {
            vector[i] = GetInt(name + "_" + i, defaultValue);
        }
    }

    public static void SetVector3(string name, Vector3 pos)
    {
        SetFloat(name + "_x", pos.x);
        SetFloat(name + "_y", pos.y);
        SetFloat(name + "_z", pos.z);
    }

    public static Vector3 GetVector3(string name)
    {
        var pos = new Vector3(GetFloat(name + "_x"),
                              GetFloat(name + "_y"),
                              GetFloat(name + "_z"));
        return pos;
    }

    public static Vector3 GetVector3(string name, Vector3 defaultValue)
    {
        var pos = new Vector3(GetFloat(name + "_x", defaultValue.x),
                              GetFloat(name + "_y", defaultValue.y),
                              GetFloat(name + "_z", defaultValue.z));
        return pos;
    }

    public static void SetVector3Array(string name, Vector3[] vector)
    {
        int len = vector.Length;
        for (int i = 0; i < len; ++i)
        {
            SetVector3(name + "_" + i, vector[i]);
        }
    }

    public static void GetVector3Array(string name, Vector3[] vector)
    {
        int len = vector.Length;
        for (int i = 0; i < len; ++i)
        {
            vector[i] = GetVector3(name + "_" + i);
        }
    }

    public static void SetTransform(string name, Transform trans)
    {
        // World position, world euler angles and local scale go under name_pos, name_rot and
        // name_sca.
        SetVector3(name + "_pos", trans.position);
        SetVector3(name + "_rot", trans.eulerAngles);
        SetVector3(name + "_sca", trans.localScale);
    }

    public static void GetTransform(string name, Transform trans)
    {
        // Missing keys default to Vector3.zero for all three, scale included; rotation is rebuilt
        // through Quaternion.Euler.
        trans.position = GetVector3(name + "_pos", Vector3.zero);
        trans.rotation = Quaternion.Euler(GetVector3(name + "_rot", Vector3.zero));
        trans.localScale = GetVector3(name + "_sca", Vector3.zero);
    }
    
}
