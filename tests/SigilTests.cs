/*
 * Puts each sigil on a Game.Battle board and checks its effect. The coroutines the game would
 * start are driven by Game.Run. The local Play helper clones a registered card, adds one special
 * ability and optionally an extended property, and then plays it through Game.Play. Tests change
 * the board width when a sigil needs more slots, and read state such as damageTaken, TemporaryMods
 * and slot contents to check the effect.
 */
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using Xunit;

// Each sigil from the start, on the stand-in board, fired as the game fires it.
public class SigilTests
{
    static TurnManager Turns => Singleton<TurnManager>.Instance;

    // A registered card with one more special ability and, where given, a property.
    static PlayableCard Play(string name, CardSlot slot, SpecialTriggeredAbility special, string key = null, string value = null)
    {
        // Cloning keeps the added ability and property off the registered card that later tests
        // load again.
        CardInfo info = (CardInfo)CardLoader.GetCardByName(name).Clone();
        info.specialAbilities.Add(special);
        if (key != null) info.SetExtendedProperty(key, value);
        return Game.Play(info, slot);
    }

    /// <summary>
    /// Runs one slot's attack sequence through the combat phase manager.
    /// </summary>
    static void Attack(CardSlot slot) => Game.Run(Turns.CombatPhaseManager.SlotAttackSequence(slot));

