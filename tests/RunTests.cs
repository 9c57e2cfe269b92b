using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using UnityEngine;
using Xunit;

public class RunTests
{
    static void EndSecret() => FTN.SecretBattle.End();

    [Fact]
    public void SecretBattleClaimsOneIdUntilTheEncounterIsBuiltOrCleanedUp()
    {
        Game.Battle(); EndSecret();
        Assert.True(FTN.SecretBattle.TryStart("A", new CardBattleNodeData()));
        Assert.False(FTN.SecretBattle.TryStart("B", new CardBattleNodeData()));
        Assert.True(FTN.SecretBattle.Is("A"));
        EncounterBuilder.Build(new CardBattleNodeData());
        Assert.Null(FTN.SecretBattle.Current);

        FTN.SecretBattle.TryStart("A", new CardBattleNodeData());
        Game.Run(Singleton<TurnManager>.Instance.CleanupPhase());
        Assert.Null(FTN.SecretBattle.Current);
    }

    [Theory]
    [InlineData(typeof(TotemBattleNodeData))]
    [InlineData(typeof(BossBattleNodeData))]
    public void SecretBattleRefusesTotemAndBossNodes(System.Type node)
    {
        Game.Battle(); EndSecret();
        Assert.False(FTN.SecretBattle.TryStart("A", (CardBattleNodeData)System.Activator.CreateInstance(node)));
        Assert.Null(FTN.SecretBattle.Current);
    }

    [Fact]
    public void UnassignGuardKeepsTheSlotOfTheCardThatNowHoldsIt()
    {
        BoardManager board = Game.Battle();
        PlayableCard stale = Game.Play("FTN_Shoggoth", board.playerSlots[0]);
        PlayableCard holder = PlayableCard.Spawn(CardLoader.GetCardByName("FTN_Shoggoth"));
        board.playerSlots[0].Card = holder; holder.Slot = board.playerSlots[0];
        stale.UnassignFromSlot();
        Assert.Same(holder, board.playerSlots[0].Card);
        Assert.Same(board.playerSlots[0], stale.Slot);

        holder.UnassignFromSlot();
        Assert.Null(board.playerSlots[0].Card);
    }

    [Fact]
    public void AssignGuardDropsAStaleLinkSoTheNewOccupantStays()
    {
        BoardManager board = Game.Battle();
        PlayableCard stale = Game.Play("FTN_Shoggoth", board.playerSlots[0]);
        PlayableCard holder = PlayableCard.Spawn(CardLoader.GetCardByName("FTN_Shoggoth"));
        board.playerSlots[0].Card = holder; holder.Slot = board.playerSlots[0];
        Game.Run(board.AssignCardToSlot(stale, board.playerSlots[1]));
        Assert.Same(holder, board.playerSlots[0].Card);
        Assert.Same(stale, board.playerSlots[1].Card);
    }

    [Fact]
    public void ElusiveCardLeavesTheRarePoolAndReplacesARareChoiceWhenItsRollHits()
    {
        Game.Battle();
        Assert.DoesNotContain(CardMetaCategory.Rare, CardManager.AllCardsCopy.First(c => c.name == "FTN_Shoggoth").metaCategories);
        FTN.FTNConfig.ElusiveRareOdds.Value = 1;
        try
        {
            List<CardChoice> choices = new Part1RareChoiceGenerator().GenerateChoices(7);
            Assert.Contains(choices, c => c.CardInfo.name == "FTN_Shoggoth");
            RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Shoggoth"));
            Assert.DoesNotContain(new Part1RareChoiceGenerator().GenerateChoices(7), c => c.CardInfo.name == "FTN_Shoggoth");
        }
        finally { FTN.FTNConfig.ElusiveRareOdds.Value = 0; }
    }

    [Fact]
    public void CarbuncleTurnsAFailedDeckTrialIntoAPassAndLightsIt()
    {
        Game.Battle();
        var trial = new GameObject("Trial").AddComponent<DeckTrialSequencer>();
        trial.requiredPower = 99;
        var stone = new GameObject("Stone").AddComponent<SelectableCard>();
        stone.SetInfo(CardLoader.GetCardByName("FTN_Carbuncle"));
        var plain = new List<CardInfo> { CardLoader.GetCardByName("FTN_Shoggoth") };
        Assert.False(trial.TrialIsPassed(plain, new List<SelectableCard>()));
        Assert.True(trial.TrialIsPassed(new List<CardInfo> { stone.Info }, new List<SelectableCard> { stone }));
        Assert.True(stone.RenderInfo.forceEmissivePortrait);
    }

    [Fact]
    public void CampfireBanDecalMarksBannedCardsUnlessHidden()
    {
        Game.Battle();
        List<CardInfo> cards = CardManager.AllCardsCopy;
        var decal = (Texture)AccessTools.Field(typeof(FTN.PreventCampfire), "decal").GetValue(null);
        Assert.Contains(decal, cards.First(c => c.name == "FTN_Shoggoth").Decals);
        Assert.DoesNotContain(decal, cards.First(c => c.name == "FTN_Friend").Decals);
    }

    [Fact]
    public void TotemPoleGivesItsSigilsToAnAllyOfACarriedTribe()
    {
        BoardManager board = Game.Battle();
        RunState.Run.totemTops.Add(Tribe.Canine);
        PlayableCard pole = Game.Play("FTN_TotemPole", board.playerSlots[0]);
        pole.AddTemporaryMod(new CardModificationInfo(Ability.Flying));
        CardInfo dog = (CardInfo)CardLoader.GetCardByName("FTN_Shoggoth").Clone();
        dog.tribes.Add(Tribe.Canine);
        PlayableCard ally = PlayableCard.Spawn(dog);
        Game.Run(board.ResolveCardOnBoard(ally, board.playerSlots[1]));
        Assert.Contains(Ability.Flying, ally.AllAbilities());
        Assert.DoesNotContain(FTN.TotemCarvings.Totemic, ally.AllAbilities());

        PlayableCard stranger = Game.Play("FTN_Shoggoth", board.playerSlots[2]);
        Assert.DoesNotContain(Ability.Flying, stranger.AllAbilities());
    }

    [Fact]
    public void AfterlifeReplaysTheOverrideCardSpectralAndFree()
    {
        Game.Battle();
        PlayableCard cat = PlayableCard.Spawn(CardLoader.GetCardByName("FTN_Cheshire"));
        var afterlife = cat.gameObject.AddComponent<NevernamedsSigils.Afterlife>();
        CardInfo grin = afterlife.SpectralCard;
        Assert.Equal("FTN_CheshireGrin", grin.name);
        Assert.Contains(NevernamedsSigils.Immaterial.ability, grin.Abilities);
        Assert.Contains(NevernamedsSigils.Doomed.ability, grin.Abilities);
        Assert.Equal(0, grin.BloodCost + grin.BonesCost + grin.EnergyCost);
    }
}
