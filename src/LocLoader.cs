/*
 * Reads two tab-separated text resources and builds a key-to-text dictionary for one language,
 * where column 0 holds keys and a header row names the language columns. LoadCSV must run before
 * GetDictionaryValues.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class LocLoader
{
    private TextAsset csvFile;
    private TextAsset nationCsvFile;
    private char lineSeparator = '\n';
    private char fieldSeparator = '\t';

    public void LoadCSV()
    {
            csvFile = Resources.Load<TextAsset>("loc_txt");
            nationCsvFile = Resources.Load<TextAsset>("nation_loc_txt");


    }

    public Dictionary<string, string> GetDictionaryValues(string languageCode)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();

        string[] lines = csvFile.text.Split(lineSeparator);
        string[] nationLocLines = nationCsvFile.text.Split(lineSeparator);
        lines = lines.Concat(nationLocLines).ToArray();
        string[] headers = lines[0].Split(fieldSeparator);

        int attributeIndex = -1;

        for (int i = 0; i < headers.Length; i++)
        {
            // Matching is by substring and the first hit wins, so column order decides between
            // codes like es and es-la.
            if (headers[i].Contains(languageCode))
            {
                attributeIndex = i;
                break;
            }
        }

        for (int i = 1; i < lines.Length; i++)
        {
            string[] fields = lines[i].Split(fieldSeparator);

            if (fields.Length > attributeIndex)
            {
                string key = fields[0];

                // A repeated key keeps its first value, so rows of loc_txt take precedence over
                // the nation file.
                if (!dictionary.ContainsKey(key))
                {
                    string localizedText = GetTextFromField(fields[attributeIndex]);

                    if (string.IsNullOrEmpty(localizedText))
                    {
                        // An empty translation falls back to column 1.
                        localizedText = GetTextFromField(fields[1]);
                    }

                    dictionary.Add(key, localizedText);

                }
            }
        }

        return dictionary;
    }

    private string GetTextFromField(string field)
    {
        // Example: the field "Say ""hi""" becomes "Say "hi"" after unescaping, then loses its
        // outer quotes to give Say "hi"; TrimEnd also drops a trailing carriage return.
        string newField = field.Replace("\\n", "\n").Replace("\"\"","\"").TrimEnd();

        if (newField.Length > 0 && newField[0] == '"')
        {
            newField = newField.Substring(1, newField.Length - 2);
        }

        return newField;
    }
}
