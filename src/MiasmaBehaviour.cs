/*
 * Registers the Miasma special ability and provides Has, which MiasmaPatch uses to find cards that
 * carry it.
 */
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;

namespace FTN;

public class MiasmaBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "Miasma", typeof(MiasmaBehaviour)).Id;
    }

    internal static bool Has(PlayableCard card) => card.Info != null && card.Info.SpecialAbilities.Contains(ability);
}
