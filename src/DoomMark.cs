/*
 * Marks a card to die sooner. Stamp is called after the behaviour is attached. It adds a random
 * paw decal and plays a sound. If the Doomed ability is found, it also sets a countdown length
 * through an extended property, adds Doomed as a temporary mod and swaps its icon. OnDestroy
 * removes the decal and restores the property.
 */
using System.Collections.Generic;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers.Extensions;
using UnityEngine;

namespace FTN
{
    // The Hound's mark. A paw print is stamped onto the card's info as a decal, and the card
    // is given Doomed with a shortened countdown; both are undone when the mark goes.
    public class DoomMark : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        private const string DurationKey = "CustomDoomedDuration";
        private const int Duration = 2;

        /// <summary>
        /// Loaded on the first Stamp and then shared by every mark.
        /// </summary>
        private static Texture2D[] paws;
        private CardInfo stampedInfo;
        private Texture2D paw;
        /// <summary>
        /// Holds the property's value from before stamping. Null means it was unset, so OnDestroy
        /// removes the key instead of writing the old value back.
        /// </summary>
        private string previousDuration;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "DoomMark", typeof(DoomMark)).Id;
        }

        public void Stamp()
        {
            if (paws == null)
            {
                paws = new[] { Embedded.Texture("ShuckMark01.png"), Embedded.Texture("ShuckMark02.png"), Embedded.Texture("ShuckMark03.png") };
            }
            stampedInfo = Card.Info;
            // Random.Range with ints excludes its upper bound, so this picks index 0, 1 or 2.
            paw = paws[Random.Range(0, paws.Length)];
            stampedInfo.TempDecals.Add(paw);
            AudioController.Instance.PlaySound2D("ShuckOmen", MixerGroup.None, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.None), null, null, null, false);

            // The mark mirrors vanilla Doomed but counts from two instead of three, and its
            // icon is overridden with the matching countdown sprite.
            if (Util.TryFindAbility("Doomed", out Ability doomed))
            {
                previousDuration = stampedInfo.GetExtendedProperty(DurationKey);
                stampedInfo.SetExtendedProperty(DurationKey, Duration);
                PlayableCard.AddTemporaryMod(new CardModificationInfo(doomed));
                AbilityManager.FullAbility full = AbilityManager.AllAbilities.Find(a => a.Id == doomed);
                // The icons come from a static countDownIcons dictionary on Doomed's behaviour
                // type, keyed by count, so icons[Duration] is the icon for a count of two.
                Dictionary<int, Texture> icons = (Dictionary<int, Texture>)AccessTools.Field(full.AbilityBehavior, "countDownIcons").GetValue(null);
                Card.RenderInfo.OverrideAbilityIcon(doomed, icons[Duration]);
            }
            Card.RenderCard();
            Card.Anim.StrongNegationEffect();
        }

        private void OnDestroy()
        {
            // Null when Stamp never ran, so there is nothing to undo.
            if (stampedInfo == null)
            {
                return;
            }
            stampedInfo.TempDecals.Remove(paw);
            if (previousDuration == null)
            {
                CardManager.GetCardExtensionTable(stampedInfo).Remove(DurationKey);
            }
            else
            {
                stampedInfo.SetExtendedProperty(DurationKey, previousDuration);
            }
        }
    }
}
