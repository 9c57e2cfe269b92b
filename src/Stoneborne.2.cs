using System.Collections;
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class StoneborneBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    private const string VariantPrefix = "StoneborneFrom";
    internal const string RefusalLine = "{0} is flesh. That creature will take only stone.";
    internal const string NeedStoneLine = "That creature demands stone. Only terrain can pay its price.";
    /// <summary>
    /// Static state shared by every Stoneborne card. It holds the most recent player terrain
    /// sacrifice and the last time a line was spoken.
    /// </summary>
    private static string lastTerrain;
    private static float lastTime;
    /// <summary>
    /// Starting at -100 ensures the first line is never throttled.
    /// </summary>
    private static float lastSpoken = -100f;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "Stoneborne", typeof(StoneborneBehaviour)).Id;
    }

    internal static bool IsStoneborne(PlayableCard card)
    {
        return card != null && card.Info != null && card.Info.SpecialAbilities.Contains(ability);
    }

    internal static void RecordSacrifice(string terrainCardName)
    {
        lastTerrain = terrainCardName;
        lastTime = Time.time;
    }

    /// <summary>
    /// Throttles hints to one every 4 seconds. Each hint stays on screen for 3 seconds.
    /// </summary>
    internal static void Say(string line)
    {
        if (Time.time - lastSpoken < 4f)
            return;
        lastSpoken = Time.time;

        TextDisplayer display = Singleton<TextDisplayer>.Instance;
        display.StartCoroutine(display.ShowThenClear(line, 3f));
    }

    public override bool RespondsToResolveOnBoard() => PlayableCard != null;

    public override IEnumerator OnResolveOnBoard()
    {
        // The recorded sacrifice is read and cleared in one step, so it transforms at most one
        // card. It only counts if it happened within the last 20 seconds.
        string terrain = lastTerrain;
        bool recent = Time.time - lastTime < 20f;
        lastTerrain = null;

        if (!recent || string.IsNullOrEmpty(terrain))
            yield break;

        // Looks up the variant from the card property "StoneborneFrom" plus the terrain card's
        // name. For example, a sacrificed card named X uses StoneborneFromX. If that property is
        // missing, the card stays as it is.
        string variant = Util.Prop(PlayableCard.Info, VariantPrefix + terrain);
        if (string.IsNullOrEmpty(variant))
            yield break;

        yield return new WaitForSeconds(0.3f);
        yield return PlayableCard.TransformIntoCard(CardLoader.GetCardByName(variant));
    }
}

[HarmonyPatch(typeof(PlayableCard), "CanBeSacrificed", MethodType.Getter)]
internal static class StoneborneSacrificePatch
{
    [HarmonyPostfix]
    private static void Postfix(PlayableCard __instance, ref bool __result)
    {
        BoardManager board = Singleton<BoardManager>.Instance;
        if (board == null || !StoneborneBehaviour.IsStoneborne(board.CurrentSacrificeDemandingCard))
            return;

        // While a Stoneborne card is asking for sacrifices, only face-up terrain can be
        // sacrificed. This applies on both sides, because OpponentCard is not checked here.
        __result = !__instance.FaceDown && __instance.Info.HasTrait(Trait.Terrain);
    }
}

[HarmonyPatch(typeof(HintsHandler), "OnNonsacrificableCardClicked")]
internal static class StoneborneRefusalPatch
{
    [HarmonyPrefix]
    private static bool Prefix(PlayableCard card)
    {
        BoardManager board = Singleton<BoardManager>.Instance;
        if (board == null || !StoneborneBehaviour.IsStoneborne(board.CurrentSacrificeDemandingCard))
            return true;
        if (card.Info.HasTrait(Trait.Terrain))
            return true;

        StoneborneBehaviour.Say(string.Format(StoneborneBehaviour.RefusalLine, card.Info.DisplayedNameLocalized));
        return false;
    }
}

[HarmonyPatch(typeof(HintsHandler), "OnNonplayableCardClicked")]
internal static class StoneborneNeedsStonePatch
{
    [HarmonyPrefix]
    private static bool Prefix(PlayableCard card)
    {
        if (!StoneborneBehaviour.IsStoneborne(card))
            return true;

        BoardManager board = Singleton<BoardManager>.Instance;
        ResourcesManager resources = Singleton<ResourcesManager>.Instance;
        if (board == null || resources == null)
            return true;

        // Falls back to the default hint when the card is short on bones or energy, since then
        // terrain is not the reason it can't be played.
        if (card.Info.BonesCost > resources.PlayerBones || card.EnergyCost > resources.PlayerEnergy)
            return true;

        // Each face-up terrain card on the player's side pays one blood. For example, BloodCost 2
        // needs two of them.
        int terrain = board.CardsOnBoard.Count(c => c != null && !c.OpponentCard && !c.FaceDown && c.Info.HasTrait(Trait.Terrain));
        if (terrain >= card.Info.BloodCost)
            return true;

        StoneborneBehaviour.Say(StoneborneBehaviour.NeedStoneLine);
        return false;
    }
}

[HarmonyPatch(typeof(PlayableCard), "CanPlay")]
internal static class StonebornePlayPatch
{
    [HarmonyPostfix]
    private static void Postfix(PlayableCard __instance, ref bool __result)
    {
        if (!StoneborneBehaviour.IsStoneborne(__instance))
            return;

        BoardManager board = Singleton<BoardManager>.Instance;
        ResourcesManager resources = Singleton<ResourcesManager>.Instance;
        if (board == null || resources == null)
            return;

        int terrain = board.CardsOnBoard.Count(c => c != null && !c.OpponentCard && !c.FaceDown && c.Info.HasTrait(Trait.Terrain));
        // Replaces the normal playability check. Blood is paid only by counting terrain, while
        // bones and energy are still checked.
        __result = terrain >= __instance.Info.BloodCost &&
                   __instance.Info.BonesCost <= resources.PlayerBones &&
                   __instance.EnergyCost <= resources.PlayerEnergy;
    }
}

[HarmonyPatch(typeof(PlayableCard), "Die")]
internal static class TerrainSacrificeRecorder
{
    [HarmonyPrefix]
    private static void Prefix(PlayableCard __instance, bool wasSacrifice)
    {
        // Runs before the death resolves, so the terrain's name is recorded before the Stoneborne
        // card resolves on the board.
        if (wasSacrifice && !__instance.OpponentCard && __instance.Info.HasTrait(Trait.Terrain))
            StoneborneBehaviour.RecordSacrifice(__instance.Info.name);
    }
}
