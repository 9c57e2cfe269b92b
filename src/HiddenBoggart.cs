/*
 * Hides the boggart from the main draw pile, deck views, selections and deck trials. While the run
 * deck owns it, the first side card is swapped for a disguise copy each time the side deck data is
 * built. That postfix sets the shared statics (seenSide, seenRun, firstHide, sideDraws, hideAt),
 * which the side-deck Draw prefix then reads to hold the disguise back until a seeded draw.
 * Sacrificing the disguise is redirected to Reveal, which turns that same card into the boggart
 * and runs the totems on it. While the boggart is on the board, buff postfixes pass its stat gains
 * to the player's other squirrels, and Share copies its extra sigils onto them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Helpers;
using InscryptionAPI.Triggers;
using UnityEngine;

namespace FTN
{
    //The boggart hides in the side deck disguised as the run's squirrel (a bee, or an aquatic squirrel).
    //Sacrificing the disguise reveals the boggart instead, and while it is on the board the other
    //squirrels share its buffs and gained sigils. It is kept out of the main deck and card selections.
    internal static class HiddenBoggart
    {
        /// <summary>
        /// Compared with CardInfo.name throughout the class to find, hide and detect the boggart.
        /// </summary>
        internal const string BoggartName = "FTN_Boggart";
        /// <summary>
        /// Singleton id that Share uses to find and replace its own temporary mod on each card.
        /// </summary>
        private const string ShareId = "FTN_BoggartShare";
        /// <summary>
        /// Disguise uses this field to swap in a new special-ability list that adds PlayDead.
        /// </summary>
        private static readonly FieldInfo SpecialsField = AccessTools.Field(typeof(CardInfo), "specialAbilities");

        //The side card this run actually met, else a guess from the save.
        internal static string SideName =>
            seenSide != null && seenRun == RunState.Run ? seenSide
            : StoryEventsData.EventCompleted(StoryEvent.BeeMayHaveBeenEncountered) ? "Bee"
            : AscensionSaveData.Data != null && AscensionSaveData.Data.ChallengeIsActive(AscensionChallenge.AquaticSquirrels) ? "AquaSquirrel"
            : "Squirrel";

        /// <summary>
        /// PlayDead is the only marker of a disguise: the Sacrifice prefix, the side-deck Draw
        /// prefix and StaysOnBoard all treat any card carrying it as one.
        /// </summary>
        internal static bool IsDisguise(CardInfo card) =>
            card != null && card.SpecialAbilities.Contains(PlayDead.ability);

        /// <summary>
        /// Read by HideInSideDeck each time side deck data is built, to decide whether a disguise
        /// goes in.
        /// </summary>
        internal static bool Owned => RunState.Run?.playerDeck != null &&
            RunState.Run.playerDeck.Cards.Exists(c => c.name == BoggartName);

        //Prefers the run deck's own copy of the boggart, with its mods; otherwise a fresh one.
        internal static CardInfo Real() =>
            RunState.Run?.playerDeck?.Cards.Find(c => c.name == BoggartName) ??
            CardLoader.GetCardByName(BoggartName);

        //Falls back to the squirrel for any side card that has no disguise.
        private static string DisguiseName
        {
            get
            {
                string side = SideName;
                // A side card named Bee stays Bee, while any name not listed in Disguises becomes
                // Squirrel.
                return Array.IndexOf(Disguises, side) < 0 ? "Squirrel" : side;
            }
        }

        internal static CardInfo Disguise() => Disguise(DisguiseName);

        //A copy of the side card wearing the boggart's portrait of it (the scared face as alternate),
        //lime emission and the play-dead ability that marks it as the disguise.
        internal static CardInfo Disguise(string side)
        {
            CardInfo card = CardLoader.GetCardByName(side);
            Sprite face = Portrait(side);
            // With no embedded portrait for this side card, the stock art is kept, but the
            // emission and the PlayDead marker are still added.
            if (face != null)
            {
                card.portraitTex = face;
                card.alternatePortrait = Portrait(side + "Scared");
            }
            // Both lists are rebuilt from the old contents plus one entry and assigned back,
            // instead of being edited in place.
            card.appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>(card.appearanceBehaviour) { LimeEmission.appearance };
            SpecialsField.SetValue(card, new List<SpecialTriggeredAbility>(card.SpecialAbilities) { PlayDead.ability });
            return card;
        }

        //The boggart can slip into the side deck while it still holds cards.
        internal static bool CanFlit => Singleton<CardDrawPiles>.Instance is CardDrawPiles3D p && p.SideDeck != null
            && p.SideDeck.CardsInDeck > 0;

        /// <summary>
        /// Adds the card to the side deck and spawns one visible card onto the 3D side pile; when
        /// CanFlit is false, nothing happens.
        /// </summary>
        internal static IEnumerator Flit(CardInfo card)
        {
            if (!CanFlit)
                yield break;
            CardDrawPiles3D piles = (CardDrawPiles3D)Singleton<CardDrawPiles>.Instance;
            piles.SideDeck.AddCard(card);
            yield return piles.SidePile.SpawnCards(1, 0.5f);
        }

        //A card that arrives without being played does not fire the totems itself, so the revealed
        //boggart is handed to each totem as if it had just been placed.
        private static IEnumerator ApplyTotems(PlayableCard card)
        {
            // Only the Part 1 items manager is searched for totems; under any other manager, no
            // totem is applied.
            if (!(Singleton<ItemsManager>.Instance is Part1ItemsManager items))
                yield break;
            foreach (Totem totem in items.Totems)
            {
                CardGainAbility gain = totem != null ? totem.GetComponent<CardGainAbility>() : null;
                // Only totems whose CardGainAbility accepts this card run their placement effect.
                if (gain != null && gain.RespondsToOtherCardAssignedToSlot(card))
                    yield return gain.OnOtherCardAssignedToSlot(card);
            }
        }

        //------------------------------------------------------------------------------------------
        //Sharing: while the boggart is on the board, every other squirrel of the player gets the
        //boggart's gains over its printed health and attack. The buff is computed, not granted, so it
        //vanishes when the boggart leaves the board.
        //------------------------------------------------------------------------------------------

        internal static PlayableCard OnBoard()
        {
            // Returns the first living boggart in the slots from GetSlots(true), or null when
            // there is no board or no such card.
            BoardManager board = Singleton<BoardManager>.Instance;
            if (board == null)
                return null;
            foreach (CardSlot slot in board.GetSlots(true))
                if (slot.Card != null && !slot.Card.Dead && slot.Card.Info.name == BoggartName)
                    return slot.Card;
            return null;
        }

        /// <summary>
        /// The boggart and opponent cards are excluded, so the boggart never buffs itself from its
        /// own gains.
        /// </summary>
        private static bool Shares(PlayableCard card) =>
            card != null && card.OnBoard && !card.OpponentCard && !card.Dead
            && card.Info.name != BoggartName && card.Info.IsOfTribe(Tribe.Squirrel);

        private static int Bonus(PlayableCard card, bool attack)
        {
            if (!Shares(card))
                return 0;
            PlayableCard boggart = OnBoard();
            // Gains are current stats minus printed stats, floored at zero. A boggart printed 1/2
            // that now has 3 attack and 2 max health gives each sharing squirrel +2 attack and +0
            // health.
            return boggart == null ? 0 : Mathf.Max(0, attack ? boggart.Attack - boggart.Info.Attack : boggart.MaxHealth - boggart.Info.Health);
        }

        //The sigils the boggart holds beyond its defaults, with negated ones dropped.
        private static List<Ability> Gifts(PlayableCard boggart)
        {
            // Builds the printed abilities plus every temporary mod's abilities, then removes
            // every copy of each negated ability.
            List<Ability> gifts = new List<Ability>(boggart.Info.Abilities);
            foreach (CardModificationInfo mod in boggart.TemporaryMods)
                gifts.AddRange(mod.abilities);
            foreach (CardModificationInfo mod in boggart.TemporaryMods)
                foreach (Ability negated in mod.negateAbilities)
                    gifts.RemoveAll(a => a == negated);
            // Remove takes out one copy per default. So defaults [A], abilities [A, B] and a
            // temporary [A] give [A, B, A], then [B, A]: a gained duplicate of a printed sigil is
            // still gifted.
            foreach (Ability ability in boggart.Info.DefaultAbilities)
                gifts.Remove(ability);
            return gifts;
        }

        //Hands the boggart's gifted sigils to every sharing squirrel as a temporary mod, and takes them
        //back from cards that no longer share.
        internal static void Share()
        {
            BoardManager board = Singleton<BoardManager>.Instance;
            if (board == null)
                return;
            PlayableCard boggart = OnBoard();
            // With no boggart on the board the gift is empty, so the loop only strips existing
            // share mods.
            List<Ability> gift = boggart != null ? Gifts(boggart) : new List<Ability>();
            foreach (CardSlot slot in board.GetSlots(true))
            {
                PlayableCard card = slot.Card;
                if (card == null)
                    continue;
                CardModificationInfo mod = card.TemporaryMods.Find(m => m.singletonId == ShareId);
                List<Ability> wants = Shares(card) ? gift : null;
                // Cards that do not share, or a boggart with no gifts, leave each card with no
                // share mod.
                if (wants == null || wants.Count == 0)
                {
                    if (mod != null)
                        card.RemoveTemporaryMod(mod);
                }
                else if (mod == null || !mod.abilities.SequenceEqual(wants))
                {
                    // SequenceEqual compares order too, so the same sigils in a different order
                    // also lead to a replacement.
                    if (mod != null)
                        card.RemoveTemporaryMod(mod, false);
                    // Each card gets its own copy of the gift list, not the list shared across the
                    // loop.
                    card.AddTemporaryMod(new CardModificationInfo
                    {
                        singletonId = ShareId,
                        abilities = new List<Ability>(wants),
                    });
                }
            }
        }

        private static readonly Dictionary<string, Sprite> Portraits = new Dictionary<string, Sprite>();

        //Disguise faces: the boggart's portrait of each side card, with its emission where there is one.
        //Cut to sprites on demand and cached, misses included.
        private static Sprite Portrait(string side)
        {
            // Misses are cached as null, so a side card with no embedded face is looked up only
            // once.
            if (Portraits.TryGetValue(side, out Sprite generated))
                return generated;
            // For side Bee this reads BoggartBee.png and, if present, BoggartBee_e.png as
            // emission; the scared alternate reads BoggartBeeScared.png.
            string file = "Boggart" + side;
            if (Embedded.Exists(file + ".png"))
            {
                generated = TextureHelper.ConvertTexture(Embedded.Texture(file + ".png"));
                generated.name = "FTN " + file;
                if (Embedded.Exists(file + "_e.png"))
                    TextureHelper.RegisterEmissionForSprite(generated, TextureHelper.ConvertTexture(Embedded.Texture(file + "_e.png")));
            }
            Portraits[side] = generated;
            return generated;
        }

        //------------------------------------------------------------------------------------------
        private static string seenSide;
        /// <summary>
        /// Compared by reference with RunState.Run, so a side name seen in an earlier run is not
        /// reused.
        /// </summary>
        private static RunState seenRun;
        /// <summary>
        /// Set when the side deck data is built while the boggart is owned; cleared once the
        /// disguise is drawn or is no longer in the side deck.
        /// </summary>
        private static bool firstHide;
        /// <summary>
        /// sideDraws counts random side-deck draws since the last build; hideAt is the draw at
        /// which the disguise is forced.
        /// </summary>
        private static int sideDraws, hideAt;

        //Drops the boggart from a list of cards shown or offered to the player.
        private static List<CardInfo> Without(List<CardInfo> cards) =>
            cards == null || !cards.Exists(c => c.name == BoggartName) ? cards
            : cards.FindAll(c => c.name != BoggartName);

        /// <summary>
        /// Side cards disguised under their own name; DisguiseName maps every other name to
        /// Squirrel.
        /// </summary>
        private static readonly string[] Disguises = { "Squirrel", "Bee", "AquaSquirrel" };

        [HarmonyPatch(typeof(Part1CardDrawPiles), "SideDeckData", MethodType.Getter)]
        private static class HideInSideDeck
        {
            [HarmonyPostfix]
            private static void Postfix(ref List<CardInfo> __result)
            {
                // An empty or null side list leaves the state from the previous build untouched.
                if (__result == null || __result.Count == 0)
                    return;
                //Remembers which side card this run uses, for SideName.
                seenSide = __result[0].name;
                seenRun = RunState.Run;
                firstHide = Owned;
                sideDraws = 0;
                if (firstHide)
                {
                    //Somewhere among the first five side deck draws, seeded from the run's seed.
                    hideAt = SeededRandom.Range(1, 6, SaveManager.SaveFile.GetCurrentRandomSeed() + 117);
                    // Only the first card is replaced, so the side deck keeps its size, with one
                    // entry now the disguise.
                    __result[0] = Disguise();
                }
            }
        }

        //Kept out of the main draw pile too.
        [HarmonyPatch(typeof(CardDrawPiles3D), "DeckData", MethodType.Getter)]
        private static class LeaveMainDeck
        {
            [HarmonyPostfix]
            private static void Postfix(ref List<CardInfo> __result)
            {
                // A filtered list is built only when the boggart is present; otherwise the
                // original list passes through.
                if (__result != null && __result.Exists(c => c.name == BoggartName))
                    __result = __result.Where(c => c.name != BoggartName).ToList();
            }
        }

        [HarmonyPatch(typeof(PlayableCard), "Sacrifice")]
        private static class BurstOut
        {
            //Sacrificing the player's disguise reveals the boggart instead of running the sacrifice.
            [HarmonyPrefix]
            private static bool Prefix(PlayableCard __instance, ref IEnumerator __result)
            {
                // Opponent cards that carry the marker are sacrificed normally.
                if (!IsDisguise(__instance.Info) || __instance.OpponentCard)
                    return true;
                // The original Sacrifice is skipped for the disguise, and Reveal's steps take its
                // place.
                __result = Reveal(__instance);
                return false;
            }
        }

        //The revealed boggart stays on the board, so a sacrifice that counts on the disguise's slot only
        //makes room if some other slot is free or freed.
        [HarmonyPatch(typeof(BoardManager), "SacrificesCreateRoomForCard")]
        private static class StaysOnBoard
        {
            [HarmonyPostfix]
            private static void Postfix(BoardManager __instance, PlayableCard card, List<CardSlot> sacrifices, ref bool __result)
            {
                // Only results that were already true and have a disguise among the sacrifices are
                // reconsidered.
                if (!__result|| !sacrifices.Exists(s => s.Card != null && IsDisguise(s.Card.Info)))
                    return;
                // Room exists if any slot is empty, or if a chosen sacrifice slot will be vacated:
                // the card costs blood and the sacrificed card is not SacrificesStable, can be
                // sacrificed and is not a disguise. A full board whose only sacrifice is the
                // disguise gives false.
                __result = __instance.GetSlots(true).Exists(slot =>
                    slot.Card == null ||
                    card.Info.BloodCost >= 1 && sacrifices.Contains(slot) && !slot.Card.HasAbility(Ability.SacrificesStable) && slot.Card.CanBeSacrificed && !IsDisguise(slot.Card.Info));
            }
        }

        //Until the chosen draw, side deck draws hand out other cards, picked with the run's seed; at the
        //chosen draw (or when nothing else is left) the disguise comes out.
        [HarmonyPatch(typeof(Deck), "Draw", new Type[] { typeof(CardInfo) })]
        private static class FirstHide
        {
            [HarmonyPrefix]
            private static void Prefix(Deck __instance, ref CardInfo specificCard)
            {
                // Acts only on random draws from the 3D side deck while a hide is pending;
                // specific draws and other decks pass through.
                if (!firstHide || specificCard != null || !(Singleton<CardDrawPiles>.Instance is CardDrawPiles3D piles) || piles.SideDeck != __instance)
                    return;
                // Counted before the choice, so the first draw is 1, the lowest value hideAt can
                // take.
                sideDraws++;
                CardInfo disguise = __instance.Cards.Find(IsDisguise);
                // If the disguise has left the side deck some other way, the pending hide is
                // dropped.
                if (disguise == null)
                {
                    firstHide = false;
                    return;
                }
                List<CardInfo> others = __instance.Cards.FindAll(c => c != disguise);
                // With hideAt 3, draws 1 and 2 take seeded other cards and draw 3 takes the
                // disguise; a side deck that holds only the disguise gives it up at once.
                if (sideDraws >= hideAt || others.Count == 0)
                {
                    specificCard = disguise;
                    firstHide = false;
                }
                else
                {
                    // The seed shifts by 31 per draw, so each draw uses its own value, and the
                    // same run seed with the same deck repeats the same picks.
                    specificCard = others[SeededRandom.Range(0, others.Count, SaveManager.SaveFile.GetCurrentRandomSeed() + sideDraws * 31)];
                }
            }
        }

        /// <summary>
        /// Adds Bonus to the passive attack total; Bonus is 0 for any card that does not share.
        /// </summary>
        [HarmonyPatch(typeof(PlayableCard), "GetPassiveAttackBuffs")]
        private static class ShareAttack
        {
            [HarmonyPostfix]
            private static void Postfix(PlayableCard __instance, ref int __result) => __result += Bonus(__instance, true);
        }

        /// <summary>
        /// Adds the boggart's health gain to sharing squirrels in the same way.
        /// </summary>
        [HarmonyPatch(typeof(PlayableCard), "GetPassiveHealthBuffs")]
        private static class ShareHealth
        {
            [HarmonyPostfix]
            private static void Postfix(PlayableCard __instance, ref int __result) => __result += Bonus(__instance, false);
        }

        /// <summary>
        /// Deck views and card selection both receive the list from Without, so the boggart never
        /// appears in them.
        /// </summary>
        [HarmonyPatch(typeof(SelectableCardArray), "DisplayUntilCancelled")]
        private static class HideFromDeckView
        {
            [HarmonyPrefix]
            private static void Prefix(ref List<CardInfo> cards) => cards = Without(cards);
        }

        [HarmonyPatch(typeof(SelectableCardArray), "SelectCardFrom")]
        private static class HideFromSelection
        {
            [HarmonyPrefix]
            private static void Prefix(ref List<CardInfo> cards) => cards = Without(cards);
        }

        //In deck trials, the boggart's place goes to another card from the deck that was not drawn,
        //picked with the run's seed; with none left, the trial comes up one short.
        [HarmonyPatch(typeof(DeckTrialSequencer), "ChooseCardsFromDeck")]
        private static class HideFromTrials
        {
            [HarmonyPostfix]
            private static void Postfix(List<CardInfo> __result)
            {
                // Only the first boggart in the trial is replaced.
                int at = __result.FindIndex(c => c.name == BoggartName);
                if (at < 0)
                    return;
                List<CardInfo> drawn = __result;
                // Candidates come from the run's deck list, leaving out the boggart, every card
                // already chosen for the trial and cards carrying special ability 25.
                List<CardInfo> free = RunState.DeckList.FindAll(c => c.name != BoggartName && !drawn.Contains(c) && !c.SpecialAbilities.Contains((SpecialTriggeredAbility)25));
                if (free.Count > 0)
                    __result[at] = free[SeededRandom.Range(0, free.Count, SaveManager.SaveFile.GetCurrentRandomSeed())];
                else
                    __result.RemoveAt(at);
            }
        }

        internal static IEnumerator Reveal(PlayableCard card)
        {
            // Plays the sacrifice's visible steps by hand (stat, sound, markers, particles and the
            // Die trigger) but leaves the card on the board.
            AscensionStatsData.TryIncrementStat(AscensionStat.Type.TimesCrumbled);
            card.Anim.PlaySacrificeSound();
            card.Anim.SetSacrificeHoverMarkerShown(false);
            card.Anim.SetMarkedForSacrifice(false);
            card.Anim.PlaySacrificeParticles();
            // Die handlers on the disguise fire here, before it changes form.
            if (card.TriggerHandler.RespondsToTrigger(Trigger.Die, true, null))
                yield return card.TriggerHandler.OnTrigger(Trigger.Die, true, null);
            yield return new WaitForSeconds(0.2f);
            AudioController.Instance.PlaySound2D("Boggart");
            // Transforms in place, so the boggart keeps the disguise's slot;
            // ClearAppearanceBehaviours is passed in to drop the disguise's appearance behaviours.
            yield return card.TransformIntoCard(Real(), null, card.ClearAppearanceBehaviours);
            yield return ApplyTotems(card);
        }
    }

    //Krampus appears on Krampusnacht (the 5th of December), or all year if configured.
    internal static class KrampusSecret
    {
        internal const string KrampusName = "FTN_Krampus";

        /// <summary>
        /// Both config values are read on every access; with EnableKrampus off the result is false
        /// whatever KrampusAllYear says, and the date check uses local time.
        /// </summary>
        internal static bool Krampusnacht => FTNConfig.EnableKrampus.Value &&
            (FTNConfig.KrampusAllYear.Value || (DateTime.Now.Month == 12 && DateTime.Now.Day == 5));
    }
}
