/*
 * Turns a failed deck trial into a pass when any offered card is FTN_Carbuncle, then calls Chime
 * once and Light on each Carbuncle card.
 */
using HarmonyLib;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using InscryptionAPI.Card;
using InscryptionAPI.Triggers;
using InscryptionAPI.Encounters;
using InscryptionAPI.Helpers.Extensions;

namespace FTN;

[HarmonyPatch(typeof(DeckTrialSequencer), "TrialIsPassed")]
internal static class GoodFortune_Trial
{
    [HarmonyPostfix]
    static void Postfix(ref bool __result, List<CardInfo> cardInfos, List<SelectableCard> cards)
    {
        // Trials that already pass are left untouched, so these effects fire only when the
        // Carbuncle changed the outcome.
        if (__result || !cardInfos.Exists((CardInfo c) => c.name == "FTN_Carbuncle"))
            return;
        __result = true;
        GoodFortune.Chime();
        foreach (SelectableCard stone in cards.FindAll((SelectableCard c) => c.Info.name == "FTN_Carbuncle"))
            GoodFortune.Light(stone, true);
    }
}
