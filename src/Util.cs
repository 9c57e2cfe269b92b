/*
 * Small helpers the sigils and cards share: card properties, cards by name, sounds, sigils found
 * by name, and the fire, lightning and return-to-hand moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    internal static class Util
    {
        // A card's extended property, or null when the card or the property is missing.
        internal static string Prop(CardInfo info, string key)
        {
            return info == null ? null : info.GetExtendedProperty(key);
        }

        // A fresh copy of the named card, or null for an empty or unknown name.
        internal static CardInfo GetCard(string name)
        {
            return string.IsNullOrEmpty(name) ? null : CardLoader.GetCardByName(name);
        }

        // Cards from a comma-separated list of names; unknown names are skipped.
        internal static List<CardInfo> CardsFromNames(string names)
        {
            return (names ?? "").Split(',').Select(n => GetCard(n.Trim())).Where(c => c != null).ToList();
        }

        // Plays the named sound; a card may name another sound under the same key.
        internal static void PlaySound(CardInfo info, string sound)
        {
            string name = Prop(info, sound) ?? sound;
            AudioController.Instance.PlaySound2D(Path.GetFileNameWithoutExtension(name));
        }

        // A sigil of the sigils mod by its rulebook name, if that mod registered it.
        internal static bool TryFindAbility(string rulebookName, out Ability ability)
        {
            ability = CardTools.Sigil(rulebookName);
            Ability found = ability;
            return AbilityManager.AllAbilities.Exists(a => a.Id == found);
        }

        // Sets a living card on fire: it gains Burning unless it burns already.
        internal static IEnumerator Ignite(PlayableCard card)
        {
            if (card == null || card.Dead || !TryFindAbility("Burning", out Ability burning) || card.HasAbility(burning))
                yield break;
            card.AddTemporaryMod(new CardModificationInfo(burning));
            card.Anim.PlayTransformAnimation();
            yield return new WaitForSeconds(0.1f);
        }

        // The flash of a lightning strike from one card to another.
        internal static IEnumerator Bolt(PlayableCard from, PlayableCard to)
        {
            if (from == null || to == null)
                yield break;
            from.Anim.LightNegationEffect();
            to.Anim.StrongNegationEffect();
            yield return new WaitForSeconds(0.15f);
        }

        // Takes a card off the board into its owner's hand, then runs what follows, if anything.
        internal static IEnumerator ReturnToHand(PlayableCard card, Func<IEnumerator> then)
        {
            CardInfo info = card.Info;
            card.ExitBoard(0.3f, Vector3.zero);
            yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(info);
            if (then != null)
                yield return then();
        }
    }
}
