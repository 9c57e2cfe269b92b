/*
 * Checks that Game.Start registers a known ability, a known special trigger and a known card, and
 * that every Harmony patch class is applied. It collects the declaring types of all patches owned
 * by the plugin's GUID and requires each HarmonyPatch-attributed class in the plugin assembly to
 * appear among them.
 */
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartRegistersAbilitiesAndCardsAndAppliesEveryPatchClass()
    {
        Game.Start();
        Assert.Contains(AbilityManager.AllAbilities, a => a.Info.rulebookName == "Dark Dependent");
        Assert.Contains(SpecialTriggeredAbilityManager.AllSpecialTriggers, a => a.AbilityName == "GoodFortune");
        Assert.Contains(CardManager.AllCardsCopy, c => c.name == "FTN_Carbuncle");

        var applied = Harmony.GetAllPatchedMethods().Select(Harmony.GetPatchInfo)
            .SelectMany(i => i.Prefixes.Concat(i.Postfixes).Concat(i.Transpilers).Concat(i.Finalizers))
            .Where(p => p.owner == FTN.Plugin.PluginGuid).Select(p => p.PatchMethod.DeclaringType).ToHashSet();
        // A class is skipped when its Prepare method returns false; Prepare is called with no
        // arguments or with one null argument, depending on its parameter count.
        var patchClasses = typeof(FTN.Plugin).Assembly.GetTypes().Where(t => t.GetCustomAttributes(typeof(HarmonyPatch), false).Any()
            && (AccessTools.Method(t, "Prepare") is not { } prepare || (bool)prepare.Invoke(null, prepare.GetParameters().Length == 0 ? null : new object[] { null })));
        Assert.All(patchClasses, t => Assert.Contains(t, applied));
    }
}
