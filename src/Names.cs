/*
 * Builds random place names from two fixed word lists, and alliance names from a nation. A place
 * name is kept as a two-int code: first a firstName index, then a lastName index, where -1 means
 * that part is absent. GetRandomNameCode makes a code, ParseNameCode turns it into text, and
 * GetNameCodeAsString flattens it into one string.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Names
{
    public static List<string> firstName = new() {
        "Red", "Green", "Blue", "Purple", "Black", "White", "Uno", "Yellow", "High", "Low",
        "Find", "Lily", "Oyle", "Mighty", "Raven", "Wolf", "Fox", "Elk", "Heath", "Milo",
        "Jos", "Plae", "New", "Old", "Elfli", "Major", "Minor", "Cotten", "Brisk", "North",
        "South", "East", "West", "Wind", "Oak", "Kings", "Wael", "Bright", "Hell", "Tusk",
        "Grand", "Lush", "Star", "Mal", "Bar", "Joku"
    };
    public static List<string> lastName = new() {
        "land", "haven", "bay", "hill", "valley", "stan", "nen", "la", "lie", "luu",
        "van", "castle", "fort", "height", "caven", "corner", "top", "meadow", "field", "wood",
        "grave", "nia", "fam", "pot", "hut", "crag", "rock", "ton", "tron", "lia",
        "keep", "hold", "ville", "folk", "ington", "var", "burg", "berg", "pelle"
    };

    public static string GetAllianceName(Nation nation)
    {
        string baseName = nation.name;
        // Unity's integer Random.Range excludes its upper bound, so variant runs from 1 to 10.
        // Values 5 to 10, six of the ten, use the capital city's name when it is not blank;
        // otherwise the nation's own name is used.
        int variant = Random.Range(1, 11);
        if (variant > 4 && !string.IsNullOrWhiteSpace(nation.capital.city.name)) {
            baseName = nation.capital.city.name;
        }
        return LocalizationSystem.Localize($"alliance_names_{variant}", baseName);
    }

    public static int[] GetRandomNameCode()
    {
        // The first index runs from -1 to firstName.Count - 1, so -1 (no first name) is one
        // outcome among Count + 1.
        int[] code = new int[] { Random.Range(-1, firstName.Count), 0 };
        //Without a first name, a last name is required
        int minLast = code[0] < 0 ? 0 : -1;
        code[1] = Random.Range(minLast, lastName.Count);
        return code;
    }

    public static string GetNameCodeAsString(int[] code)
    {
        // Each part is followed by an underscore, so {3, 1} gives "3_1_".
        string result = "";
        foreach (int part in code) {
            result += part + "_";
        }
        return result;
    }

    public static string ParseNameCode(int[] code)
    {
        string result = "";
        // With a first name, the last name is appended unchanged, so {3, 1} gives "Purple" +
        // "haven" = "Purplehaven". Without one, the last name stands alone with its first letter
        // raised, so {-1, 0} gives "Land".
        if (code[0] > -1) {
            result += firstName[code[0]];
            if (code[1] > -1) {
                result += lastName[code[1]];
            }
        } else {
            string last = lastName[code[1]];
            result += char.ToUpper(last[0]) + last.Substring(1);
        }
        return result;
    }
}
