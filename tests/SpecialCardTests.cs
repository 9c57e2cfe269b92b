/*
 * Checks special triggered abilities on cards loaded by name. With gives a card a special ability
 * and an extended property, which points the ability at another card (DeadEndOverride,
 * FTN_Tenants, FTN_Celestials, WitnessOverride). Each test starts a battle, places cards in player
 * or opponent slots, runs a phase or a death, and asserts on stats, marks, slots, the hand or the
 * run deck.
 */
using System.Linq;
using DiskCardGame;
using FTN;
using InscryptionAPI.Card;
using InscryptionAPI.Saves;
using UnityEngine;
using Xunit;

public class SpecialCardTests
{
    static CardInfo With(string name, SpecialTriggeredAbility special, string key = null, string value = null)
    {
        // Works on a clone of the loaded card, and a null key leaves the extended properties as
        // they are.
        CardInfo info = (CardInfo)CardLoader.GetCardByName(name).Clone();
        info.AddSpecialAbilities(special);
        if (key != null) info.SetExtendedProperty(key, value);
        return info;
    }

    [Theory]
    [InlineData(false, false, 3)]
    [InlineData(true, false, 4)]
    [InlineData(false, true, 4)]
    public void FaceUpMiasmaAcrossTheBoardTakesOneAttack(bool faceDown, bool tinkerer, int attack)
    {
        BoardManager board = Game.Battle();
        PlayableCard minotaur = Game.Play("FTN_Minotaur", board.playerSlots[0]);
        if (tinkerer) minotaur.AddTemporaryMod(new CardModificationInfo(Ability.MadTinkerer));
        Game.Play("FTN_Miasma", board.opponentSlots[2]).SetFaceDown(faceDown);
        // The Minotaur drops from 4 to 3 only while a face-up Miasma sits anywhere on the other
        // side. Face-down Miasma does not count, and MadTinkerer on the Minotaur cancels the loss.
        Assert.Equal(attack, minotaur.Attack);
    }

    [Fact]
    public void MiasmaWithSkeletonStrafeDirectlyOppositeDoesNotCount()
    {
        BoardManager board = Game.Battle();
        PlayableCard minotaur = Game.Play("FTN_Minotaur", board.playerSlots[0]);
        CardInfo strafer = (CardInfo)CardLoader.GetCardByName("FTN_Miasma").Clone();
        strafer.AddAbilities(Ability.SkeletonStrafe);
        Game.Play(strafer, board.opponentSlots[0]);
        // A Miasma with SkeletonStrafe directly across the board leaves the Minotaur at 4.
        Assert.Equal(4, minotaur.Attack);
    }

    [Theory]
    [InlineData("FTN_Wall", true)]
    [InlineData("FTN_Raze", false)]
    public void DeadEndCardRefusesToAttackItsWall(string defender, bool blocked)
    {
        BoardManager board = Game.Battle();
        PlayableCard minotaur = Game.Play(With("FTN_Minotaur", DeadEnd.ability, "DeadEndOverride", "FTN_Wall"), board.playerSlots[0]);
        Game.Play(defender, board.opponentSlots[0]);
        // AttackIsBlocked is queried directly, without a combat phase: the card named by
        // DeadEndOverride blocks the attack, and any other card does not.
        Assert.Equal(blocked, minotaur.AttackIsBlocked(board.opponentSlots[0]));
    }

