/*
 * Exercises FTN card sigils in a live battle, one xUnit test per behaviour. Each test builds a
 * board with Game.Battle and places cards with Game.Play or the card spawner. It passes each game
 * sequence it triggers to Game.Run, then inspects board, hand, deck or card state. The With and
 * Plain helpers start from a registered card and empty its ability lists, so a test controls which
 * sigils are present. Plain is built on With and then also drops the special ability. Tests that
 * touch FTN.Smother.Fog clear that type-level collection before and after, so no fogged slot
 * carries into another test.
 */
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
        // Both lists are emptied so the only sigil in play is the special ability passed in; when
        // no source name is given the copy comes from FTN_Werepup.
        info.abilities.Clear();
        info.specialAbilities.Clear();
        info.specialAbilities.Add(special);
        return info;
    }

    static CardInfo Plain(string from)
    {
        // Escape is only a placeholder for With's required argument; clearing special abilities
        // right after leaves a card with no sigils of either kind.
        CardInfo info = With(FTN.Escape.ability, from);
        info.specialAbilities.Clear();
        return info;
    }

    [Fact]
    public void ShiftOnDrawWithNoCelestialsLeavesTheCard()
    {
        Game.Battle();
        // CardsInHand[^1] is the last card in the hand, the one just spawned; with no celestials
        // around it must still be the Werepup it was spawned as.
        Game.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(With(FTN.ShiftOnDraw.ability)));
        Assert.Equal("FTN_Werepup", Singleton<PlayerHand>.Instance.CardsInHand[^1].Info.name);
    }

    [Fact]
    public void LycanBiteRaisesACardItKilledOutrightButNotOneItNeverBit()
    {
        BoardManager board = Game.Battle();
        PlayableCard bite = Game.Play("FTN_Lycan", board.playerSlots[0]);
        CardInfo weak = Plain("FTN_Wall");
        weak.baseHealth = 1;
        // This wall dies without any attacker, so the Lycan never bit it; the single card left on
        // the board shows nothing was raised.
        Game.Run(Game.Play(Plain("FTN_Wall"), board.opponentSlots[1]).Die(false));
        Assert.Single(board.CardsOnBoard);
        // A 1-health wall hit for 1 by the Lycan dies from that one hit, which counts as killed
        // outright. The raised card is then found as the only player card that is not the Lycan.
        Game.Run(Game.Play(weak, board.opponentSlots[0]).TakeDamage(1, bite));
        Assert.Equal("FTN_Werepup", board.playerSlots.Single(s => s.Card != null && s.Card != bite).Card.Info.name);
    }

    [Fact]
    public void GrowUpWithoutATribeGetsNoEvolution()
    {
        BoardManager board = Game.Battle();
        CardInfo pup = With(FTN.GrowUp.ability);
        pup.tribes.Clear();
        // The ?. makes the check pass both when the card has no evolveParams and when it has them
        // but no evolution.
        Assert.Null(Game.Play(pup, board.playerSlots[0]).Info.evolveParams?.evolution);
    }

    [Fact]
    public void DeadEndWaitsForItsOwnersTurnEnd()
    {
        BoardManager board = Game.Battle();
        CardInfo minotaur = With(FTN.DeadEnd.ability);
        // The extended property points the sigil at FTN_Wall. DoTurnEnd(false) is the turn end the
        // test treats as not the owner's, and the check only counts cards on the board.
        minotaur.SetExtendedProperty("DeadEndOverride", "FTN_Wall");
        Game.Play(minotaur, board.playerSlots[0]);
        Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(false));
        Assert.Single(board.CardsOnBoard);
    }

    [Theory]
    [InlineData(true, 3)]
    [InlineData(false, 0)]
    public void IgnoreSmotherLetsACardInTheFogStillAttack(bool ignores, int damage)
    {
        BoardManager board = Game.Battle();
        // Fog is cleared before play and again before the assertion, because a slot fogged here
        // would otherwise stay fogged in later tests.
        FTN.Smother.Fog.Clear();
        CardInfo smog = Plain("FTN_Wall");
        smog.abilities.Add(FTN.Smother.ability);
        Game.Play(smog, board.opponentSlots[0]);
        // Rows: (true, 3) gives the striker IgnoreSmother, and its full attack of 3 lands; (false,
        // 0) uses a sigil-less Lycan, which deals nothing.
        CardInfo striker = ignores ? With(FTN.IgnoreSmother.ability, "FTN_Lycan") : Plain("FTN_Lycan");
        striker.baseAttack = 3;
        Game.Play(striker, board.playerSlots[1]);
        // The opponent's upkeep comes first so the Smother card on the opponent side can act
        // before the player's combat phase.
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(false));
        Game.Run(Singleton<TurnManager>.Instance.DoCombatPhase(true));
        FTN.Smother.Fog.Clear();
        Assert.Equal(damage, Singleton<TurnManager>.Instance.CombatPhaseManager.DamageDealtThisPhase);
    }

    [Fact]
    public void DoomMarkShortensAnExistingCountdownToTwoAndStampsAPawUntilTheCardIsGone()
    {
        BoardManager board = Game.Battle();
        // The Doomed ability is looked up by name; the out value is used later for the HasAbility
        // and icon-override checks.
        FTN.Util.TryFindAbility("Doomed", out Ability doomed);
        PlayableCard wall = Game.Play("FTN_Wall", board.playerSlots[0]);
        Assert.Equal("3", wall.Info.GetExtendedProperty("CustomDoomedDuration"));
        // The sigil is attached at runtime and Stamp is called directly, so the test does not rely
        // on any trigger. Stamping must lower the existing "3" to "2".
        wall.TriggerHandler.AddAbility(FTN.DoomMark.ability);
        wall.GetComponent<FTN.DoomMark>().Stamp();
        Assert.Equal("2", wall.Info.GetExtendedProperty("CustomDoomedDuration"));
        Assert.True(wall.HasAbility(doomed));
        Assert.Single(wall.Info.TempDecals);
        Assert.True(wall.RenderInfo.overriddenAbilityIcons.ContainsKey(doomed));
        // Death must undo the stamp: the duration goes back to "3" and the temporary decal is
        // removed.
        Game.Run(wall.Die(false));
        Assert.Equal("3", wall.Info.GetExtendedProperty("CustomDoomedDuration"));
        Assert.Empty(wall.Info.TempDecals);
    }

    [Fact]
    public void LycanBiteRaisesNothingWhenItsSideIsFull()
    {
        // With this argument to Game.Battle the Lycan fills the player side, so the kill has
        // nowhere to raise a card and the board must hold only the Lycan.
        BoardManager board = Game.Battle(1);
        PlayableCard bite = Game.Play("FTN_Lycan", board.playerSlots[0]);
        CardInfo weak = Plain("FTN_Wall");
        weak.baseHealth = 1;
        Game.Run(Game.Play(weak, board.opponentSlots[0]).TakeDamage(1, bite));
        Assert.Equal(new[] { bite }, board.CardsOnBoard);
    }

    [Fact]
    public void EscapeLeavesAnOpponentsCardOutOfTheDeck()
    {
        BoardManager board = Game.Battle();
        // A card with Escape dies on the opponent side, and the player's deck must stay empty
        // afterwards.
        Game.Run(Game.Play(With(FTN.Escape.ability), board.opponentSlots[0]).Die(false));
        Assert.Empty(Singleton<CardDrawPiles>.Instance.Deck.Cards);
    }

    [Fact]
    public void PowersurgeNeedsAFoeAndComesBackOnItsOwnersUpkeep()
    {
        BoardManager board = Game.Battle();
        CardInfo info = Plain("FTN_Lycan");
        info.abilities.Add(FTN.Powersurge.ability);
        var surge = Game.Play(info, board.playerSlots[0]).GetComponent<FTN.Powersurge>();
        // With no opposing card the sigil cannot activate at all.
        Assert.False(surge.CanActivate());
        CardInfo wall = Plain("FTN_Wall");
        wall.baseHealth = 9;
        PlayableCard foe = Game.Play(wall, board.opponentSlots[2]);
        // The foe has 9 health so the surge's 2 damage cannot kill it, and damageTaken can be read
        // afterwards.
        Game.Run(surge.Activate());
        Assert.Equal(2, foe.Status.damageTaken);
        Assert.False(surge.CanActivate());
        // After one use the sigil stays spent through the opponent's upkeep and becomes ready
        // again only on the owner's upkeep.
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(false));
        Assert.False(surge.CanActivate());
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.True(surge.CanActivate());
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void LabyrinthStandsStillWhileTerrainHoldsTheOpponentsSide(bool terrainOnPlayerSide, bool turns)
    {
        BoardManager board = Game.Battle();
        PlayableCard minotaur = Game.Play("FTN_Minotaur", board.opponentSlots[3]);
        // Rows: (false, false) puts the wall on the opponent side and the minotaur stays in slot
        // 3; (true, true) puts it on the player side and the minotaur must have moved.
        Game.Play("FTN_Wall", terrainOnPlayerSide ? board.playerSlots[1] : board.opponentSlots[1]);
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(false));
        Assert.Equal(turns, minotaur.Slot != board.opponentSlots[3]);
    }

    [Fact]
    public void PlunderTakesOnlyAbilitiesItLacksAndWithNoAllyItsLootIsLost()
    {
        BoardManager board = Game.Battle();
        CardInfo thiefInfo = With(FTN.Plunder.ability, "FTN_Wall");
        // The thief already has Flying, so of the victim's Flying and Evolve it may take only
        // Evolve.
        thiefInfo.abilities.Add(Ability.Flying);
        PlayableCard thief = Game.Play(thiefInfo, board.playerSlots[0]);
        CardInfo rich = Plain("FTN_Wall");
        rich.abilities.AddRange(new[] { Ability.Flying, Ability.Evolve });
        PlayableCard victim = Game.Play(rich, board.opponentSlots[0]);
        // Two zero-damage hits check that a second theft adds nothing: the thief's temporary mods
        // must still hold a single Evolve.
        for (int i = 0; i < 2; i++) Game.Run(victim.TakeDamage(0, thief));
        Assert.Equal(new[] { Ability.Evolve }, thief.TemporaryMods.SelectMany(m => m.abilities));
        Assert.Equal(new[] { Ability.Flying }, victim.AllAbilities());
        // The thief dies with no ally on its side, and the board must then hold only the victim,
        // with no other card left behind.
        Game.Run(thief.Die(false));
        Assert.Equal(new[] { victim }, board.CardsOnBoard);
    }

    [Fact]
    public void IgniteOpponentsSparesAnAllyThatJoinsItsSide()
    {
        BoardManager board = Game.Battle();
        FTN.Util.TryFindAbility("Burning", out Ability burning);
        // The Firedrake is played first, so the ally and the foe both arrive after it; only the
        // foe must gain Burning.
        Game.Play("FTN_Firedrake", board.playerSlots[0]);
        PlayableCard ally = Game.Play("FTN_Wall", board.playerSlots[1]);
        PlayableCard foe = Game.Play("FTN_Wall", board.opponentSlots[1]);
        Assert.False(ally.HasAbility(burning));
        Assert.True(foe.HasAbility(burning));
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void PearlSpewerSpillsNothingUnhurtOrOnTheOpponentsSide(bool opponent, int hits)
    {
        BoardManager board = Game.Battle();
        PlayableCard clam = Game.Play("FTN_GiantSpaceClam", opponent ? board.opponentSlots[0] : board.playerSlots[0]);
        // Rows: (true, 1) hurts an opponent-side clam once; (false, 0) kills a player-side clam
        // unhurt. In both cases the hand must stay empty.
        for (int i = 0; i < hits; i++) Game.Run(clam.TakeDamage(1, null));
        Game.Run(clam.Die(false));
        Assert.Empty(Singleton<PlayerHand>.Instance.CardsInHand);
    }

    [Fact]
    public void MomentumKeepsItsSavedCountUntilItsOwnIdleUpkeepOrDeath()
    {
        BoardManager board = Game.Battle();
        CardInfo info = (CardInfo)CardLoader.GetCardByName("FTN_Teumessian").Clone();
        // The singletonId "FTN_Momentum:3" presets a saved count of 3. The opponent's upkeep must
        // keep it, and death must rewrite it to "FTN_Momentum:0".
        info.mods.Add(new CardModificationInfo { singletonId = "FTN_Momentum:3" });
        PlayableCard fox = Game.Play(info, board.playerSlots[0]);
        var momentum = fox.GetComponent<FTN.Momentum>();
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(false));
        Assert.Equal(3, momentum.GetStatValues()[0]);
        Game.Run(fox.Die(false));
        Assert.Equal("FTN_Momentum:0", fox.Info.mods.Single(m => m.singletonId != null).singletonId);
    }

    [Fact]
    public void LightningBoltStillArcsFromATargetItKills()
    {
        BoardManager board = Game.Battle();
        Game.Play("FTN_Raiju", board.playerSlots[3]);
        PlayableCard tall = Game.Play(Plain("FTN_Wall"), board.opponentSlots[1]);
        CardInfo small = Plain("FTN_Wall");
        small.baseHealth = 1;
        PlayableCard beside = Game.Play(small, board.opponentSlots[2]);
        // One attack sequence from player slot 3 must leave both opposing walls dead, the 1-health
        // one included.
        Game.Run(Singleton<TurnManager>.Instance.CombatPhaseManager.SlotAttackSequence(board.playerSlots[3]));
        Assert.True(tall.Dead && beside.Dead);
    }

    [Theory]
    [InlineData(2, false, 2)]
    [InlineData(4, true, 0)]
    public void ReleaseTenantsSpillsOnlyIntoFreeSlotsAndNotWhenSacrificed(int width, bool sacrifice, int tenants)
    {
        BoardManager board = Game.Battle(width);
        PlayableCard horse = Game.Play("FTN_StalkingHorse", board.playerSlots[0]);
        // Rows: (2, false, 2), where a normal death in a two-slot battle fills both player slots
        // with Wickerthings; (4, true, 0), where a sacrifice releases none even with free slots.
        Game.Run(horse.Die(sacrifice));
        Assert.Equal(tenants, board.playerSlots.Count(s => s.Card?.Info.name == "FTN_Wickerthings"));
    }
}
