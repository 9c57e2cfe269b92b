/*
 * Polls on every managed update until the card's Snare behaviour holds a swallowed card. It then
 * gives this card, once, a temporary mod worth that card's attack and remaining health. Snare's
 * private fields storedCard, storedTempMods and storedDamage are read by reflection. The fed flag
 * stops later updates from repeating the gain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers.Extensions;
using UnityEngine;

namespace FTN
{
    // The Glutton's price, paid in full: once its Snare holds a card, it gains that card's
    // attack and remaining health, modifications included.
    public class FullBelly : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        private static FieldInfo storedCard;
        private static FieldInfo storedTempMods;
        private static FieldInfo storedDamage;

        private AbilityBehaviour snare;
        private bool fed;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "FullBelly", typeof(FullBelly)).Id;
        }

        public override void ManagedUpdate()
        {
            if (fed || PlayableCard == null || !PlayableCard.OnBoard)
            {
                return;
            }

            if (snare == null)
            {
                if (!Util.TryFindAbility("Snare", out Ability snareAbility))
                {
                    return;
                }
                snare = Array.Find(PlayableCard.GetComponents<AbilityBehaviour>(), behaviour => behaviour.Ability == snareAbility);
                if (snare == null)
                {
                    return;
                }
            }

            // The FieldInfos are static, so they are fetched again whenever a Snare of a different
            // type turns up.
            if (storedCard == null || storedCard.DeclaringType != snare.GetType())
            {
                storedCard = AccessTools.Field(snare.GetType(), "storedCard");
                storedTempMods = AccessTools.Field(snare.GetType(), "storedTempMods");
                storedDamage = AccessTools.Field(snare.GetType(), "storedDamage");
            }
            CardInfo swallowed = (CardInfo)storedCard.GetValue(snare);
            // Nothing has been swallowed yet; the next update tries again.
            if (swallowed == null)
            {
                return;
            }
            fed = true;
            List<CardModificationInfo> mods = (List<CardModificationInfo>)storedTempMods.GetValue(snare);
            int damage = (int)storedDamage.GetValue(snare);
            int attack = swallowed.Attack;
            // storedDamage holds the damage the swallowed card had taken, so worth is
            // its base health minus that damage. For example, a 2/3 that took 1 damage and carries
            // a +1/+1 mod gives attack 3 and worth 3.
            int worth = swallowed.Health - damage;
            foreach (CardModificationInfo mod in mods)
            {
                attack += mod.attackAdjustment;
                worth += mod.healthAdjustment;
            }
            // Negative totals are raised to zero, so the gain cannot lower this card's stats.
            PlayableCard.AddTemporaryMod(new CardModificationInfo(Mathf.Max(0, attack), Mathf.Max(0, worth)));
            Card.Anim.StrongNegationEffect();
        }
    }
}
