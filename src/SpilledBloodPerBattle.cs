/*
 * Keeps a battle-wide sacrifice tally and shows it in place of the per-turn count on bearers. A
 * prefix on the setter of BoardManager.SacrificesMadeThisTurn adds every increase to the static
 * SacrificesThisBattle. A prefix on TurnManager.SetupPhase zeroes it, and a postfix on
 * SacrificesThisTurn.GetStatValues overwrites the first stat value for bearers. Apart from the
 * tally, each bearer swaps its portrait and glow colour on the frames when the turn's sacrifice
 * count crosses zero while it is on the board.
 */
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;
using UnityEngine;

namespace FTN
{
    // Counts every sacrifice made during the battle and shows that count on the bearer's sacrifice stat.
    public class SpilledBloodPerBattle : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;
        /// <summary>
        /// The tally is static, so every bearer reads the same number.
        /// </summary>
        internal static int SacrificesThisBattle;
        private static Sprite portrait;
        /// <summary>
        /// Holds the look last applied, so the portrait, glow and re-render change only when the
        /// state flips.
        /// </summary>
        private bool witnessing;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "SpilledBloodPerBattle", typeof(SpilledBloodPerBattle)).Id;
        }

        internal static bool Has(PlayableCard card)
        {
            return card != null && card.Info != null && card.Info.SpecialAbilities.Contains(ability);
        }

        // The portrait is shared by every bearer and shown only while a sacrifice has been made this turn.
        public override void ManagedUpdate()
        {
            base.ManagedUpdate();
            if (PlayableCard == null)
                return;
            bool now = PlayableCard.OnBoard && BoardManager.Instance.SacrificesMadeThisTurn > 0;
            // No change since the last update means nothing to redraw.
            if (now == witnessing)
                return;
            witnessing = now;
            PlayableCard.RenderInfo.portraitOverride = now ? Portrait() : null;
            PlayableCard.RenderInfo.forceEmissivePortrait = now;
            // Red glow while witnessing; otherwise the glow is set back to seafoam.
            PlayableCard.StatsLayer.SetEmissionColor(now ? GameColors.Instance.glowRed : GameColors.Instance.glowSeafoam);
            PlayableCard.RenderCard();
        }

        /// <summary>
        /// Built on first use and cached in a static field. The emission texture is registered
        /// against the same sprite.
        /// </summary>
        private static Sprite Portrait()
        {
            if (portrait == null)
            {
                portrait = TextureHelper.ConvertTexture(Embedded.Texture("Witness.png"), TextureHelper.SpriteType.CardPortrait, FilterMode.Point);
                TextureHelper.RegisterEmissionForSprite(portrait, TextureHelper.ConvertTexture(Embedded.Texture("Witness_e.png"), TextureHelper.SpriteType.CardPortrait, FilterMode.Point));
            }
            return portrait;
        }
    }

    [HarmonyPatch(typeof(BoardManager), nameof(BoardManager.SacrificesMadeThisTurn), MethodType.Setter)]
    internal static class SpilledBloodPerBattle_Count
    {
        // Each single sacrifice steps once; a multi-card sacrifice steps once per card.
        [HarmonyPrefix]
        private static void Prefix(BoardManager __instance, int value)
        {
            // Only increases are counted. If the counter goes from 1 to 3, the tally gains 2.
            // Setting it back to 0 adds nothing because 0 is not greater.
            if (value > __instance.SacrificesMadeThisTurn)
                SpilledBloodPerBattle.SacrificesThisBattle += value - __instance.SacrificesMadeThisTurn;
        }
    }

    [HarmonyPatch(typeof(TurnManager), nameof(TurnManager.SetupPhase))]
    internal static class SpilledBloodPerBattle_Reset
    {
        [HarmonyPrefix]
        private static void Prefix()
        {
            // The prefix runs before setup, so each battle starts its tally from zero.
            SpilledBloodPerBattle.SacrificesThisBattle = 0;
        }
    }

    [HarmonyPatch(typeof(SacrificesThisTurn), nameof(SacrificesThisTurn.GetStatValues))]
    internal static class SpilledBloodPerBattle_SpilledBlood
    {
        [HarmonyPostfix]
        private static void Postfix(SacrificesThisTurn __instance, int[] __result)
        {
            // A component with no PlayableCard fails Has. Only the first entry is replaced, and
            // the second keeps the game's value.
            if (SpilledBloodPerBattle.Has(__instance.GetComponent<PlayableCard>()))
                __result[0] = SpilledBloodPerBattle.SacrificesThisBattle;
        }
    }
}
