/*
 * Patches the getter of the Afterlife ability's SpectralCard property, found by type name at load.
 * Prepare makes Harmony skip the patch when the getter is not found, and TargetMethod gives
 * Harmony that same getter. The postfix reads an override card name from the card's properties and
 * builds that card. It returns the card with a modification that adds two abilities, also found by
 * name, and cancels its costs.
 */
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using UnityEngine;

namespace FTN
{
    // The Afterlife sigil from the optional sigils mod normally replays its own spectral card. When the card
    // carries an override property, the card named there is replayed instead, with the same spectral changes.
    //
    // The dependency is a soft one: when the sigils mod is not installed there is nothing to patch and this
    // does nothing. Its abilities are looked up by reflection rather than by reference.
    [HarmonyPatch]
    internal static class AfterlifeOverride
    {
        private const string OverrideKey = "AfterlifeOverride";

        private static readonly MethodBase SpectralCard = AccessTools.PropertyGetter(AccessTools.TypeByName("NevernamedsSigils.Afterlife"), "SpectralCard");
        private static readonly Ability Immaterial = NevernamedAbility("Immaterial");
        private static readonly Ability Doomed = NevernamedAbility("Doomed");

        private static Ability NevernamedAbility(string type)
        {
            FieldInfo ability = AccessTools.Field(AccessTools.TypeByName("NevernamedsSigils." + type), "ability");
            // Falls back to Ability.None when the type or its static ability field is missing.
            return ability != null ? (Ability)ability.GetValue(null) : Ability.None;
        }

        private static bool Prepare() { return SpectralCard != null; }

        private static MethodBase TargetMethod() { return SpectralCard; }

        // Only when an override was stamped on the card.
        private static void Postfix(AbilityBehaviour __instance, ref CardInfo __result)
        {
            PlayableCard card = __instance.GetComponent<PlayableCard>();
            // When no card results, __result is left as the ability computed it.
            CardInfo copy = card != null ? Util.GetCard(Util.Prop(card.Info, OverrideKey)) : null;
            if (copy == null) return;

            // Spectral, doomed and free to play.
            CardModificationInfo spectral = new CardModificationInfo
            {
                abilities = new System.Collections.Generic.List<Ability> { Immaterial, Doomed },
                nonCopyable = true,
                bloodCostAdjustment = -copy.BloodCost,
                bonesCostAdjustment = -copy.BonesCost,
                energyCostAdjustment = -copy.EnergyCost,
                nullifyGemsCost = true
            };

            copy.Mods.Add(spectral);
            __result = copy;
        }
    }
}
