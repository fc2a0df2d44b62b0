/*
 * Asset, creatable from the asset menu, that holds one DataCollection.
 */
using UnityEngine;

[CreateAssetMenu()]
public class SO_CommonDataObject : ScriptableObject
{
    public DataCollection dataCollection;
}
