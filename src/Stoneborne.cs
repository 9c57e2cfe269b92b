/*
 * Makes bearers payable only with the player's face-up terrain, and lets them transform according
 * to the terrain that was sacrificed. A prefix on Die stores the name and time of each player
 * terrain sacrifice in static fields. When a bearer resolves, OnResolveOnBoard consumes that
 * record, and if it is recent it transforms into the card named by the bearer's StoneborneFrom
 * property for that terrain. Postfixes on CanBeSacrificed and CanPlay replace the game's answers,
 * and two HintsHandler prefixes replace its hints with lines spoken through Say.
 */
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace FTN
{
    // A card that can only be paid for by sacrificing terrain. If a terrain was sacrificed within the
    // last 20 seconds, it resolves as the variant named for that terrain.
    public class Stoneborne : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        /// <summary>
        /// The key is this prefix plus the terrain's internal name: a sacrificed card named Boulder
        /// is looked up under StoneborneFromBoulder.
        /// </summary>
        private const string VariantPrefix = "StoneborneFrom";

        /// <summary>
        /// {0} is filled with the displayed name of the clicked card.
        /// </summary>
        internal const string RefusalLine = "{0} is flesh. That creature will take only stone.";
        internal const string NeedStoneLine = "That creature demands stone. Only terrain can pay its price.";

        /// <summary>
        /// Starts at -100, so the first Say passes the 4-second gap check even when Time.time is 0.
        /// </summary>
        private static float lastSpoken = -100f;
        /// <summary>
        /// Only the latest terrain sacrifice is kept, and every bearer shares it.
        /// </summary>
        private static string lastTerrain;
        private static float lastTime;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "Stoneborne", typeof(Stoneborne)).Id;
        }

        internal static bool IsStoneborne(PlayableCard card)
        {
            return card != null && card.Info != null && card.Info.SpecialAbilities.Contains(ability);
        }

        internal static void RecordSacrifice(string terrainCardName)
        {
            lastTerrain = terrainCardName;
            lastTime = Time.time;
        }

        internal static void Say(string line)
        {
            // Lines closer than 4 seconds to the last one shown are dropped. If a line is spoken
            // at 10.0, a call at 12.5 is ignored and a call at 14.0 is shown.
            if (Time.time - lastSpoken < 4f)
                return;
            lastSpoken = Time.time;
            var display = TextDisplayer.Instance;
            // Started as a coroutine on the display and not awaited. The line shows for 3 seconds,
            // then clears.
            display.StartCoroutine(display.ShowThenClear(
                line, 3f, 0f, Emotion.Neutral, TextDisplayer.LetterAnimation.None,
                DialogueEvent.Speaker.Single, null
            ));
        }

        public override bool RespondsToResolveOnBoard()
        {
            return PlayableCard != null;
        }

        public override IEnumerator OnResolveOnBoard()
        {
            // The record is read and cleared before any check, so a sacrifice serves at most one
            // resolution even when stale. A sacrifice at 5 s with resolution at 30 s gives a gap
            // of 25, which is not under 20, so there is no transform and the record is still gone.
            string terrain = lastTerrain;
            bool fresh = Time.time - lastTime < 20f;
            lastTerrain = null;
            if (!fresh || string.IsNullOrEmpty(terrain))
                yield break;
            string variant = Util.Prop(PlayableCard.Info, VariantPrefix + terrain);
            if (string.IsNullOrEmpty(variant))
                yield break;
            yield return new WaitForSeconds(0.3f);
            yield return PlayableCard.TransformIntoCard(CardLoader.GetCardByName(variant));
        }
    }

    // While this card demands a sacrifice, only face-up terrain can be sacrificed.
    [HarmonyPatch(typeof(PlayableCard), nameof(PlayableCard.CanBeSacrificed), MethodType.Getter)]
    internal static class StoneborneSacrificePatch
    {
        /// <summary>
        /// Priority.Last runs this after other postfixes, so its assignment is the final answer.
        /// </summary>
        [HarmonyPostfix, HarmonyPriority(Priority.Last)]
        private static void Postfix(PlayableCard __instance, ref bool __result)
        {
            var board = Singleton<BoardManager>.Instance;
            // With no demanding card, or one without this ability, the game's answer stands.
            if (board == null || !Stoneborne.IsStoneborne(board.CurrentSacrificeDemandingCard))
                return;
            // The answer is replaced outright. Face-up terrain becomes sacrificable even when the
            // game said no, and everything else is refused.
            __result = !__instance.FaceDown && __instance.Info.HasTrait(Trait.Terrain);
        }
    }

    [HarmonyPatch(typeof(HintsHandler), nameof(HintsHandler.OnNonsacrificableCardClicked))]
    internal static class StoneborneRefusalPatch
    {
        [HarmonyPrefix]
        private static bool Prefix(PlayableCard card)
        {
            var board = Singleton<BoardManager>.Instance;
            if (board == null || !Stoneborne.IsStoneborne(board.CurrentSacrificeDemandingCard))
                return true;
            // A terrain click keeps the game's usual hint, for example for face-down terrain.
            if (card.Info.HasTrait(Trait.Terrain))
                return true;
            Stoneborne.Say(string.Format(Stoneborne.RefusalLine, card.Info.DisplayedNameLocalized));
            // Returning false suppresses the original hint in favour of the refusal line.
            return false;
        }
    }

    [HarmonyPatch(typeof(HintsHandler), nameof(HintsHandler.OnNonplayableCardClicked))]
    internal static class StoneborneNeedsStonePatch
    {
        [HarmonyPrefix]
        private static bool Prefix(PlayableCard card)
        {
            if (!Stoneborne.IsStoneborne(card))
                return true;
            var board = Singleton<BoardManager>.Instance;
            var resources = Singleton<ResourcesManager>.Instance;
            if (board == null || resources == null)
                return true;
            // If bones or energy are short, the normal hint runs, so the stone line appears only
            // when terrain is the blocker.
            if (card.Info.BonesCost > resources.PlayerBones || card.EnergyCost > resources.PlayerEnergy)
                return true;
            // Each face-up player terrain pays one blood. With a blood cost of 2 and one such
            // terrain, 1 < 2, so the line is spoken.
            if (board.CardsOnBoard.Count(c => c != null && !c.OpponentCard && !c.FaceDown && c.Info.HasTrait(Trait.Terrain))
                >= card.Info.BloodCost)
                return true;
            Stoneborne.Say(Stoneborne.NeedStoneLine);
            return false;
        }
    }

    // Playable only when enough face-up terrain stands on the player's side and the other costs are met.
    [HarmonyPatch(typeof(PlayableCard), nameof(PlayableCard.CanPlay))]
    internal static class StonebornePlayPatch
    {
        [HarmonyPostfix, HarmonyPriority(Priority.Last)]
        private static void Postfix(PlayableCard __instance, ref bool __result)
        {
            if (!Stoneborne.IsStoneborne(__instance))
                return;
            var board = Singleton<BoardManager>.Instance;
            var resources = Singleton<ResourcesManager>.Instance;
            if (board == null || resources == null)
                return;
            int terrain = board.CardsOnBoard.Count(c => c != null && !c.OpponentCard && !c.FaceDown && c.Info.HasTrait(Trait.Terrain));
            // Replaces the game's answer entirely. A bearer costing 2 blood and 1 bone, with two
            // face-up terrain and 3 bones, is playable whatever the original check returned.
            __result = terrain >= __instance.Info.BloodCost
                && __instance.Info.BonesCost <= resources.PlayerBones
                && __instance.EnergyCost <= resources.PlayerEnergy;
        }
    }

    // Records each terrain the player sacrifices.
    [HarmonyPatch(typeof(PlayableCard), nameof(PlayableCard.Die))]
    internal static class TerrainSacrificeRecorder
    {
        [HarmonyPrefix]
        private static void Prefix(PlayableCard __instance, bool wasSacrifice)
        {
            // Runs before death, so the card's info is still readable. The internal name is
            // recorded, not the displayed one.
            if (wasSacrifice && !__instance.OpponentCard && __instance.Info.HasTrait(Trait.Terrain))
                Stoneborne.RecordSacrifice(__instance.Info.name);
        }
    }
}
