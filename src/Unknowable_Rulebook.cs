/*
 * Patches the rulebook's ability page. After ShowAbility runs, the Unknowable page gets a writhing
 * name and description. Any other ability shown on the same page stops the effect and gets its
 * recorded text back.
 */
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace FTN;

[HarmonyPatch(typeof(AbilityPageContent), nameof(AbilityPageContent.ShowAbility))]
internal static class Unknowable_Rulebook
{
    /// <summary>
    /// Private text fields on the page, read by reflection.
    /// </summary>
    private static readonly FieldInfo NameText = AccessTools.Field(typeof(AbilityPageContent), "nameTextMesh");
    private static readonly FieldInfo DescriptionText = AccessTools.Field(typeof(AbilityPageContent), "descriptionTextMesh");

    [HarmonyPostfix]
    private static void Postfix(AbilityPageContent __instance, Ability __0)
    {
        WrithingText writhing = __instance.GetComponent<WrithingText>();
        if (__0 != Unknowable.ability)
        {
            if (writhing != null) writhing.Hide();
            return;
        }
        if (writhing == null) writhing = __instance.gameObject.AddComponent<WrithingText>();
        writhing.Show((TextMeshPro)NameText.GetValue(__instance), (TextMeshPro)DescriptionText.GetValue(__instance));
    }
}
