/*
 * Dust marks run-deck cards that were still undrawn when a battle was cleaned up, and drawing a
 * marked card clears the mark and spawns the bunny into the hand. The cleanup postfix hands Gather
 * a copy of the draw pile, but only while the run deck holds the bunny. The Draw postfix removes
 * the mark through Sweep and starts BunnyFollows on the card spawner. Marked cards are recognized
 * only by the DustyId singleton id. The decal getter postfix adds one of two lazily loaded
 * textures to marked cards and to the bunny itself.
 */
using System.Collections.Generic;
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using UnityEngine;

namespace FTN
{
    internal static class GatheringDust
    {
        /// <summary>
        /// Matched against CardInfo.name, so Active, LooksDusty and BunnyFollows find the bunny
        /// only if this equals the registered card name.
        /// </summary>
        internal const string BunnyName = "FTN_DustBunny";
        /// <summary>
        /// Singleton id of the dust mod; IsDusty, Gather and Sweep recognize the mod by this id
        /// alone.
        /// </summary>
        internal const string DustyId = "FTN_Dusty";

        private const float BunnyDelay = 0.35f;

        /// <summary>
        /// Loaded by Decal on first use; if Embedded.Texture returns null, the field stays null and
        /// the load is tried again on the next call.
        /// </summary>
        private static Texture2D decal, decalWithHole;

        /// <summary>
        /// Resolved once by reflection; if the lookup finds nothing, the ?. in Sweep skips the
        /// call.
        /// </summary>
        private static readonly MethodInfo UpdateMods = AccessTools.Method(typeof(DeckInfo), "UpdateModDictionary");

        //Dust gathers only while the run's deck holds the bunny.
        internal static bool Active => RunState.Run?.playerDeck != null &&
            RunState.Run.playerDeck.Cards.Exists(c => c.name == BunnyName);

        internal static bool IsDusty(CardInfo card) =>
            card != null && card.Mods.Exists(m => m.singletonId == DustyId);

        //The bunny itself wears the dust too.
        internal static bool LooksDusty(CardInfo card) =>
            card != null && (card.name == BunnyName || IsDusty(card));

        /// <summary>
        /// A card with one sigil gets DustDecal_abilityhole.png, while a card with no abilities
        /// gets DustDecal.png.
        /// </summary>
        internal static Texture2D Decal(CardInfo card) =>
            card.Abilities.Count > 0
                ? decalWithHole ?? (decalWithHole = Embedded.Texture("DustDecal_abilityhole.png"))
                : decal ?? (decal = Embedded.Texture("DustDecal.png"));

        //Dusts every undrawn card that belongs to the run's deck, skipping the bunny and cards already dusty.
        internal static void Gather(List<CardInfo> undrawn)
        {
            // Cards in the pile that are not found in the run deck are skipped, so only run-deck
            // cards receive the mod.
            DeckInfo main = RunState.Run.playerDeck;
            foreach (CardInfo card in undrawn)
            {
                if (card == null || card.name == BunnyName || IsDusty(card) || !main.Cards.Contains(card))
                    continue;
                main.ModifyCard(card, new CardModificationInfo
                {
                    singletonId = DustyId,
                    //One coat is enough; copies of the card stay clean.
                    nonCopyable = true,
                });
            }
        }

        //Clears the dust from a card and refreshes the deck's mod bookkeeping.
        internal static void Sweep(CardInfo card)
        {
            card.Mods.RemoveAll(m => m.singletonId == DustyId);
            // The mod list was edited directly, not through the deck, so the deck's mod dictionary
            // is rebuilt by reflection afterwards.
            UpdateMods?.Invoke(RunState.Run.playerDeck, null);
        }

        //The bunny arrives in hand a moment after the swept card.
        internal static System.Collections.IEnumerator BunnyFollows()
        {
            yield return new WaitForSeconds(BunnyDelay);
            CardInfo bunny = Util.GetCard(BunnyName);
            // Checked again after the wait, since the battle may have ended or the spawner gone in
            // the meantime; if no bunny card is found, nothing spawns.
            if (bunny != null && Singleton<CardSpawner>.Instance != null && !Singleton<TurnManager>.Instance.GameEnding)
                yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(bunny);
        }
    }

    //When the battle is cleaned up, every card still left undrawn in the deck is dusted.
    [HarmonyPatch(typeof(TurnManager), "CleanupPhase")]
    internal static class GatheringDust_Settle
    {
        [HarmonyPostfix]
        private static System.Collections.IEnumerator Postfix(System.Collections.IEnumerator __result)
        {
            CardDrawPiles piles = Singleton<CardDrawPiles>.Instance;
            // Gather runs before the original cleanup coroutine is yielded, so the pile is read as
            // it stands when cleanup starts, and a copy of its list is passed.
            if (GatheringDust.Active && piles != null && piles.Deck != null)
                GatheringDust.Gather(new List<CardInfo>(piles.Deck.Cards));
            // Yielding the original enumerator lets the game's own cleanup run after the dusting.
            yield return __result;
        }
    }

    //Drawing a dusty card from the run's deck sweeps its dust, and while the bunny is owned it follows
    //the card into the hand.
    [HarmonyPatch(typeof(Deck), "Draw", new System.Type[] { typeof(CardInfo) })]
    internal static class GatheringDust_Draw
    {
        [HarmonyPostfix]
        private static void Postfix(CardInfo __result)
        {
            // A null draw result is not dusty, so such a draw stops here.
            if (!GatheringDust.IsDusty(__result))
                return;
            // Sweep works on the run deck's bookkeeping, so drawn cards that are not from it, or
            // draws with no run, are left alone.
            if (RunState.Run == null || !RunState.Run.playerDeck.Cards.Contains(__result))
                return;
            GatheringDust.Sweep(__result);
            // The sweep happens even without the bunny; only the bunny's arrival depends on
            // Active.
            if (GatheringDust.Active && Singleton<CardSpawner>.Instance != null)
                Singleton<CardSpawner>.Instance.StartCoroutine(GatheringDust.BunnyFollows());
        }
    }

    //Dusty cards and the bunny wear the dust decal, with a hole for the sigils on cards that have any.
    [HarmonyPatch(typeof(CardInfo), "Decals", MethodType.Getter)]
    internal static class GatheringDust_Decal
    {
        [HarmonyPostfix]
        private static void Postfix(CardInfo __instance, List<Texture> __result)
        {
            if (!GatheringDust.LooksDusty(__instance))
                return;
            Texture2D decal = GatheringDust.Decal(__instance);
            // The Contains check stops the texture from being added twice when the list already
            // carries it.
            if (decal != null && !__result.Contains(decal))
                __result.Add(decal);
        }
    }
}
