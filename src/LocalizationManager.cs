using System;
using System.Collections.Generic;
using System.IO;                // remember to add System.IO
using System.Text;              // remember to add System.Text
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Synchronize PlayerPrefs currLang to int language
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance;
    private LocalizationData localizations = new LocalizationData();
    /// <summary>
    /// Maps the setting language to a column header, with ZH mapping to "CN". Other Lang values
    /// keep the previous column.
    /// </summary>
    public static void SyncLang()
    {
        switch (GlobalSettingController.GetCurrLang())
        {
            case Lang.ZH:
                currentLanguage = "CN";
                break;
            case Lang.TW:
                currentLanguage = "TW";
                break;
            case Lang.JP:
                currentLanguage = "JP";
                break;
            case Lang.EN:
                currentLanguage = "EN";
                break;
        }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // init load localization
        DontDestroyOnLoad(gameObject);
        // Only the surviving instance loads the table, once.
        LoadLocalization("Localization");
    }

    /// <summary>
    /// load Localizationtable
    /// </summary>
    void LoadLocalization(string fileName)
    {
        // Loads Resources/i18n/Localization. If it is missing, the table stays empty and every Get
        // returns null.
        TextAsset csvData = Resources.Load<TextAsset>("i18n/"+fileName);

        if (csvData == null)
        {
            return;
        }

        string[] lines = csvData.text.Split('\n');

        //not including header, header at least include the value for column length calulate.
        if (lines.Length < 2)
        {
            return;
        }

        //header
        string[] header = SplitCsvLine(lines[0].Trim());

        //valid: map column name ( e.g. TW、EN、CN、JP ...）
        Dictionary<string, int> columnIndexMap = new Dictionary<string, int>();
        for (int i = 0; i < header.Length; i++)
        {
            columnIndexMap[header[i]] = i;
        }

        //active---
        Dictionary<string, string> currentDict = null;
        string currentId = "";

        // A row with an ID starts a record. Rows with an empty first cell continue it, appending
        // each non-empty cell after a newline. For example, header "ID,EN" with rows "T1,Hello"
        // and ",World" gives Get("T1","EN") = "Hello\nWorld". Continuation rows before any ID are
        // dropped.
        for (int lineIndex = 1; lineIndex < lines.Length; lineIndex++)
        {
            // Trim also strips the '\r' of CRLF line endings.
            string line = lines[lineIndex].Trim();
            // Blank lines are skipped and do not end the current record.
            if (string.IsNullOrEmpty(line))
            {
                continue; 
            }

            // split column
            string[] cells = SplitCsvLine(line);
            // take "ID" (first column)
            string idCell = cells.Length > 0 ? cells[0] : "";

            //if id not null, this is new row
            if (!string.IsNullOrEmpty(idCell))
            {
                //if before context //add to localization before
                if (currentDict != null && !string.IsNullOrEmpty(currentId))
                {
                    // A repeated ID replaces the earlier record entirely.
                    localizations.data[currentId] = currentDict;
                }

                // start new ID 
                currentId = idCell;
                currentDict = new Dictionary<string, string>();

                //fill first row
                for (int col = 0; col < header.Length; col++)
                {
                    if (col < cells.Length)
                    {
                        string fieldName = header[col];
                        string fieldValue = cells[col];
                        if (!string.IsNullOrEmpty(fieldValue))
                        {
                            // Empty cells are not stored, so Get returns null for them. The ID
                            // itself is stored under the first header name.
                            currentDict[fieldName] = fieldValue;
                        }
                    }
                }
            }
            else
            {
                // idCell == "" //if id null, means this is "Front line row"
                if (currentDict != null)
                {
                    //up to down order
                    for (int col = 0; col < header.Length; col++)
                    {
                        string fieldName = header[col];
                        string cellValue = (col < cells.Length) ? cells[col] : "";

                        if (!string.IsNullOrEmpty(cellValue))
                        {
                            if (currentDict.ContainsKey(fieldName))
                            {
                                currentDict[fieldName] += "\n" + cellValue;
                            }
                            else
                            {
                                currentDict[fieldName] = cellValue;
                            }
                        }
                    }
                }
            }
        }

        // Flushes the last record, which no later ID row would save.
        if (currentDict != null && !string.IsNullOrEmpty(currentId))
        {
            localizations.data[currentId] = currentDict;
        }

        Debug.Log("localizations loaded total: " + localizations.data.Count);
    }

    /// <summary>
    /// call id with column, example: Get("TITLE", "CN")
    /// if does not have this column, return null
    /// </summary>
    public string Get(string id, string field)
    {
        Dictionary<string, string> fields;
        string result;
        if (localizations.data.TryGetValue(id, out fields))
        {
            if (fields.TryGetValue(field, out result))
            {
                return result;
            }
        }
        return null;
    }

    //this is useless case i think, but just keep it
    public string GetCN(string id) => Get(id, "CN");
    public string GetJP(string id) => Get(id, "JP");
    public string GetTW(string id) => Get(id, "TW");
    public string GetEN(string id) => Get(id, "EN");
    public string GetName(string id) => Get(id, "NAME");
    /// <summary>
    /// "CN" is used until SyncLang runs.
    /// </summary>
    static string currentLanguage = "CN";
    public string GetText(string id) => Get(id, currentLanguage);

    /// <summary>
    /// librbrary: csv split, check ""
    /// </summary>
    public static string[] SplitCsvLine(string line)
    {
        // Quotes toggle quoting and are dropped, and commas inside quotes are kept: a,"b,c" gives
        // ["a","b,c"]. A doubled quote yields nothing. An empty line gives one empty cell.
        List<string> result = new List<string>();
        StringBuilder sb = new StringBuilder();
        bool inQuotes = false;

        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"')
            {
                inQuotes = !inQuotes;
            }
            else if (c == ',' && !inQuotes)
            {
                result.Add(sb.ToString());
                sb.Clear();
            }
            else
            {
                sb.Append(c);
            }
        }
        result.Add(sb.ToString());
        return result.ToArray();
    }
}
