/*
 * Holds a lock prefab and two inspector flags, and declares no methods.
 */
using UnityEngine;

public class AutoLock : MonoBehaviour
{
    [SerializeField] GameObject lockPrefab;
    [SerializeField] bool smallLock;
    [SerializeField] bool upperlock;
}