    [Fact]
    public void InfernoIgnitesTheOtherSideOnResolveAndEachCardItPlays()
    {
        BoardManager board = Game.Battle();
        PlayableCard first = Game.Play("FTN_Raze", board.opponentSlots[0]);
        PlayableCard own = Game.Play("FTN_Raze", board.playerSlots[1]);
        Game.Play(With("FTN_Raze", Inferno.ability), board.playerSlots[0]);
        PlayableCard later = Game.Play("FTN_Raze", board.opponentSlots[1]);
        Util.TryFindAbility("Burning", out Ability burning);
        Assert.True(first.HasAbility(burning));
        Assert.True(later.HasAbility(burning));
        // Burning reaches the foe placed before Inferno and the one placed after it, but never the
        // Raze on Inferno's own side.
        Assert.False(own.HasAbility(burning));
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void InfernoIgnitesOnlyOnItsOwnSideUpkeep(bool playerUpkeep, bool ignited)
    {
        BoardManager board = Game.Battle();
        Game.Play(With("FTN_Raze", Inferno.ability), board.opponentSlots[0]);
        PlayableCard foe = PlayableCard.Spawn(CardLoader.GetCardByName("FTN_Raze"));
        // The player card is assigned without resolving triggers, so only the upkeep can set it
        // burning.
        Game.Run(board.AssignCardToSlot(foe, board.playerSlots[2], resolveTriggers: false));
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(playerUpkeep));
        Util.TryFindAbility("Burning", out Ability burning);
        // The Inferno card is on the opponent's side, so only the opponent's upkeep (false)
        // ignites the card across the board.
        Assert.Equal(ignited, foe.HasAbility(burning));
    }

    [Fact]
    public void OmenCrossingOverMarksTheCardNowOpposite()
    {
        BoardManager board = Game.Battle();
        PlayableCard foe = Game.Play("FTN_Raze", board.playerSlots[1]);
        PlayableCard omen = Game.Play(With("FTN_Raze", Omen.ability), board.playerSlots[3]);
        Game.Run(board.AssignCardToSlot(omen, board.opponentSlots[1]));
        // Moving the Omen across the board marks the card that is now opposite it.
        Assert.NotNull(foe.GetComponent<DoomMark>());
    }

