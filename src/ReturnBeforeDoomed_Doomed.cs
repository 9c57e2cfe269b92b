/*
 * Replaces the end-of-turn coroutine of a Doomed sigil type, which is looked up by name in another
 * assembly. It does so only for cards that carry the ReturnBeforeDoomed special ability and name a
 * known card in their ReturnBeforeDoomedInto property. Those cards run ReturnBeforeDoomed.Return
 * instead.
 */
using DiskCardGame;
using HarmonyLib;
using System.Reflection;

namespace FTN
{
    [HarmonyPatch]
    internal static class ReturnBeforeDoomed_Doomed
    {
        /// <summary>
        /// If Prepare returns false, Harmony skips this patch, so nothing is patched when the type
        /// or its OnTurnEnd method can't be found.
        /// </summary>
        private static bool Prepare()
        {
            return OnTurnEnd != null;
        }

        private static MethodBase TargetMethod()
        {
            return OnTurnEnd;
        }

        private static readonly MethodBase OnTurnEnd = AccessTools.Method(
            AccessTools.TypeByName("NevernamedsSigils.Doomed"), "OnTurnEnd");

        /// <summary>
        /// Returning true lets the original OnTurnEnd run. Returning false, with __result replaced,
        /// runs ReturnBeforeDoomed.Return in its place.
        /// </summary>
        private static bool Prefix(AbilityBehaviour __instance, ref System.Collections.IEnumerator __result)
        {
            PlayableCard card = __instance.GetComponent<PlayableCard>();
            if (card == null || !card.Info.SpecialAbilities.Contains(ReturnBeforeDoomed.ability))
                return true;
            CardInfo into = Util.GetCard(Util.Prop(card.Info, "ReturnBeforeDoomedInto"));
            // A missing property or an unknown card name falls back to the original behaviour.
            if (into == null)
                return true;
            __result = ReturnBeforeDoomed.Return(card, into);
            return false;
        }
    }
}
