using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Xunit;

public class SigilTests2
{
    static PlayableCard With(string name, CardSlot slot, params Ability[] abilities)
    {
        CardInfo info = CardLoader.GetCardByName(name);
        info.abilities = abilities.ToList();
        PlayableCard card = PlayableCard.Spawn(info, !slot.IsPlayerSlot);
        Game.Run(Singleton<BoardManager>.Instance.ResolveCardOnBoard(card, slot));
        return card;
    }

    [Fact]
    public void WheelGivesFiveBonesOnlyOnItsOwnersUpkeep()
    {
        BoardManager board = Game.Battle();
        Game.Play("FTN_Buer", board.playerSlots[0]);
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(false));
        Assert.Equal(0, ResourcesManager.Instance.PlayerBones);
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.Equal(5, ResourcesManager.Instance.PlayerBones);
    }

    [Fact]
    public void HereComesTheCatsCopiesIntoAnAdjacentEmptySlot()
    {
        BoardManager board = Game.Battle();
        With("FTN_Friend", board.playerSlots[1], FTN.HereComesTheCats.ability);
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.Equal("FTN_Friend", board.playerSlots[0].Card?.Info.name);
        Assert.Null(board.playerSlots[2].Card);
    }

    [Fact]
    public void HereComesTheCatsFallsBackToAFarSlotAndStopsWhenFull()
    {
        BoardManager board = Game.Battle(3);
        With("FTN_Friend", board.playerSlots[0], FTN.HereComesTheCats.ability);
        Game.Play("FTN_Buer", board.playerSlots[1]);
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.Equal("FTN_Friend", board.playerSlots[2].Card?.Info.name);
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.Equal(3, board.CardsOnBoard.Count);
    }

    [Fact]
    public void HellsTailLashesEveryOpposingCreatureWhenStruck()
    {
        BoardManager board = Game.Battle();
        PlayableCard tail = With("FTN_Friend", board.playerSlots[0], FTN.HellsTail.ability);
        PlayableCard a = With("FTN_Buer", board.opponentSlots[0]), b = With("FTN_Buer", board.opponentSlots[2]);
        Game.Run(tail.TakeDamage(1, a));
        Assert.Equal(new[] { 1, 1 }, new[] { a.Status.damageTaken, b.Status.damageTaken });
    }

    [Fact]
    public void TwoHellsTailsDoNotLashEachOtherForever()
    {
        BoardManager board = Game.Battle();
        PlayableCard mine = With("FTN_Friend", board.playerSlots[0], FTN.HellsTail.ability);
        PlayableCard theirs = With("FTN_Friend", board.opponentSlots[0], FTN.HellsTail.ability);
        Game.Run(mine.TakeDamage(0, theirs));
        Assert.Equal(1, theirs.Status.damageTaken);
        Assert.Equal(0, mine.Status.damageTaken);
    }
}
