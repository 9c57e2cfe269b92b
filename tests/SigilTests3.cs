using System.Linq;
using DiskCardGame;
using Xunit;

public class SigilTests3
{
    static TurnManager Turns => Singleton<TurnManager>.Instance;
    static PlayableCard Put(CardInfo info, CardSlot slot)
    {
        PlayableCard card = PlayableCard.Spawn(info, !slot.IsPlayerSlot);
        Game.Run(Singleton<BoardManager>.Instance.ResolveCardOnBoard(card, slot));
        return card;
    }
    static CardInfo Card(string name, int attack = 1, int health = 1)
    {
        CardInfo info = (CardInfo)CardLoader.GetCardByName("FTN_Wall").Clone();
        info.name = name; info.baseAttack = attack; info.baseHealth = health;
        info.abilities.Clear(); info.specialAbilities.Clear(); info.traits.Clear(); info.tribes.Clear(); info.cost = 0;
        return info;
    }
    static CardInfo With(CardInfo info, params Ability[] abilities) { info.abilities.AddRange(abilities); return info; }

    [Fact]
    public void RestlessReturnsToHandAtALaterUpkeepWhenUnopposed()
    {
        BoardManager board = Game.Battle();
        PlayableCard card = Put(With(Card("Walker"), FTN.Restless.ability), board.playerSlots[0]);
        Game.Run(Turns.DoUpkeepPhase(true));
        Assert.Null(board.playerSlots[0].Card);
        Assert.Contains(Singleton<PlayerHand>.Instance.CardsInHand, c => c.Info.name == "Walker");
    }

    [Fact]
    public void RestlessStaysWhenOpposedOrAtTheOpponentsUpkeep()
    {
        BoardManager board = Game.Battle();
        PlayableCard opposed = Put(With(Card("Opposed"), FTN.Restless.ability), board.playerSlots[1]);
        PlayableCard free = Put(With(Card("Free"), FTN.Restless.ability), board.playerSlots[0]);
        Put(Card("Foe"), board.opponentSlots[1]);
        Game.Run(Turns.DoUpkeepPhase(false));
        Assert.Same(free, board.playerSlots[0].Card);
        Game.Run(Turns.DoUpkeepPhase(true));
        Assert.Same(opposed, board.playerSlots[1].Card);
        Assert.Empty(Singleton<PlayerHand>.Instance.CardsInHand.Where(c => c.Info.name == "Opposed"));
    }

    [Fact]
    public void MariLwydTakesAWeakerOpposingCardIntoHerSlot()
    {
        BoardManager board = Game.Battle();
        PlayableCard mari = Game.Play("FTN_MariLwyd", board.playerSlots[0]);
        Put(Card("Foe"), board.opponentSlots[1]);
        PlayableCard host = Put(Card("Weak", 1, 3), board.opponentSlots[0]);
        Game.Run(Turns.DoUpkeepPhase(true));
        Assert.Same(host, board.playerSlots[0].Card);
        Assert.False(host.OpponentCard);
        Assert.Null(board.opponentSlots[0].Card);
        Assert.Contains(Singleton<PlayerHand>.Instance.CardsInHand, c => c.Info.name == "FTN_MariLwyd");
    }

    [Theory]
    [InlineData(2, Trait.None)]
    [InlineData(0, Trait.Gem)]
    public void MariLwydRefusesAnEqualOrGemHost(int attack, Trait trait)
    {
        BoardManager board = Game.Battle();
        PlayableCard mari = Game.Play("FTN_MariLwyd", board.playerSlots[0]);
        CardInfo info = Card("Host", attack, 3); info.traits.Add(trait);
        PlayableCard host = Put(info, board.opponentSlots[0]);
        Game.Run(Turns.DoUpkeepPhase(true));
        Assert.Same(mari, board.playerSlots[0].Card);
        Assert.Same(host, board.opponentSlots[0].Card);
    }

    [Fact]
    public void CheshireGrinTurnsBackIntoCheshireInsteadOfDying()
    {
        BoardManager board = Game.Battle();
        PlayableCard grin = Put(With(CardLoader.GetCardByName("FTN_CheshireGrin"), NevernamedsSigils.Doomed.ability), board.playerSlots[0]);
        Game.Run(Turns.DoTurnEnd(true));
        Assert.False(grin.Dead);
        Assert.Same(grin, board.playerSlots[0].Card);
        Assert.Equal("FTN_Cheshire", grin.Info.name);
    }

    [Fact]
    public void DoomedWithoutAKnownReturnCardDiesAsUsual()
    {
        BoardManager board = Game.Battle();
        CardInfo info = With(CardLoader.GetCardByName("FTN_CheshireGrin"), NevernamedsSigils.Doomed.ability);
        info.extensionTable["ReturnBeforeDoomedInto"] = "NoSuchCard";
        PlayableCard grin = Put(info, board.playerSlots[0]);
        Game.Run(Turns.DoTurnEnd(true));
        Assert.True(grin.Dead);
    }
}
