using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using Xunit;

public class SigilTests1
{
    // A plain copy of a registered card carrying only the given special ability.
    static CardInfo With(SpecialTriggeredAbility special, string from = "FTN_Werepup")
    {
        var info = (CardInfo)CardLoader.GetCardByName(from).Clone();
        info.abilities.Clear();
        info.specialAbilities.Clear();
        info.specialAbilities.Add(special);
        return info;
    }

    static PlayableCard Put(CardInfo info, CardSlot slot)
    {
        var card = PlayableCard.Spawn(info, !slot.IsPlayerSlot);
        Game.Run(Singleton<BoardManager>.Instance.ResolveCardOnBoard(card, slot));
        return card;
    }

    static PlayableCard Put(SpecialTriggeredAbility special, CardSlot slot) => Put(With(special), slot);

    [Fact]
    public void ShiftOnDrawTurnsTheDrawnCardIntoOneOfItsCelestials()
    {
        Game.Battle();
        Game.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(CardLoader.GetCardByName("FTN_NorthernLights")));
        Assert.Contains(Singleton<PlayerHand>.Instance.CardsInHand[^1].Info.name, new[] { "FTN_Gaze", "FTN_Haze", "FTN_Raze" });
    }

    [Fact]
    public void ShiftOnDrawWithNoCelestialsLeavesTheCard()
    {
        Game.Battle();
        Game.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(With(FTN.ShiftOnDraw.ability)));
        Assert.Equal("FTN_Werepup", Singleton<PlayerHand>.Instance.CardsInHand[^1].Info.name);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(9)]
    public void LycanBiteRaisesItsPreyOnItsOwnSide(int health)
    {
        BoardManager board = Game.Battle();
        CardInfo lycan = With(FTN.LycanBite.ability);
        lycan.SetExtendedProperty("LycanBiteOverride", "FTN_Werepup");
        PlayableCard bite = Put(lycan, board.playerSlots[0]);
        CardInfo preyInfo = With(FTN.Escape.ability, "FTN_Wall");
        preyInfo.specialAbilities.Clear();
        preyInfo.baseHealth = health;
        PlayableCard prey = Put(preyInfo, board.opponentSlots[0]);
        Game.Run(prey.TakeDamage(1, bite));
        Game.Run(prey.Die(false));
        Assert.Equal("FTN_Werepup", board.playerSlots.Single(s => s.Card != null && s.Card != bite).Card.Info.name);
        Assert.All(board.opponentSlots, s => Assert.Null(s.Card));
    }

    [Fact]
    public void LycanBiteIgnoresDeathsOfCardsItNeverBit()
    {
        BoardManager board = Game.Battle();
        CardInfo lycan = With(FTN.LycanBite.ability);
        lycan.SetExtendedProperty("LycanBiteOverride", "FTN_Werepup");
        Put(lycan, board.playerSlots[0]);
        PlayableCard other = Put(With(FTN.Escape.ability, "FTN_Wall"), board.opponentSlots[1]);
        Game.Run(other.Die(false));
        Assert.Single(board.CardsOnBoard);
    }

    [Fact]
    public void GrowUpGivesAnEvolutionSharingATribeAndKeepsItsTimer()
    {
        BoardManager board = Game.Battle();
        CardInfo pup = With(FTN.GrowUp.ability);
        pup.evolveParams = new EvolveParams { turnsToEvolve = 3 };
        Put(pup, board.playerSlots[0]);
        Assert.NotEqual("FTN_Werepup", pup.evolveParams.evolution.name);
        Assert.True(pup.evolveParams.evolution.IsOfTribe(Tribe.Canine));
        Assert.Equal(3, pup.evolveParams.turnsToEvolve);
    }

    [Fact]
    public void GrowUpWithoutATribeGetsNoEvolution()
    {
        BoardManager board = Game.Battle();
        CardInfo pup = With(FTN.GrowUp.ability);
        pup.tribes.Clear();
        Put(pup, board.playerSlots[0]);
        Assert.Null(pup.evolveParams?.evolution);
    }

    [Fact]
    public void ChiGathererGainsPowerEachOwnUpkeepAndSurgesAtFour()
    {
        BoardManager board = Game.Battle();
        PlayableCard byakko = Put(CardLoader.GetCardByName("FTN_Byakko"), board.playerSlots[0]);
        int attack = byakko.Attack;
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(false));
        Assert.Equal(attack, byakko.Attack);
        for (int i = 0; i < 5; i++) Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.Equal(attack + 4, byakko.Attack);
        Assert.True(byakko.HasAbility(FTN.Powersurge.ability));
        Assert.Contains(byakko.Info.Mods, m => m.singletonId == "FTN_Chi:4");
    }

    [Fact]
    public void DeadEndBuildsWallsUntilFour()
    {
        BoardManager board = Game.Battle(5);
        CardInfo minotaur = With(FTN.DeadEnd.ability);
        minotaur.SetExtendedProperty("DeadEndOverride", "FTN_Wall");
        Put(minotaur, board.playerSlots[0]);
        Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(false));
        Assert.Single(board.CardsOnBoard);
        for (int i = 0; i < 5; i++) Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(true));
        Assert.Equal(4, board.CardsOnBoard.Count(c => c.Info.name == "FTN_Wall"));
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 0)]
    public void EscapeSendsAPlayerCardKilledInBattleBackToTheDeck(bool sacrifice, int added)
    {
        BoardManager board = Game.Battle();
        PlayableCard card = Put(FTN.Escape.ability, board.playerSlots[0]);
        Game.Run(card.Die(sacrifice));
        Assert.Equal(added, Singleton<CardDrawPiles>.Instance.Deck.Cards.Count(c => c == card.Info));
    }
}
