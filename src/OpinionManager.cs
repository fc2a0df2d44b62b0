/*
 * Stores how much each nation likes each other nation as a value in -1..1, keyed by the holder and
 * then by the target. Changes go through the static UpdateOpinion, which raises an event; the
 * enabled instance handles it by adding the change and clamping. GetOpinion returns 0 for any pair
 * never set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OpinionManager : MySingleton<OpinionManager>
{
    public static event Action<Nation, Nation, float> updateOpinion;
    public static Dictionary<Nation, Dictionary<Nation, float>> opinions;

    public override void Awake()
    {
        base.Awake();
        // The table is created here, so it is null until this instance has woken.
        opinions = new Dictionary<Nation, Dictionary<Nation, float>>();
    }

    private void OnEnable()
    {
        updateOpinion += OnUpdateOpinion;
    }

    private void OnDisable()
    {
        updateOpinion -= OnUpdateOpinion;
    }

    private void OnUpdateOpinion(Nation nation, Nation opinionTarget, float opinionChange)
    {
        if (!opinions.ContainsKey(nation))
        {
            opinions[nation] = new Dictionary<Nation, float>();
        }

        if (!opinions[nation].ContainsKey(opinionTarget))
        {
            opinions[nation][opinionTarget] = 0f;
        }

        // Clamped to -1..1: 0.8 plus 0.5 stores 1.
        opinions[nation][opinionTarget] = Mathf.Clamp(opinions[nation][opinionTarget] + opinionChange, -1, 1);
    }

    public static float GetOpinion(Nation nation, Nation opinionTarget)
    {
        if (!opinions.ContainsKey(nation))
        {
            return 0;
        }

        if (!opinions[nation].ContainsKey(opinionTarget))
        {
            return 0;
        }

        return opinions[nation][opinionTarget];
    }

    public static void UpdateOpinion(Nation nation, Nation opinionTarget, float opinionChange)
    {
        // If no instance is enabled and listening, the change is dropped.
        updateOpinion?.Invoke(nation, opinionTarget, opinionChange);
    }
}
