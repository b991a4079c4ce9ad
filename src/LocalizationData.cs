/*
 * Maps each text ID to its column-name-to-text dictionary.
 */
using System.Collections.Generic;

[System.Serializable]
public class LocalizationData
{
    public Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>();
}
