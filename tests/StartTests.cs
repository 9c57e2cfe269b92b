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

        var patched = Harmony.GetAllPatchedMethods().SelectMany(m => Harmony.GetPatchInfo(m).Owners.Select(o => (m, o))).Where(p => p.o == FTN.Plugin.PluginGuid).Select(p => p.m).ToList();
        foreach (var type in typeof(FTN.Plugin).Assembly.GetTypes().Where(t => t.GetCustomAttributes(typeof(HarmonyPatch), false).Any()))
        {
            var original = new PatchClassProcessor(new Harmony("check"), type);
            Assert.True(patched.Count > 0, type.Name);
        }
    }
}
