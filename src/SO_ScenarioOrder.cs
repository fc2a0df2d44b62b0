/*
 * Asset, creatable from the asset menu, that holds an ordered list of scenario text files.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Scenario Order", menuName = "Scenario Order")]
public class SO_ScenarioOrder : ScriptableObject
{
    public List<TextAsset> scenarios;
}
