/*
 * Checks that starting the mod registers its cards, sets their rarity from the config file,
 * carries an old config layout over, and builds the card pack only when the pack manager plugin is
 * loaded. Game.Start forces Game's static constructor to run every plugin's Awake and Start once.
 * After that, all tests share CardManager, PackManager and the config file on disk. Tests that
 * change that shared state put it back in finally blocks, and tests in the assembly run one at a
 * time.
 */
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using DiskCardGame;
using Infiniscryption.PackManagement;
using InscryptionAPI.Card;
using Xunit;

public class CardListTests
{
    /// <summary>
    /// Lets the Replace and Contains calls match config lines whatever their letter case.
    /// </summary>
    const System.StringComparison Ci = System.StringComparison.OrdinalIgnoreCase;
    /// <summary>
    /// Holds space-separated card suffixes. Each one is checked below as "FTN_" plus the name.
    /// </summary>
    const string Names = "BlackShuck Boggart Buer Byakko Carbuncle CauldronBeast Cheshire CheshireGrin Chimera DeepOne DustBunny Egg FearDorcha Firedrake Friend Gargoyle GargoyleGold Gaze GiantSpaceClam Gryla Harpie Haze Karkas Kobold Krampus Lycan Machination Mahamba MariLwyd Miasma Minotaur Mycoshroom NorthernLights OldDebt QuestingBeast Raiju Raze RearmingTrap Shoggoth SixHorns StalkingHorse Teumessian TotemPole Tree Umibozu VoidPearl Wall Werepup Wickerthings";

    [Fact]
    public void StartRegistersEveryCardAsItsClassSetsIt()
    {
        Game.Start();
        // ToDictionary throws on a repeated key, so two registered cards with the same name also
        // fail this test.
        var cards = CardManager.AllCardsCopy.ToDictionary(c => c.name);
        // The message argument n names whichever card is missing.
        Assert.All(Names.Split(' '), n => Assert.True(cards.ContainsKey("FTN_" + n), n));

        CardInfo carbuncle = cards["FTN_Carbuncle"];
        // The tuple compares attack, health and blood cost in one assertion: Carbuncle is 0
        // attack, 2 health, 2 blood.
        Assert.Equal((0, 2, 2), (carbuncle.Attack, carbuncle.Health, carbuncle.BloodCost));
        Assert.Equal(new[] { Tribe.Reptile }, carbuncle.tribes);
        Assert.Equal(new[] { CardMetaCategory.Rare }, carbuncle.metaCategories);
        Assert.Equal(new[] { FTN.GoodFortune.ability }, carbuncle.SpecialAbilities);
        Assert.Contains(CardAppearanceBehaviour.Appearance.MergeableCard, carbuncle.appearanceBehaviour);
        Assert.NotNull(carbuncle.portraitTex);
        // Old Debt is registered, but with no meta category it joins no pool picked by category.
        Assert.Empty(cards["FTN_OldDebt"].metaCategories);
    }

    [Fact]
    public void ConfigFileTogglesDecideWhichCardsReachTheLists()
    {
        Game.Start();
        ConfigFile config = Game.Plugin.Config;
        // The file is read only after this sync, so the saved text below is the baseline that the
        // finally block writes back.
        CardManager.SyncCardList();
        string saved = File.ReadAllText(config.ConfigFilePath);
        Assert.Contains("Raiju = true", saved, System.StringComparison.OrdinalIgnoreCase);
        try
        {
            // Flips two toggles in the file text: Raiju turned off and Krampus made available all
            // year.
            File.WriteAllText(config.ConfigFilePath, saved.Replace("Raiju = true", "Raiju = false", Ci).Replace("KrampusAllYear = false", "KrampusAllYear = true", Ci));
            config.Reload();
            // No SyncCardList runs between Reload and this read, so the card list has to follow
            // the reload by itself.
            var cards = CardManager.AllCardsCopy.ToDictionary(c => c.name);
            Assert.Empty(cards["FTN_Raiju"].metaCategories);
            Assert.Equal(new[] { CardMetaCategory.Rare }, cards["FTN_Krampus"].metaCategories);
            // Carbuncle's toggle was not touched and acts as the control.
            Assert.Equal(new[] { CardMetaCategory.Rare }, cards["FTN_Carbuncle"].metaCategories);
        }
        finally
        {
            // Writes the original text back and reloads, so later tests see the defaults again.
            // The asserts after the block check that the reversal took effect.
            File.WriteAllText(config.ConfigFilePath, saved);
            config.Reload();
        }
        // Single also proves that the reload left exactly one Raiju in the list.
        Assert.Contains(CardMetaCategory.Rare, CardManager.AllCardsCopy.Single(c => c.name == "FTN_Raiju").metaCategories);
        Assert.Empty(CardManager.AllCardsCopy.Single(c => c.name == "FTN_Krampus").metaCategories);
    }

    [Fact]
    public void OldSectionValueIsCarriedOverAndTheOldSectionForgotten()
    {
        Game.Start();
        // Paths.ConfigPath is the per-run temp folder set by Game's static constructor, so this
        // file cannot collide with a real config.
        string path = Path.Combine(Paths.ConfigPath, "old.cfg");
        // Writes a value under the old [Secrets] section, which Init is expected to move into its
        // current section.
        File.WriteAllText(path, "[Secrets]\nEnableFriend = false\n");
        try
        {
            // Init reads the old value and rewrites the file. The finally block points FTNConfig
            // back at the plugin's own config.
            FTN.FTNConfig.Init(new ConfigFile(path, true));
            Assert.False(FTN.FTNConfig.EnableFriend.Value);
            string text = File.ReadAllText(path);
            Assert.DoesNotContain("[Secrets]", text);
            Assert.Contains("EnableFriend = false", text, Ci);
        }
        finally { FTN.FTNConfig.Init(Game.Plugin.Config); }
    }

    [Fact]
    public void StartBuildsThePackOnlyWithThePackManagerPresent()
    {
        Game.Start();
        // The mod registers its pack under the key "FTN".
        PackInfo pack = PackManager.AllPacks["FTN"];
        Assert.Equal("Neverwhere Pack", pack.Title);
        Assert.StartsWith("An eclectic pack", pack.Description);
        Assert.NotNull(pack.PackArt);
        Assert.Equal(new[] { PackInfo.PackMetacategory.LeshyPack }, pack.ValidFor);

        // Keeps the plugin entry so it can be put back after the absence is simulated.
        var manager = BepInEx.Bootstrap.Chainloader.PluginInfos["zorro.inscryption.infiniscryption.packmanager"];
        // Removing the pack manager's plugin entry makes InitPack behave as if that plugin were
        // not installed.
        BepInEx.Bootstrap.Chainloader.PluginInfos.Remove("zorro.inscryption.infiniscryption.packmanager");
        // The existing pack is removed so the check below shows that InitPack did not add it back.
        PackManager.AllPacks.Remove("FTN");
        try
        {
            FTN.Cards.InitPack();
            Assert.False(PackManager.AllPacks.ContainsKey("FTN"));
            // Registering the cards does not depend on the pack manager.
            Assert.Contains(CardManager.AllCardsCopy, c => c.name == "FTN_Carbuncle");
        }
        finally
        {
            // Puts back both the plugin entry and the pack, so later tests still find them.
            BepInEx.Bootstrap.Chainloader.PluginInfos["zorro.inscryption.infiniscryption.packmanager"] = manager;
            PackManager.AllPacks["FTN"] = pack;
        }
    }
}
