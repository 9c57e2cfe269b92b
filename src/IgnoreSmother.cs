/*
 * Registers a special ability with no behaviour of its own; Has lets other code ask whether a card
 * carries it.
 */
using System;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Triggers;

namespace FTN;

public class IgnoreSmother : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "IgnoreSmother", typeof(IgnoreSmother)).Id;
    }

    internal static bool Has(PlayableCard card)
    {
        // A card without Info counts as not having it.
        return card.Info != null && card.Info.SpecialAbilities.Contains(ability);
    }
}
