/*
 * Turns comma-separated text assets under Resources into objects for the game's data tables. Each
 * loader skips an optional title line, splits every row on the separator, and fills the public
 * fields of a new object by column position. Enums are parsed by name and other types through
 * Convert.ChangeType. Variants return a dictionary keyed by the first cell as a string or as
 * another type, a list, a plain two-column string map, or a list re-keyed by a named field. A
 * missing or empty asset yields null rather than an empty collection.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;

public class DataReader
{
    /// <summary>
    /// Builds a dictionary keyed by each row's first cell. Example: BuildingInfo has seven fields,
    /// so the row "House, 100, 5.5, 2, 1, 0, " gives seven cells; each is trimmed, the empty last
    /// cell is skipped so special stays null, and the object is stored under "House".
    /// </summary>
    public static Dictionary<string, T> LoadTable<T>(string fileName, bool hasTitle = true, char separator = ',') where T : class      
    {
        TextAsset textAsset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
        {
            Debug.Log(fileName + " not found or not readable!");
            return null;
        }

        Dictionary<string, T> dictionary = new Dictionary<string, T>();
        using (StringReader sr = new StringReader(textAsset.text))
        {
            string line = string.Empty;
            if (hasTitle)            // skip title
            {
                sr.ReadLine();
            }

            // Columns map to fields by their position in the array GetFields returns, so the
            // column count and order in the file must match the public fields of T.
            FieldInfo[] fiArray = typeof(T).GetFields();
            int maxCount = fiArray.Length;
            while ((line = sr.ReadLine()) != null)
            {
                // Split has no quoting, so a cell can never hold the separator; a blank line
                // becomes one empty cell and is rejected unless T has a single field.
                string[] lineArray = line.Split(separator);
                if (lineArray.Length == maxCount)
                {
                    // T is a class, so default(T) is null and every accepted row gets a new object
                    // from the parameterless constructor.
                    T t = default(T);
                    if (t == null)
                    {
                        t = Activator.CreateInstance<T>();
                    }

                    for (int index = 0; index < maxCount; ++index)
                    {
                        lineArray[index] = lineArray[index].Trim();
                        object val = null;
                        // An empty cell leaves the field at whatever the constructor gave it.
                        if (string.IsNullOrEmpty(lineArray[index]) || fiArray[index] == null)
                        {
                            continue;
                        }

                        try
                        {
                            if ((fiArray[index].FieldType).IsEnum)
                            {
                                val = Enum.Parse(fiArray[index].FieldType, lineArray[index]);
                            }
                            else
                            {
                                // Parsing uses the invariant culture, so decimals in the table
                                // take a point whatever the device culture.
                                val = Convert.ChangeType(lineArray[index], fiArray[index].FieldType, CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception e)
                        {
                            // A cell that fails to parse is logged with the row's first cell and
                            // the field name, and loading goes on with val still null.
                            Debug.LogError(fileName + ", line " + lineArray[0] + ", " + fiArray[index].Name + ", value: " + lineArray[index] + ", " + e.Message);
                        }

                        // Runs for every non-empty cell, including one whose parse failed, in
                        // which case null is passed.
                        fiArray[index].SetValue(t, val);
                    }

                    // The key is the first cell after trimming; a repeated key makes
                    // Dictionary.Add throw and stops the whole load.
                    dictionary.Add(lineArray[0], t);
                }
                else
                {
                    // Rows with too few or too many cells are logged and dropped; the rest of the
                    // file still loads.
                    Debug.LogError("Table cell lost, failed to get value from table " + fileName);
                }
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Reads a two-column table into a string-to-string map. Cells are not trimmed here, so spaces
    /// around a comma stay in the key or value. A value containing the separator makes three cells,
    /// and that row is dropped.
    /// </summary>
    public static Dictionary<string, string> LoadTable(string fileName, bool hasTitle = true, char separator = ',')
    {
        TextAsset textAsset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
        {
            Debug.Log(fileName + " not found or not readable!");
            return null;
        }

        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        using (StringReader sr = new StringReader(textAsset.text))
        {
            string line = string.Empty;
            if (hasTitle)            // skip title
            {
                sr.ReadLine();
            }

            int maxCount = 2;
            while ((line = sr.ReadLine()) != null)
            {
                string[] lineArray = line.Split(separator);
                if (lineArray.Length == maxCount)
                {
                    // A repeated first cell makes Add throw, as in the typed loaders.
                    dictionary.Add(lineArray[0], lineArray[1]);
                }
                else
                {
                    Debug.LogError("Table cell lost, failed to get value from table " + fileName);
                }
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Reads a table of class objects, indexing them by assigning one of each object's
    /// fields to be the dictionary key, which will point at the object where it resides.
    /// </summary>
    public static Dictionary<string, T> LoadTable<T>(List<T> list, string keyName) where T : class
    {
        // The list must not be null, since its Count sizes the dictionary first; LoadList returns
        // null for a missing asset, and the wrapper below passes that on.
        Dictionary<string, T> table = new Dictionary<string, T>(list.Count);
        FieldInfo fieldInfo = typeof(T).GetField(keyName);
        // If T has no public field with that name, an empty dictionary comes back with no error.
        if (fieldInfo != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                T t = list[i];
                // The cast requires the key field to be a string. Objects whose key is null or
                // empty are left out, and a repeated key makes Add throw.
                string key = (string)fieldInfo.GetValue(t);
                if (!string.IsNullOrEmpty(key))
                {
                    table.Add(key, t);
                }
            }
        }
        return table;
    }

    public static Dictionary<string, T> LoadTable<T>(string fileName, string keyName, bool hasTitle = true) where T : class
    {
        // Two passes: rows are parsed into a list, then indexed by the named field, so the key
        // need not be the first column.
        List<T> list = LoadList<T>(fileName, hasTitle);
        return LoadTable<T>(list, keyName);
    }

    /// <summary>
    /// Reads a table of class objects, stuffs them into a list.
    /// </summary>
    public static List<T> LoadList<T>(string fileName, bool hasTitle, char separator = ',') where T : class
    {
        // Parses rows exactly as the keyed loader does but keeps every accepted row in file order,
        // duplicates included, since nothing is keyed.
        TextAsset textAsset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
        {
            Debug.Log(fileName + " not found or not readable!");
            return null;
        }

        List<T> list = new List<T>();
        using (StringReader sr = new StringReader(textAsset.text))
        {
            string line = string.Empty;
            if (hasTitle)            // skip title
            {
                sr.ReadLine();
            }

            FieldInfo[] fiArray = typeof(T).GetFields();
            int maxCount = fiArray.Length;
            while ((line = sr.ReadLine()) != null)
            {
                string[] lineArray = line.Split(separator);
                if (lineArray.Length == maxCount)
                {
                    T t = default(T);
                    if (t == null)
                    {
                        t = Activator.CreateInstance<T>();
                    }

                    for (int index = 0; index < maxCount; ++index)
                    {
                        lineArray[index] = lineArray[index].Trim();
                        object val = null;
                        if (string.IsNullOrEmpty(lineArray[index]) || fiArray[index] == null)
                        {
                            continue;
                        }

                        try
                        {
                            if ((fiArray[index].FieldType).IsEnum)
                            {
                                val = Enum.Parse(fiArray[index].FieldType, lineArray[index]);
                            }
                            else
                            {
                                val = Convert.ChangeType(lineArray[index], fiArray[index].FieldType, CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(fileName + ", line " + lineArray[0] + ", " + fiArray[index].Name + ", value: " + lineArray[index] + ", " + e.Message);
                        }

                        fiArray[index].SetValue(t, val);
                    }
                    list.Add(t);
                }
                else
                {
                    Debug.LogError("Table cell lost, failed to get value from table " + fileName);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Same row parsing as the string-keyed loader, but the first cell is converted to T1 for the
    /// key; DataManager uses it with int keys for stages.
    /// </summary>
    public static Dictionary<T1, T2> LoadTable<T1, T2>(string fileName, bool hasTitle = true, char separator = ',') where T2 : class
    {
        TextAsset textAsset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
        {
            Debug.Log(fileName + " not found or not readable!");
            return null;
        }

        Dictionary<T1, T2> dictionary = new Dictionary<T1, T2>();
        using (StringReader sr = new StringReader(textAsset.text))
        {
            string line = string.Empty;
            if (hasTitle)            // skip title
            {
                sr.ReadLine();
            }

            FieldInfo[] fiArray = typeof(T2).GetFields();
            int maxCount = fiArray.Length;
            while ((line = sr.ReadLine()) != null)
            {
                string[] lineArray = line.Split(separator);
                if (lineArray.Length == maxCount)
                {
                    T2 t = default(T2);
                    if (t == null)
                    {
                        t = Activator.CreateInstance<T2>();
                    }

                    for (int index = 0; index < maxCount; ++index)
                    {
                        lineArray[index] = lineArray[index].Trim();
                        object val = null;
                        if (string.IsNullOrEmpty(lineArray[index]) || fiArray[index] == null)
                        {
                            continue;
                        }

                        try
                        {
                            if ((fiArray[index].FieldType).IsEnum)
                            {
                                val = Enum.Parse(fiArray[index].FieldType, lineArray[index]);
                            }
                            else
                            {
                                val = Convert.ChangeType(lineArray[index], fiArray[index].FieldType, CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(fileName + ", line " + lineArray[0] + ", " + fiArray[index].Name + ", value: " + lineArray[index] + ", " + e.Message);
                        }

                        fiArray[index].SetValue(t, val);
                    }

                    // This conversion sits outside the try block, so a first cell that cannot
                    // become T1 throws out of the method, and it uses the current culture.
                    // Example: cell "12" with T1 int gives key 12.
                    dictionary.Add((T1)Convert.ChangeType(lineArray[0], typeof(T1)), t);
                }
                else
                {
                    Debug.LogError("Table cell lost, failed to get value from table " + fileName);
                }
            }
        }

        return dictionary;
    }
    
}