    [Fact]
    public void ShiftOnDrawTurnsTheDrawnCardIntoOneOfItsCelestials()
    {
        Game.Battle();
        Game.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(CardLoader.GetCardByName("FTN_NorthernLights")));
        // The drawn Northern Lights is replaced in hand by one of its three celestials.
        Assert.Contains(Singleton<PlayerHand>.Instance.CardsInHand.Single().Info.name, new[] { "FTN_Gaze", "FTN_Haze", "FTN_Raze" });
    }

    [Fact]
    public void LycanBiteRaisesAWerepupWhenItsPreyDies()
    {
        BoardManager board = Game.Battle();
        PlayableCard lycan = Game.Play("FTN_Lycan", board.playerSlots[1]);
        PlayableCard prey = Game.Play("FTN_Wall", board.opponentSlots[1]);
        int before = prey.Health;
        // A 1-damage bite from Lycan marks the prey without killing it.
        Game.Run(prey.TakeDamage(1, lycan));
        Assert.DoesNotContain(board.playerSlots, s => s.Card?.Info.name == "FTN_Werepup");
        // The killing blow has no source, yet the earlier bite still raises a Werepup on the
        // player's side.
        Game.Run(prey.TakeDamage(before, null));
        Assert.Single(board.playerSlots, s => s.Card?.Info.name == "FTN_Werepup");
    }

    [Fact]
    public void EscapeReturnsACardKilledInBattleToTheDeckButNotASacrifice()
    {
        BoardManager board = Game.Battle();
        var piles = (CardDrawPiles3D)Singleton<CardDrawPiles>.Instance;
        PlayableCard fled = Play("FTN_Wall", board.playerSlots[0], FTN.Escape.ability);
        // A sacrificed card with Escape does not go back to the deck.
        Game.Run(Play("FTN_Wall", board.playerSlots[1], FTN.Escape.ability).Sacrifice());
        Assert.Equal(0, piles.Deck.CardsInDeck);
        Game.Run(fled.Die(false));
        // A card killed in battle goes back into the deck and adds one card to the pile.
        Assert.Equal(1, piles.Deck.CardsInDeck);
        Assert.Single(piles.Pile.cards);
    }

    [Fact]
    public void SecondLifeLeavesItsCardBehindUnlessSacrificedOrUnnamed()
    {
        BoardManager board = Game.Battle();
        // Three cases: killed with a valid card name, sacrificed with a valid name, and killed
        // with a name that does not exist. Only the first leaves a card.
        Game.Run(Play("FTN_Wall", board.playerSlots[0], FTN.SecondLife.ability, "SecondLifeLeaveBehind", "FTN_Egg").Die(false));
        Game.Run(Play("FTN_Wall", board.playerSlots[1], FTN.SecondLife.ability, "SecondLifeLeaveBehind", "FTN_Egg").Sacrifice());
        Game.Run(Play("FTN_Wall", board.playerSlots[2], FTN.SecondLife.ability, "SecondLifeLeaveBehind", "NoSuchCard").Die(false));
        Assert.Equal("FTN_Egg", board.playerSlots[0].Card?.Info.name);
        Assert.Null(board.playerSlots[1].Card);
        Assert.Null(board.playerSlots[2].Card);
    }

    [Fact]
    public void IgniteOpponentsSetsEveryFoeBurningOnceAndEachNewcomer()
    {
        BoardManager board = Game.Battle();
        // Burning comes from another mod, so it is looked up by name.
        FTN.Util.TryFindAbility("Burning", out Ability burning);
        PlayableCard foe = Game.Play("FTN_Wall", board.opponentSlots[0]);
        PlayableCard drake = Game.Play("FTN_Firedrake", board.playerSlots[0]);
        PlayableCard late = Game.Play("FTN_Wall", board.opponentSlots[2]);
        Game.Run(Turns.DoUpkeepPhase(true));
        // The foe already on the board is set burning exactly once. The foe played after the drake
        // burns too, and the drake's own side is left alone.
        Assert.Single(foe.TemporaryMods, m => m.abilities.Contains(burning));
        Assert.True(late.HasAbility(burning));
        Assert.DoesNotContain(drake.TemporaryMods, m => m.abilities.Contains(burning));
    }

    [Fact]
    public void DoubleIndirectDamageRepeatsHitsAwayFromTheOpposingSlotOnly()
    {
        BoardManager board = Game.Battle();
        PlayableCard karkas = Game.Play("FTN_Karkas", board.playerSlots[1]);
        PlayableCard across = Game.Play("FTN_Wall", board.opponentSlots[1]);
        PlayableCard aside = Game.Play("FTN_Wall", board.opponentSlots[2]);
        // Karkas sits in slot 1. The foe across in slot 1 takes the hit once (1), while the foe in
        // slot 2 takes it twice (2).
        Game.Run(across.TakeDamage(1, karkas));
        Game.Run(aside.TakeDamage(1, karkas));
        Assert.Equal(1, across.Status.damageTaken);
        Assert.Equal(2, aside.Status.damageTaken);
    }

    [Fact]
    public void LightningBoltStrikesTheTallestFoeAndArcsToItsNeighbours()
    {
        BoardManager board = Game.Battle();
        PlayableCard raiju = Game.Play("FTN_Raiju", board.playerSlots[0]);
        PlayableCard tall = Game.Play("FTN_Wall", board.opponentSlots[2]);
        PlayableCard left = Game.Play("FTN_Egg", board.opponentSlots[1]);
        PlayableCard far = Game.Play("FTN_Egg", board.opponentSlots[0]);
        Attack(board.playerSlots[0]);
        // The tallest foe, the Wall in slot 2, takes 2 and its neighbour in slot 1 takes 1. The
        // Egg in slot 0 faces Raiju and takes its plain attack.
        Assert.Equal(2, tall.Status.damageTaken);
        Assert.Equal(1, left.Status.damageTaken);
        Assert.Equal(raiju.Attack, far.Status.damageTaken);
    }

    [Fact]
    public void PlunderStealsUpToTwoAbilitiesAndLeavesThemToAnAlly()
    {
        BoardManager board = Game.Battle();
        PlayableCard thief = Play("FTN_Wall", board.playerSlots[0], FTN.Plunder.ability);
        PlayableCard ally = Game.Play("FTN_Wall", board.playerSlots[1]);
        CardInfo rich = (CardInfo)CardLoader.GetCardByName("FTN_Wall").Clone();
        rich.abilities.AddRange(new[] { Ability.BoneDigger, Ability.Evolve, Ability.Flying });
        PlayableCard victim = PlayableCard.Spawn(rich, true);
        Game.Run(board.ResolveCardOnBoard(victim, board.opponentSlots[0]));
        // Three zero-damage hits try to steal three times. The victim has three sigils, but only
        // two different ones are taken.
        for (int i = 0; i < 3; i++) Game.Run(victim.TakeDamage(0, thief));
        var stolen = thief.TemporaryMods.SelectMany(m => m.abilities).ToList();
        Assert.Equal(2, stolen.Distinct().Count());
        Assert.All(stolen, a => Assert.False(victim.HasAbility(a)));
        // When the thief dies, the stolen sigils pass to its ally.
        Game.Run(thief.Die(false));
        Assert.All(stolen, a => Assert.True(ally.HasAbility(a)));
    }

    [Fact]
    public void DoomOnMoveMarksTheFoesItPassesWithDoomedOnce()
    {
        BoardManager board = Game.Battle();
        FTN.Util.TryFindAbility("Doomed", out Ability doomed);
        PlayableCard mover = Play("FTN_Wall", board.playerSlots[0], FTN.DoomOnMove.ability);
        PlayableCard passed = Game.Play("FTN_Wall", board.opponentSlots[1]);
        PlayableCard left = Game.Play("FTN_Wall", board.opponentSlots[3]);
        // Moving from 0 to 2 and back to 1 passes opponent slot 1 twice, but only one Doomed mod
        // is added. Slot 3 is never passed.
        Game.Run(board.AssignCardToSlot(mover, board.playerSlots[2]));
        Game.Run(board.AssignCardToSlot(mover, board.playerSlots[1]));
        Assert.Single(passed.TemporaryMods, m => m.abilities.Contains(doomed));
        Assert.NotNull(passed.GetComponent<FTN.DoomMark>());
        // The Doomed duration is written to the passed card as a property with the value "2".
        Assert.Equal("2", passed.Info.GetExtendedProperty("CustomDoomedDuration"));
        Assert.Null(left.GetComponent<FTN.DoomMark>());
    }

    [Fact]
    public void ReleaseTenantsLetsOneOutEachTurnEndAndTheRestOnDeathUpToThree()
    {
        BoardManager board = Game.Battle(5);
        PlayableCard horse = Game.Play("FTN_StalkingHorse", board.playerSlots[0]);
        // The end of the opponent's turn releases nobody.
        Game.Run(Turns.DoTurnEnd(false));
        Assert.Single(board.CardsOnBoard);
        Game.Run(Turns.DoTurnEnd(true));
        Assert.Equal(1, board.playerSlots.Count(s => s.Card?.Info.name == "FTN_Wickerthings"));
        Game.Run(horse.Die(false));
        // One Wickerthings is let out at the end of the player's turn and two more on death, for a
        // total of three.
        Assert.Equal(3, board.playerSlots.Count(s => s.Card?.Info.name == "FTN_Wickerthings"));
    }

    [Fact]
    public void DeadEndBuildsWallsAcrossTheBoardUpToFour()
    {
        BoardManager board = Game.Battle(6);
        // The override makes the walls FTN_Wall. Five turn ends on a six-wide board still build no
        // more than four.
        Play("FTN_Egg", board.playerSlots[0], FTN.DeadEnd.ability, "DeadEndOverride", "FTN_Wall");
        for (int i = 0; i < 5; i++) Game.Run(Turns.DoTurnEnd(true));
        Assert.Equal(4, board.opponentSlots.Count(s => s.Card?.Info.name == "FTN_Wall"));
    }

    [Fact]
    public void FullBellyGainsWhatItsSnareSwallowed()
    {
        BoardManager board = Game.Battle();
        PlayableCard beast = Game.Play("FTN_QuestingBeast", board.playerSlots[0]);
        PlayableCard prey = Game.Play("FTN_Lycan", board.opponentSlots[0]);
        int attack = beast.Attack, health = beast.MaxHealth;
        Game.Run(beast.TakeDamage(1, prey));
        // Two updates let the swallowed Lycan be digested, for +2 attack and +4 max health.
        beast.GetComponent<FTN.FullBelly>().ManagedUpdate();
        beast.GetComponent<FTN.FullBelly>().ManagedUpdate();
        Assert.Equal((attack + 2, health + 4), (beast.Attack, beast.MaxHealth));
    }

    [Fact]
    public void GrowUpRollsAnEvolutionSharingATribeAndKeepsAnExistingTimer()
    {
        BoardManager board = Game.Battle();
        CardInfo wolf = (CardInfo)CardLoader.GetCardByName("FTN_Lycan").Clone();
        wolf.metaCategories.Add(CardMetaCategory.ChoiceNode);
        // A ChoiceNode clone of Lycan is added so a candidate sharing a tribe exists. It is
        // removed in the finally block.
        CardLoader.AllData.Add(wolf);
        try
        {
            PlayableCard pup = Play("FTN_Werepup", board.playerSlots[0], FTN.GrowUp.ability);
            Assert.True(pup.Info.tribes.Any(pup.Info.evolveParams.evolution.IsOfTribe));
            Assert.NotEqual("FTN_Werepup", pup.Info.evolveParams.evolution.name);
            // The Werepup's own evolve timer is kept rather than replaced by the rolled evolution.
            Assert.Equal(1, pup.Info.evolveParams.turnsToEvolve);
        }
        finally { CardLoader.AllData.Remove(wolf); }
    }

    [Fact]
    public void ChiGathersEachUpkeepUpToFourThenPowersurgeStrikesEveryFoeAndSpendsIt()
    {
        BoardManager board = Game.Battle();
        PlayableCard byakko = Game.Play("FTN_Byakko", board.playerSlots[0]);
        PlayableCard a = Game.Play("FTN_Wall", board.opponentSlots[1]), b = Game.Play("FTN_Wall", board.opponentSlots[3]);
        // Five upkeeps raise attack by Chi but stop at 4.
        for (int i = 0; i < 5; i++) Game.Run(Turns.DoUpkeepPhase(true));
        Assert.Equal(4, byakko.Attack);
        var surge = byakko.GetComponent<FTN.Powersurge>();
        Assert.True(byakko.HasAbility(FTN.Powersurge.ability) && surge.CanActivate());
        Game.Run(surge.Activate());
        // Powersurge hits each foe for the 4 gathered Chi. Then attack drops to 0 and the sigil is
        // gone, so it cannot fire again.
        Assert.Equal((4, 4), (a.Status.damageTaken, b.Status.damageTaken));
        Assert.Equal(0, byakko.Attack);
        Assert.False(byakko.HasAbility(FTN.Powersurge.ability));
        Assert.False(surge.CanActivate());
    }

    [Fact]
    public void StoneborneIsPaidOnlyWithTerrainAndTakesTheFormOfTheStoneSacrificed()
    {
        BoardManager board = Game.Battle();
        CardInfo info = CardLoader.GetCardByName("FTN_Gargoyle");
        // This property maps sacrificing FTN_Wall to taking the form of FTN_GargoyleGold.
        info.SetExtendedProperty("StoneborneFromFTN_Wall", "FTN_GargoyleGold");
        PlayableCard gargoyle = PlayableCard.Spawn(info);
        PlayableCard beast = Game.Play("FTN_Lycan", board.playerSlots[1]);
        // Lycan is not terrain, so it cannot pay. The Gargoyle becomes playable only once a Wall
        // is on the board.
        Assert.False(gargoyle.CanPlay());
        PlayableCard wall = Game.Play("FTN_Wall", board.playerSlots[0]);
        Assert.True(gargoyle.CanPlay());
        // While the Gargoyle is asking for a sacrifice, only terrain can be chosen.
        board.CurrentSacrificeDemandingCard = gargoyle;
        Assert.False(beast.CanBeSacrificed);
        Assert.True(wall.CanBeSacrificed);
        Game.Run(wall.Sacrifice());
        Game.Run(board.ResolveCardOnBoard(gargoyle, board.playerSlots[0]));
        Assert.Equal("FTN_GargoyleGold", gargoyle.Info.name);
    }

    [Fact]
    public void MomentumCountsSpacesMovedAndResetsAfterATurnStandingStill()
    {
        BoardManager board = Game.Battle();
        PlayableCard fox = Game.Play("FTN_Teumessian", board.playerSlots[0]);
        var momentum = fox.GetComponent<FTN.Momentum>();
        momentum.ManagedUpdate();
        // Moving from slot 0 to slot 2 is two spaces. The ManagedUpdate calls before and after let
        // the sigil see the move.
        Game.Run(board.AssignCardToSlot(fox, board.playerSlots[2]));
        momentum.ManagedUpdate();
        Game.Run(Turns.DoUpkeepPhase(true));
        Assert.Equal(2, momentum.GetStatValues()[0]);
        Game.Run(Turns.DoUpkeepPhase(true));
        // A turn without moving resets the count to 0.
        Assert.Equal(0, momentum.GetStatValues()[0]);
    }

    [Fact]
    public void PearlSpewerGrowsPearlsWhenHurtAndSpillsThemIntoTheHandOnDeath()
    {
        BoardManager board = Game.Battle();
        PlayableCard clam = Game.Play("FTN_GiantSpaceClam", board.playerSlots[0]);
        for (int i = 0; i < 4; i++) Game.Run(clam.TakeDamage(1, null));
        // Damage grows pearls inside the clam but puts nothing in hand until it dies.
        Assert.Empty(Singleton<PlayerHand>.Instance.CardsInHand);
        Game.Run(clam.Die(false));
        var pearls = Singleton<PlayerHand>.Instance.CardsInHand;
        Assert.Equal(new[] { "FTN_VoidPearl", "FTN_VoidPearl", "FTN_VoidPearl" }, pearls.Select(p => p.Info.name));
        // Three pearls come out, with health bonuses of 3, 2 and 1 in that order.
        Assert.Equal(new[] { 3, 2, 1 }, pearls.Select(p => p.Info.Mods.Sum(m => m.healthAdjustment)));
    }

    [Fact]
    public void LabyrinthTurnsTheBoardClockwiseAndItsBearerSparesItsOwner()
    {
        BoardManager board = Game.Battle();
        PlayableCard minotaur = Game.Play("FTN_Minotaur", board.opponentSlots[3]);
        PlayableCard mine = Game.Play("FTN_Lycan", board.playerSlots[0]);
        Game.Run(Turns.DoUpkeepPhase(false));
        // A clockwise turn moves the Minotaur from opponent slot 3 to player slot 3, and the
        // player's card from slot 0 to opponent slot 0.
        Assert.Equal((board.playerSlots[3], board.opponentSlots[0]), (minotaur.Slot, mine.Slot));
        Assert.False(minotaur.OpponentCard);
        Game.Run(Turns.CombatPhaseManager.SlotAttackSequence(minotaur.Slot));
        // The Minotaur now stands on the player's side, yet its attack deals no damage because it
        // spares its owner.
        Assert.Equal(0, Turns.CombatPhaseManager.DamageDealtThisPhase);
    }
}
