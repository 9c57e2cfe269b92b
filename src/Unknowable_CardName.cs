/*
 * Patches card name display so that a name passed to Remember is writhed once, at radius 0.25,
 * each time SetName runs for it. The set keeps at most the 200 most recently added names.
 */
using System.Collections.Generic;
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace FTN;

[HarmonyPatch(typeof(CardDisplayer3D), nameof(CardDisplayer3D.SetName))]
internal static class Unknowable_CardName
{
    private const int Remembered = 200;

    private static readonly HashSet<string> Writhing = new();
    private static readonly Queue<string> Order = new();
    private static readonly FieldInfo NameText = AccessTools.Field(typeof(CardDisplayer3D), "nameText");

    internal static void Remember(string name)
    {
        // A repeated name is neither queued again nor refreshed; past 200 names, the oldest is
        // dropped from both the queue and the set.
        if (!Writhing.Add(name)) return;
        Order.Enqueue(name);
        if (Order.Count > Remembered) Writhing.Remove(Order.Dequeue());
    }

    [HarmonyPostfix]
    private static void Postfix(CardDisplayer3D __instance, string __0)
    {
        var text = __0 != null && Writhing.Contains(__0) ? NameText.GetValue(__instance) as TextMeshPro : null;
        if (text != null) WrithingText.Writhe(text, 0.25f);
    }
}
