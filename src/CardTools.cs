/*
 * Shared helpers for the card classes. New creates a card with the "FTN" prefix in the Nature
 * temple, and Art loads embedded textures as point-filtered portraits. The remaining methods turn
 * names into enum values through GuidManager, keyed either by the NevernamedsSigils plugin GUID or by
 * "FTN".
 */
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Guid;
using UnityEngine;

namespace FTN
{
    internal static class CardTools
    {
        private const string NevernamedsSigilsGuid = "nevernamed.inscryption.sigils";

        internal static CardInfo New(string name, string displayedName, int attack, int health, string description = null)
        {
            // Every card made here gets "FTN" as its mod prefix and the Nature temple.
            CardInfo newCard = CardManager.New("FTN", name, displayedName, attack, health, description);
            newCard.SetCardTemple(CardTemple.Nature);
            return newCard;
        }

        internal static void Art(CardInfo card, string portrait, string emission = null)
        {
            // Point filtering samples the nearest texel instead of blending neighbours, which
            // keeps pixel art sharp.
            card.SetPortrait(Embedded.Texture(portrait), FilterMode.Point);
            if (emission != null)
            {
                card.SetEmissivePortrait(Embedded.Texture(emission), FilterMode.Point);
            }
        }

        /// <summary>
        /// GuidManager maps a plugin GUID and a name to an enum value, so a sigil from the
        /// NevernamedsSigils plugin is referenced by its rulebook name rather than by a number.
        /// </summary>
        internal static Ability Sigil(string rulebookName)
        {
            return GuidManager.GetEnumValue<Ability>(NevernamedsSigilsGuid, rulebookName);
        }

        internal static Tribe NevernamedsTribe(string name)
        {
            return GuidManager.GetEnumValue<Tribe>(NevernamedsSigilsGuid, name);
        }

        internal static SpecialTriggeredAbility NevernamedsSpecial(string name)
        {
            return GuidManager.GetEnumValue<SpecialTriggeredAbility>(NevernamedsSigilsGuid, name);
        }

        internal static SpecialStatIcon NevernamedsStatIcon(string name)
        {
            return GuidManager.GetEnumValue<SpecialStatIcon>(NevernamedsSigilsGuid, name);
        }

        internal static CardAppearanceBehaviour.Appearance NevernamedsAppearance(string name)
        {
            return GuidManager.GetEnumValue<CardAppearanceBehaviour.Appearance>(NevernamedsSigilsGuid, name);
        }

        /// <summary>
        /// The same lookup, keyed by "FTN", the prefix New uses.
        /// </summary>
        internal static SpecialTriggeredAbility Special(string name)
        {
            return GuidManager.GetEnumValue<SpecialTriggeredAbility>("FTN", name);
        }
    }
}
