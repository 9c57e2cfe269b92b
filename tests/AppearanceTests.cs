/*
 * xUnit tests for the FTN cards' custom looks: emission glows, a disguised name, custom cardbacks,
 * stitch decals, carved totem portraits, a live name effect, a cost texture, floating absorbed
 * sigils and held particle effects. Each test first calls Game.Battle() and then spawns cards by
 * their registered names. It checks the result through RenderInfo, StatsLayer or the cards'
 * components. Behaviours that depend on time or input are stepped by hand: a test sets Time.time
 * or the static input lists, calls ManagedUpdate or LateUpdate directly, and then puts the shared
 * state back. ClearAppearanceBehaviours is used to check that a look is undone.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using TMPro;
using UnityEngine;
using Xunit;

public class AppearanceTests
{
    /// <summary>
    /// Looks a card up by its registered name and spawns a playable card from it.
    /// </summary>
    static PlayableCard Spawn(string name) => PlayableCard.Spawn(CardLoader.GetCardByName(name));

    [Fact]
    public void EmissionAppearancesLightThePortraitInTheirColourAndResetToSeafoam()
    {
        Game.Battle();
        PlayableCard krampus = Spawn("FTN_Krampus"), shoggoth = Spawn("FTN_Shoggoth"), boggart = Spawn("FTN_Boggart");
        Assert.True(krampus.RenderInfo.forceEmissivePortrait);
        Assert.Equal(GameColors.Instance.yellow, krampus.StatsLayer.EmissionColor);
        Assert.Equal(FTN.LimeEmission.Glow(), boggart.StatsLayer.EmissionColor);
        Assert.Null(boggart.RenderInfo.nameOverride);
        // At time 3 the update samples the shoggoth colour away from its start, so the NotEqual
        // check relies on Colour(3) differing from Colour(0).
        Time.time = 3f;
        shoggoth.GetComponent<FTN.ShoggothEmission>().ManagedUpdate();
        Assert.Equal(FTN.ShoggothEmission.Colour(3f), shoggoth.StatsLayer.EmissionColor);
        Assert.NotEqual(FTN.ShoggothEmission.Colour(0f), shoggoth.StatsLayer.EmissionColor);
        // Time.time is a shared static, so it goes back to 0 before the later assertions and
        // tests.
        Time.time = 0f;

        // Clearing must undo both the forced emissive portrait and the colour, falling back to the
        // seafoam glow.
        krampus.ClearAppearanceBehaviours();
        Assert.False(krampus.RenderInfo.forceEmissivePortrait);
        Assert.Equal(GameColors.Instance.glowSeafoam, krampus.StatsLayer.EmissionColor);
    }

    [Fact]
    public void BoggartOutsideBattleShowsItsDisguiseWithAQuestionMark()
    {
        Game.Battle();
        // Registers a minimal Squirrel only if none exists, so the boggart's disguise has a card
        // to copy; the name, base info and health of 1 checked below come from it.
        if (CardLoader.GetCardByName("Squirrel") == null)
            CardLoader.AllData.Add(new CardInfo { name = "Squirrel", displayedName = "Squirrel", baseHealth = 1, tribes = { Tribe.Squirrel } });
        // A SelectableCard rather than a PlayableCard shows the boggart here, and it should show
        // the disguise's name with a question mark appended.
        var shown = new GameObject("Shown").AddComponent<SelectableCard>();
        shown.SetInfo(CardLoader.GetCardByName("FTN_Boggart"));
        Assert.Equal("Squirrel?", shown.RenderInfo.nameOverride);
        Assert.Equal("Squirrel", shown.RenderInfo.baseInfo.name);
        Assert.Equal(1, shown.RenderInfo.health);
        shown.ClearAppearanceBehaviours();
        Assert.Null(shown.RenderInfo.nameOverride);
    }

    [Fact]
    public void FriendIsWhiteOnItsOwnCardbackAndItsDisplayKeepsWhiteText()
    {
        Game.Battle();
        PlayableCard friend = Spawn("FTN_Friend");
        Assert.NotNull(friend.RenderInfo.baseTextureOverride);
        Assert.Equal(Color.white, friend.RenderInfo.nameTextColor);
        Assert.Equal(Color.white, friend.StatsLayer.EmissionColor);
        Assert.True(friend.RenderInfo.forceEmissivePortrait);

        var display = new GameObject("Display").AddComponent<CardDisplayer3D>();
        // The info carries a dark blue attack colour and health 1, yet the displayer is expected
        // to show bright blue attack and fuschia health while the friend's name stays white.
        var info = new CardRenderInfo { baseInfo = friend.Info, health = 1, attackTextColor = GameColors.Instance.darkBlue };
        display.SetTextColors(info);
        var text = Traverse.Create(display);
        Assert.Equal(Color.white, text.Field<TextMeshPro>("nameText").Value.color);
        Assert.Equal(GameColors.Instance.brightBlue, text.Field<TextMeshPro>("attackText").Value.color);
        Assert.Equal(GameColors.Instance.fuschia, text.Field<TextMeshPro>("healthText").Value.color);

        // Another card gets the default black name, so the white text is tied to the friend.
        display.SetTextColors(new CardRenderInfo { baseInfo = CardLoader.GetCardByName("FTN_Shoggoth") });
        Assert.Equal(Color.black, text.Field<TextMeshPro>("nameText").Value.color);
    }

    [Fact]
    public void FiredrakeBuerAndShoggothWearTheirOwnCardbacks()
    {
        Game.Battle();
        Assert.NotNull(Spawn("FTN_Firedrake").RenderInfo.baseTextureOverride);
        Assert.NotNull(Spawn("FTN_Buer").RenderInfo.baseTextureOverride);
        PlayableCard shoggoth = Spawn("FTN_Shoggoth");
        // Only the shoggoth gets a cardback object here; clearing its behaviours removes it, and
        // krampus has none.
        Assert.NotNull(shoggoth.cardback);
        shoggoth.ClearAppearanceBehaviours();
        Assert.Null(shoggoth.cardback);
        Assert.Null(Spawn("FTN_Krampus").cardback);
        // The returned info is pointed at a cardback file that does not exist, and spawning from
        // it must give no cardback.
        CardInfo missing = CardLoader.GetCardByName("FTN_Shoggoth");
        missing.SetExtendedProperty("CustomCardBack", "NoSuchCardback.png");
        Assert.Null(PlayableCard.Spawn(missing).cardback);
    }

    [Fact]
    public void StitchesMarkTransferVictimsRareOrCommon()
    {
        Game.Battle();
        // The rare and common stitch textures are private statics read by reflection, hence the
        // null instance.
        var field = AccessTools.Field(typeof(FTN.StitchedSigils), "rare");
        var rare = (Texture)field.GetValue(null);
        var common = (Texture)AccessTools.Field(typeof(FTN.StitchedSigils), "common").GetValue(null);
        Assert.NotNull(rare);
        List<CardInfo> cards = CardManager.AllCardsCopy;
        // The shoggoth carries the rare stitch decal exactly once and no common one.
        Assert.Single(cards.First(c => c.name == "FTN_Shoggoth").Decals, d => d == rare);
        Assert.DoesNotContain(common, cards.First(c => c.name == "FTN_Shoggoth").Decals);
        // This is a transfer victim that does not hide its stitches and has no rare background, so
        // it must carry the common decal.
        CardInfo plain = cards.FirstOrDefault(c => c.GetExtendedProperty("BannedSigilTransferVictim") != null
            && c.GetExtendedProperty("HideSigilStitches") == null && !c.appearanceBehaviour.Contains(CardAppearanceBehaviour.Appearance.RareCardBackground));
        Assert.Contains(common, plain.Decals);
        // Cards that are not transfer victims never carry the rare decal.
        Assert.All(cards.Where(c => c.GetExtendedProperty("BannedSigilTransferVictim") == null), c => Assert.DoesNotContain(rare, c.Decals));
    }

    [Fact]
    public void TotemPoleIsCarvedFromTheCollectedHeadsAndRecarvedWhenOneIsAdded()
    {
        Game.Battle();
        PlayableCard pole = Spawn("FTN_TotemPole");
        // Portrait and Icon must return the very same object for equal contents, which Assert.Same
        // checks by reference; an all-null three-slot array means no heads collected.
        Assert.Same(FTN.TotemCarvings.Portrait(new string[3]), pole.RenderInfo.portraitOverride);
        Assert.Same(FTN.TotemCarvings.Icon(null), pole.RenderInfo.overriddenAbilityIcons[FTN.TotemCarvings.Totemic]);

        // The new Canine head only shows after ManagedUpdate, called by hand; it fills the first
        // of the three slots.
        RunState.Run.totemTops.Add(Tribe.Canine);
        pole.GetComponent<FTN.TotemPoleAppearance>().ManagedUpdate();
        Assert.Same(FTN.TotemCarvings.Portrait(new[] { "Canine", null, null }), pole.RenderInfo.portraitOverride);
        Assert.Same(FTN.TotemCarvings.Icon("Canine"), pole.RenderInfo.overriddenAbilityIcons[FTN.TotemCarvings.Totemic]);
        Assert.NotSame(FTN.TotemCarvings.Portrait(new string[3]), pole.RenderInfo.portraitOverride);
    }

    [Fact]
    public void SecretTreeGlowsUntilItsEggIsTaken()
    {
        BoardManager board = Game.Battle();
        PlayableCard tree = Spawn("FTN_Tree");
        Assert.True(tree.RenderInfo.forceEmissivePortrait);
        // The tree is resolved on the first player slot before its egg is clicked.
        Game.Run(board.ResolveCardOnBoard(tree, board.playerSlots[0]));
        var egg = tree.GetComponent<FTN.EggBehindTree>();
        // A collider parented to the tree is placed under the pointer so the egg sees the tree as
        // pointed at.
        Physics.underPointer.Add(new GameObject("Bark").AddComponent<Collider>());
        Physics.underPointer[0].transform.SetParent(tree.transform, false);
        try
        {
            // The first update runs with no button down, then button 0 is pressed and two more
            // updates run; finally clears the static input and pointer lists even if an update
            // throws.
            Camera.main = new GameObject("Camera").AddComponent<Camera>();
            egg.ManagedUpdate();
            Input.buttonsDown.Add(0);
            egg.ManagedUpdate();
            egg.ManagedUpdate();
        }
        finally { Input.buttonsDown.Clear(); Physics.underPointer.Clear(); }
        // Taking the egg adds exactly one FTN_Egg to the deck and turns the glow off, and clearing
        // the behaviours afterwards leaves it off.
        Assert.Single(RunState.Run.playerDeck.Cards, c => c.name == "FTN_Egg");
        Assert.False(tree.RenderInfo.forceEmissivePortrait);
        tree.ClearAppearanceBehaviours();
        Assert.False(tree.RenderInfo.forceEmissivePortrait);
    }

    [Fact]
    public void TekeliLiWrithesItsNameplateOnLiveCardsOnly()
    {
        Game.Battle();
        // The live card gets a RenderLiveStatsLayer before PlayableCard is added, while the
        // spawned shoggoth below serves as the still card whose name must not change.
        var go = new GameObject("Live");
        go.AddComponent<RenderLiveStatsLayer>();
        PlayableCard live = go.AddComponent<PlayableCard>();
        live.SetInfo(CardLoader.GetCardByName("FTN_Shoggoth"));
        PlayableCard still = Spawn("FTN_Shoggoth");
        Assert.Null(live.RenderInfo.nameOverride);
        // Both updates run at time 100, and the time is reset straight after them.
        Time.time = 100f;
        live.GetComponent<FTN.TekeliLiName>().ManagedUpdate();
        still.GetComponent<FTN.TekeliLiName>().ManagedUpdate();
        Time.time = 0f;
        Assert.NotNull(live.RenderInfo.nameOverride);
        Assert.Null(still.RenderInfo.nameOverride);
        live.ClearAppearanceBehaviours();
        Assert.Null(live.RenderInfo.nameOverride);
    }

    [Fact]
    public void FriendsThreeBloodCostShowsItsOwnTexture()
    {
        Game.Battle();
        CardInfo friend = CardLoader.GetCardByName("FTN_Friend");
        // With the first cost argument at 3, the friend's two cost textures must have its own
        // blood texture second. The shoggoth with the same arguments and the friend with 2, 0, 0
        // must not get it.
        var own = InscryptionCommunityPatch.Card.Part1CardCostRender.CostTextures(friend, null, 3, 2, 0, null);
        // The texture is a private static on a type found by name, so reflection reads it.
        var blood = AccessTools.Field(AccessTools.TypeByName("FTN.FriendBloodCost"), "texture").GetValue(null);
        Assert.NotNull(blood);
        Assert.Equal(new object[] { false, true }, own.Select(t => (object)(t == blood)));
        Assert.DoesNotContain(blood, InscryptionCommunityPatch.Card.Part1CardCostRender.CostTextures(CardLoader.GetCardByName("FTN_Shoggoth"), null, 3, 2, 0, null));
        Assert.DoesNotContain(blood, InscryptionCommunityPatch.Card.Part1CardCostRender.CostTextures(friend, null, 2, 0, 0, null));
    }

    [Fact]
    public void AbsorbedSigilsCircleTheCardAsHiddenIconsUntilTheSigilIsGone()
    {
        Game.Battle();
        PlayableCard shoggoth = Spawn("FTN_Shoggoth");
        shoggoth.StatsLayer.gameObject.AddComponent<MeshRenderer>();
        // For keeps one memory per card, so a second call returns the same object.
        var memory = FTN.AbsorbedSigils.For(shoggoth);
        Assert.Same(memory, FTN.AbsorbedSigils.For(shoggoth));
        Ability sigil = FTN.Bloodseeker.ability;
        Assert.True(memory.CanFloat(sigil));
        var mod = new CardModificationInfo(sigil);
        // The sigil comes from a temporary mod and is hidden in the card's status before memory
        // takes it. After that, exactly one ability icon for it exists among the card's children.
        shoggoth.AddTemporaryMod(mod);
        shoggoth.Status.hiddenAbilities.Add(sigil);
        memory.Add(sigil);
        var icon = shoggoth.GetComponentsInChildren<AbilityIconInteractable>().Single();
        Assert.Equal(sigil, icon.Ability);
        Assert.False(memory.CanFloat(FTN.Unknowable.ability));

        // Removing the mod takes the sigil away. After LateUpdate, invoked by reflection at time
        // 1, the hidden ability is gone and no icon still counts as alive.
        shoggoth.RemoveTemporaryMod(mod);
        Time.time = 1f;
        AccessTools.Method(typeof(FTN.AbsorbedSigils), "LateUpdate").Invoke(memory, null);
        Time.time = 0f;
        Assert.Empty(shoggoth.Status.hiddenAbilities);
        Assert.DoesNotContain(shoggoth.GetComponentsInChildren<AbilityIconInteractable>(), c => c);
    }

    [Fact]
    public void ParticlesCloneTheDeathEffectAndHoldCountStillIconsWhereAsked()
    {
        Game.Battle();
        PlayableCard card = Spawn("FTN_Firedrake");
        // Without death particles on the card's animation, Create gives null.
        Assert.Null(FTN.Particles.Create(card, new Texture2D(4, 4), 0.1f, 3));
        var death = new GameObject("Death");
        death.AddComponent<ParticleSystem>();
        death.AddComponent<ParticleSystemRenderer>();
        // The death effect is set on the animation by reflection, and Create must clone it rather
        // than reuse it, capping particles at its last argument, 3.
        Traverse.Create(card.Anim).Field("deathParticles").SetValue(death);
        ParticleSystem system = FTN.Particles.Create(card, new Texture2D(4, 4), 0.1f, 3);
        Assert.NotSame(death, system.gameObject);
        Assert.Equal(3, system.main.maxParticles);
        var buffer = new ParticleSystem.Particle[5];
        // Holding 5 positions in a system capped at 3 keeps 3 particles. A later hold of 2 with
        // size 0.5 replaces them, so buffer index 1 ends at (0, 1, 0) with size 0.5.
        FTN.Particles.Hold(system, buffer, 5, 0.1f, i => new Vector3(i, 0, 0));
        Assert.Equal(3, system.particleCount);
        FTN.Particles.Hold(system, buffer, 2, 0.1f, i => new Vector3(0, i, 0), i => 0.5f);
        Assert.Equal(2, system.particleCount);
        Assert.Equal(new Vector3(0, 1, 0), buffer[1].position);
        Assert.Equal(0.5f, buffer[1].startSize);
    }

    [Fact]
    public void TotemPoleRulebookPageShowsTheCarvedIconAndHeadsUntilTheBookCloses()
    {
        BoardManager board = Game.Battle();
        // The Canine head is collected before the pole is spawned.
        RunState.Run.totemTops.Add(Tribe.Canine);
        PlayableCard pole = Spawn("FTN_TotemPole");
        var icon = new GameObject("Icon").AddComponent<AbilityIconInteractable>();
        icon.transform.SetParent(pole.transform, false);
        icon.AssignAbility(FTN.TotemCarvings.Totemic, pole.Info, pole);
        // Opening the icon's alternate view sets the rulebook icon and puts the head's name into
        // the description, and closing the rule book sets the icon back to null.
        icon.OnAlternateSelectStarted();
        Assert.Same(FTN.TotemCarvings.Icon("Canine"), FTN.TotemCarvings.RulebookIcon);
        Assert.Contains("Canine", AbilitiesUtil.GetInfo(FTN.TotemCarvings.Totemic).rulebookDescription);
        var page = new GameObject("Page").AddComponent<AbilityPageContent>();
        page.ShowAbility(FTN.TotemCarvings.Totemic);
        Assert.Same(FTN.TotemCarvings.RulebookIcon, Traverse.Create(page).Field<Renderer>("iconRenderer").Value.material.mainTexture);
        new GameObject("Book").AddComponent<RuleBookController>().SetShown(false);
        Assert.Null(FTN.TotemCarvings.RulebookIcon);

        // A pole whose info also has the Canine tribe is resolved on the board, and its Totemic
        // sigil must not respond to another card spawned from that same info.
        CardInfo carved = CardLoader.GetCardByName("FTN_TotemPole");
        carved.tribes.Add(Tribe.Canine);
        PlayableCard tribal = PlayableCard.Spawn(carved);
        Game.Run(board.ResolveCardOnBoard(tribal, board.playerSlots[0]));
        PlayableCard dog = PlayableCard.Spawn(carved);
        Assert.False(tribal.GetComponent<NevernamedsSigils.Totemic>().RespondsToOtherCardResolve(dog));
    }
}