    [Fact]
    public void HollowHuntStopsAfterThreeTenants()
    {
        BoardManager board = Game.Battle(5);
        Game.Play(With("FTN_Raze", HollowHunt.ability, "FTN_Tenants", "FTN_Wickerthings"), board.playerSlots[0]);
        // Four of the player's turn ends pass, but only three Wickerthings ever appear.
        for (int i = 0; i < 4; i++) Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(true));
        Assert.Equal(3, board.CardsOnBoard.Count(c => c.Info.name == "FTN_Wickerthings"));
    }

    [Fact]
    public void OmenMarksTheOpposingCardsOfEverySlotItPasses()
    {
        BoardManager board = Game.Battle();
        PlayableCard[] foes = board.opponentSlots.Select(s => Game.Play("FTN_Raze", s)).ToArray();
        PlayableCard omen = Game.Play(With("FTN_Raze", Omen.ability), board.playerSlots[0]);
        Game.Run(board.AssignCardToSlot(omen, board.playerSlots[2]));
        // Moving from slot 0 to slot 2 marks the foes across slots 1 and 2, but not slot 0, which
        // the Omen left, and not slot 3.
        Assert.Equal(new[] { false, true, true, false }, foes.Select(f => f.GetComponent<DoomMark>() != null));
    }

    [Fact]
    public void AuroraBecomesOneOfItsCelestialsWhenDrawn()
    {
        Game.Battle();
        Game.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(With("FTN_Raze", Aurora.ability, "FTN_Celestials", "FTN_Gaze")));
        // The card drawn into the hand ends up as the card named by FTN_Celestials.
        Assert.Equal("FTN_Gaze", Singleton<PlayerHand>.Instance.CardsInHand.Single().Info.name);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HollowHuntReleasesOneTenantOnTheOtherSideAtItsSideTurnEnd(bool player)
    {
        BoardManager board = Game.Battle();
        Game.Play(With("FTN_Raze", HollowHunt.ability, "FTN_Tenants", "FTN_Wickerthings"), board.GetSlots(player)[0]);
        // The other side's turn end releases nothing, so the hunt is still the only card on the
        // board.
        Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(!player));
        Assert.Single(board.CardsOnBoard);
        Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(player));
        Assert.Equal(new[] { "FTN_Raze" }, board.GetSlots(player).Where(s => s.Card != null).Select(s => s.Card.Info.name));
        // At its own side's turn end, exactly one Wickerthings appears on the other side, and the
        // hunt stays put.
        Assert.Equal(new[] { "FTN_Wickerthings" }, board.GetSlots(!player).Where(s => s.Card != null).Select(s => s.Card.Info.name));
    }

    [Theory]
    [InlineData(false, 3)]
    [InlineData(true, 0)]
    public void HollowHuntReleasesUpToThreeTenantsWhenItDies(bool sacrifice, int tenants)
    {
        BoardManager board = Game.Battle(5);
        PlayableCard hunt = Game.Play(With("FTN_Raze", HollowHunt.ability, "FTN_Tenants", "FTN_Wickerthings"), board.playerSlots[0]);
        Game.Run(hunt.Die(sacrifice));
        // A death that is not a sacrifice releases three Wickerthings; a sacrifice releases none.
        Assert.Equal(tenants, board.CardsOnBoard.Count(c => c.Info.name == "FTN_Wickerthings"));
    }

    [Theory]
    [InlineData(1, 2)]
    [InlineData(0, 1)]
    public void ReprisalStrikesAgainOnlyOutsideItsOpposingSlot(int slot, int damage)
    {
        BoardManager board = Game.Battle();
        PlayableCard reprisal = Game.Play(With("FTN_Raze", Reprisal.ability), board.playerSlots[0]);
        PlayableCard target = Game.Play("FTN_Wall", board.opponentSlots[slot]);
        // TakeDamage is called directly with the Reprisal card as the attacker. Against the target
        // in slot 1 the damage taken is 2; against the target directly opposite it stays at 1.
        Game.Run(target.TakeDamage(1, reprisal));
        Assert.Equal(damage, target.Status.damageTaken);
    }

    [Theory]
    [InlineData(5, "FTN_Gaze")]
    [InlineData(4, "FTN_Raze")]
    public void WitnessTransformsInDeckAndBoardOnTheSixthSacrifice(int seen, string form)
    {
        BoardManager board = Game.Battle();
        new GameObject("Text").AddComponent<TextDisplayer>();
        // The run counter starts at 5 or 4, so the coming sacrifice makes it 6 or 5.
        ModdedSaveManager.RunState.SetValue("FTN", "SixHorns_Witnessed", seen);
        CardInfo info = With("FTN_Raze", Witness.ability, "WitnessOverride", "FTN_Gaze");
        RunState.Run.playerDeck.AddCard(info);
        PlayableCard witness = Game.Play(info, board.playerSlots[0]);
        Game.Run(Game.Play("FTN_Wall", board.playerSlots[1]).Sacrifice());
        Assert.Equal(form, witness.Info.name);
        // On the sixth sacrifice the card on the board and its run-deck entry both change into the
        // WitnessOverride card; at the fifth, both stay FTN_Raze.
        Assert.Equal(form, RunState.Run.playerDeck.Cards.Single().name);
    }

    [Fact]
    public void WitnessWithoutAFormKeepsCounting()
    {
        BoardManager board = Game.Battle();
        ModdedSaveManager.RunState.SetValue("FTN", "SixHorns_Witnessed", 5);
        PlayableCard witness = Game.Play(With("FTN_Raze", Witness.ability), board.playerSlots[0]);
        Game.Run(Game.Play("FTN_Wall", board.playerSlots[1]).Sacrifice());
        Assert.Equal("FTN_Raze", witness.Info.name);
        // With no WitnessOverride the card keeps its form, but the counter still rises from 5 to
        // 6.
        Assert.Equal(6, ModdedSaveManager.RunState.GetValueAsInt("FTN", "SixHorns_Witnessed"));
    }
}
