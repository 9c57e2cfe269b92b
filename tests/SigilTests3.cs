/*
 * Checks card sigils and special abilities by setting up small battles and asserting where cards
 * end up. Each test starts a battle with Game.Battle and builds bare cards with Card, With,
 * Costing or GameCard. It places them in player or opponent slots, runs one turn phase or
 * coroutine through Game.Run, and then asserts on slots, the hand, the side deck, the run deck or
 * card stats. Cards must be placed before the phase runs, because the sigils react to what is on
 * the board at that moment.
 */
using System.Collections;
using System.Linq;
using DiskCardGame;
using Xunit;

public class SigilTests3
{
    /// <summary>
    /// The singleton is read on every access, so each test gets the TurnManager of the battle it
    /// just started.
    /// </summary>
    static TurnManager Turns => Singleton<TurnManager>.Instance;
    static CardInfo Card(string name, int attack = 1, int health = 1)
    {
        // Works on a clone of FTN_Wall rather than on the object GetCardByName returns, so the
        // edits below act on that clone.
        CardInfo info = (CardInfo)CardLoader.GetCardByName("FTN_Wall").Clone();
        info.name = name; info.baseAttack = attack; info.baseHealth = health;
        // Every list the template might carry is emptied and cost is zeroed, so only the sigils a
        // test adds can act; for example, Card("Weak", 1, 3) is a plain 1/3 that costs nothing.
        info.abilities.Clear(); info.specialAbilities.Clear(); info.traits.Clear(); info.tribes.Clear(); info.cost = 0;
        return info;
    }
    /// <summary>
    /// Appends to the existing ability list and returns the same object, so it can wrap Card(...)
    /// inline; calling it twice with the same ability adds it twice.
    /// </summary>
    static CardInfo With(CardInfo info, params Ability[] abilities) { info.abilities.AddRange(abilities); return info; }

    [Fact]
    public void RestlessReturnsToHandAtALaterUpkeepWhenUnopposed()
    {
        BoardManager board = Game.Battle();
        PlayableCard card = Game.Play(With(Card("Walker"), FTN.Restless.ability), board.playerSlots[0]);
        // True selects the player's upkeep, and opponent slot 0 is empty, so the Restless card is
        // unopposed and leaves the board for the hand.
        Game.Run(Turns.DoUpkeepPhase(true));
        Assert.Null(board.playerSlots[0].Card);
        Assert.Contains(Singleton<PlayerHand>.Instance.CardsInHand, c => c.Info.name == "Walker");
    }

    [Fact]
    public void RestlessStaysWhenOpposedOrAtTheOpponentsUpkeep()
    {
        BoardManager board = Game.Battle();
        PlayableCard opposed = Game.Play(With(Card("Opposed"), FTN.Restless.ability), board.playerSlots[1]);
        PlayableCard free = Game.Play(With(Card("Free"), FTN.Restless.ability), board.playerSlots[0]);
        Game.Play(Card("Foe"), board.opponentSlots[1]);
        // At the opponent's upkeep even the unopposed card in slot 0 stays; at the player's upkeep
        // that follows, the card in slot 1 stays because Foe sits across from it.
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
        // Foe is in opponent slot 1, not across from Mari Lwyd in slot 0, so it is not the card
        // she takes.
        Game.Play(Card("Foe"), board.opponentSlots[1]);
        PlayableCard host = Game.Play(Card("Weak", 1, 3), board.opponentSlots[0]);
        Game.Run(Turns.DoUpkeepPhase(true));
        // The taken card is the same PlayableCard object, moved to the player's side with
        // OpponentCard cleared, and Mari Lwyd goes to the hand.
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
        // In the first case Trait.None is added and attack 2 alone causes the refusal; in the
        // second case attack is 0 and only the Gem trait causes it.
        CardInfo info = Card("Host", attack, 3); info.traits.Add(trait);
        PlayableCard host = Game.Play(info, board.opponentSlots[0]);
        Game.Run(Turns.DoUpkeepPhase(true));
        Assert.Same(mari, board.playerSlots[0].Card);
        Assert.Same(host, board.opponentSlots[0].Card);
    }

    [Fact]
    public void CheshireGrinTurnsBackIntoCheshireInsteadOfDying()
    {
        BoardManager board = Game.Battle();
        // Doomed is added so that the player's turn end would normally kill the card.
        PlayableCard grin = Game.Play(With(CardLoader.GetCardByName("FTN_CheshireGrin"), NevernamedsSigils.Doomed.ability), board.playerSlots[0]);
        Game.Run(Turns.DoTurnEnd(true));
        Assert.False(grin.Dead);
        Assert.Same(grin, board.playerSlots[0].Card);
        // The same PlayableCard stays in the slot and only its info changes to FTN_Cheshire, so
        // the card is transformed rather than replaced.
        Assert.Equal("FTN_Cheshire", grin.Info.name);
    }

    [Fact]
    public void DoomedWithoutAKnownReturnCardDiesAsUsual()
    {
        BoardManager board = Game.Battle();
        CardInfo info = With(CardLoader.GetCardByName("FTN_CheshireGrin"), NevernamedsSigils.Doomed.ability);
        // The return target names a card that does not exist, so the lookup finds nothing and
        // Doomed kills the card as usual.
        info.extensionTable["ReturnBeforeDoomedInto"] = "NoSuchCard";
        PlayableCard grin = Game.Play(info, board.playerSlots[0]);
        Game.Run(Turns.DoTurnEnd(true));
        Assert.True(grin.Dead);
    }

    /// <summary>
    /// The defaults of 0 attack and 3 health mean these targets never strike back and survive a
    /// 1-damage hit, so a health of 2 marks exactly one hit.
    /// </summary>
    static CardInfo Costing(string name, int blood, int attack = 0, int health = 3) { CardInfo c = Card(name, attack, health); c.cost = blood; return c; }
    static CardInfo GameCard(string name)
    {
        // A placeholder 0/1 is registered only when the name is not found yet, and Squirrel also
        // gets the Squirrel tribe; repeat calls return the card already registered.
        if (CardLoader.GetCardByName(name) == null) { CardInfo c = Card(name, 0, 1); if (name == "Squirrel") c.tribes.Add(Tribe.Squirrel); CardLoader.AllData.Add(c); }
        return CardLoader.GetCardByName(name);
    }
    /// <summary>
    /// The cast gives access to Deck, SideDeck and DrawOpeningHand, and it throws if the battle set
    /// up a different CardDrawPiles type.
    /// </summary>
    static CardDrawPiles3D Piles => (CardDrawPiles3D)Singleton<CardDrawPiles>.Instance;

    [Fact]
    public void HowlBuffsCanineAlliesWhoStrikeBackAtItsAttacker()
    {
        BoardManager board = Game.Battle();
        Game.Play(With(Card("Howler", 0, 5), FTN.Howl.ability), board.playerSlots[0]);
        CardInfo wolf = Card("Wolf", 1, 1); wolf.tribes.Add(Tribe.Canine);
        PlayableCard ally = Game.Play(wolf, board.playerSlots[2]);
        PlayableCard striker = Game.Play(Card("Striker", 1, 5), board.opponentSlots[0]);
        // The 1/1 Canine is already 2/2 right after it is placed, even though slot 2 is not next
        // to the Howler in slot 0.
        Assert.Equal((2, 2), (ally.Attack, ally.Health));
        Game.Run(Turns.DoCombatPhase(false));
        // Striker hits the Howler across from it, and its health falls from 5 to 3, which is the 2
        // attack of the buffed wolf striking back.
        Assert.Equal(3, striker.Health);
    }

    [Fact]
    public void BloodseekerStrikesTheCostliestNearestFoe()
    {
        BoardManager board = Game.Battle();
        Game.Play(With(Card("Seeker", 1, 1), FTN.Bloodseeker.ability), board.playerSlots[1]);
        PlayableCard near = Game.Play(Costing("Near", 2), board.opponentSlots[0]);
        PlayableCard cheap = Game.Play(Costing("Cheap", 1), board.opponentSlots[2]);
        PlayableCard far = Game.Play(Costing("Far", 2), board.opponentSlots[3]);
        Game.Run(Turns.DoCombatPhase(true));
        // The seeker in slot 1 has three choices: Near (cost 2, one slot away), Cheap (cost 1, one
        // slot away) and Far (cost 2, two slots away). Only Near drops from 3 to 2, so cost
        // decides first and distance breaks the tie.
        Assert.Equal((2, 3, 3), (near.Health, cheap.Health, far.Health));
        // The opposing slot is empty, yet no direct damage is counted, because the strike went to
        // a card.
        Assert.Equal(0, Turns.CombatPhaseManager.DamageDealtThisPhase);
    }

    [Fact]
    public void BloodseekerWithNoCostlyFoeAttacksAsUsual()
    {
        BoardManager board = Game.Battle();
        Game.Play(With(Card("Seeker", 1, 1), FTN.Bloodseeker.ability), board.playerSlots[1]);
        PlayableCard free = Game.Play(Costing("Free", 0), board.opponentSlots[0]);
        Game.Run(Turns.DoCombatPhase(true));
        // No foe has a cost, so the seeker attacks the empty slot across from it: Free stays at 3
        // and 1 damage goes through.
        Assert.Equal(3, free.Health);
        Assert.Equal(1, Turns.CombatPhaseManager.DamageDealtThisPhase);
    }

    [Theory]
    [InlineData(Trait.None, true)]
    [InlineData(Trait.Terrain, false)]
    public void KrampusSacksAFoeThatStruckDirectlyButNoTerrain(Trait trait, bool sacked)
    {
        BoardManager board = Game.Battle();
        Game.Play("FTN_Krampus", board.playerSlots[0]);
        CardInfo info = Card("Raider", 1, 1); info.traits.Add(trait);
        // Player slot 1 is empty, so the Raider strikes directly during the opponent's combat
        // phase.
        PlayableCard raider = Game.Play(info, board.opponentSlots[1]);
        Game.Run(Turns.DoCombatPhase(false));
        Game.Run(Turns.DoTurnEnd(false));
        // At the opponent's turn end the raider is removed, unless it is Terrain.
        Assert.Equal(sacked, board.opponentSlots[1].Card == null);
    }

    [Theory]
    [InlineData(true, 4)]
    [InlineData(false, 3)]
    public void KoboldInTheDeckAddsACostlyCardToTheOpeningHand(bool kobold, int drawn)
    {
        Game.Battle();
        // Kobold goes only into the run deck and not into the draw pile, so its effect comes from
        // the deck list.
        if (kobold) RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Kobold"));
        // Costly is the only card with a cost, and without Kobold the three-card hand does not
        // include it; with Kobold the hand grows to four and includes Costly.
        Piles.Deck.Cards.AddRange(new[] { Card("A"), Card("B"), Card("C"), Card("Free"), Costing("Costly", 1) });
        Game.Run(Piles.DrawOpeningHand());
        var hand = Singleton<PlayerHand>.Instance.CardsInHand.Select(c => c.Info.name).ToList();
        Assert.Equal(drawn, hand.Count);
        Assert.Equal(kobold, hand.Contains("Costly"));
    }

    /// <summary>
    /// A 1/1 whose only special ability is MergeWithAnyCard, used as the merge host below.
    /// </summary>
    static CardInfo Merger() { CardInfo host = Card("Host", 1, 1); host.specialAbilities.Add(FTN.MergeWithAnyCard.ability); return host; }

    [Fact]
    public void MergeWithAnyCardGraftsAnyDeckCardOntoTheHost()
    {
        Game.Battle();
        CardInfo host = Merger(), food = With(Card("Food", 2, 3), Ability.Flying);
        RunState.Run.playerDeck.AddCard(host); RunState.Run.playerDeck.AddCard(food);
        // Food is passed first here, and the later test passes the host first; in both cases the
        // card with MergeWithAnyCard is the one that receives the graft.
        CardInfo merged = new UnityEngine.GameObject("Merge").AddComponent<DuplicateMergeSequencer>().MergeCards(food, host);
        Assert.Same(host, merged);
        // The stats add up: host 1/1 plus food 2/3 gives 3/4. The food also leaves the run deck,
        // so only the host remains.
        Assert.Equal((3, 4), (host.Attack, host.Health));
        Assert.True(host.HasAbility(Ability.Flying));
        Assert.Equal(new[] { host }, RunState.Run.playerDeck.Cards);
    }

    [Fact]
    public void MergeWithAnyCardOffersTheHostPairedWithEachEligibleCardSorted()
    {
        Game.Battle();
        CardInfo host = Merger(), rare = Card("Rare"); rare.onePerDeck = true;
        foreach (CardInfo c in new[] { host, Card("B"), Card("A"), rare }) RunState.Run.playerDeck.AddCard(c);
        var slot = new UnityEngine.GameObject("Slot").AddComponent<SelectCardFromDeckSlot>();
        new UnityEngine.GameObject("Merge").AddComponent<DuplicateMergeSequencer>().OnSlotSelected(slot);
        // The offer is a flat list of pairs: the host with each eligible card, sorted by name. The
        // one-per-deck Rare is left out, and the host is never paired with itself.
        Assert.Equal(new[] { "Host", "A", "Host", "B" }, slot.offered.Select(c => c.name));
    }

    [Fact]
    public void MergeWithAnyCardStopsAtFourGraftedSigilsAndRefusesAOnePerDeckFood()
    {
        Game.Battle();
        var merge = new UnityEngine.GameObject("Merge").AddComponent<DuplicateMergeSequencer>();
        CardInfo host = Merger(), food = With(Card("Food"), Ability.Flying, Ability.Strafe);
        // The host already carries three sigils from an earlier duplicate merge, so only one more
        // can be grafted.
        host.mods.Add(new CardModificationInfo { fromDuplicateMerge = true, abilities = { Ability.Evolve, Ability.Submerge, Ability.Sacrificial } });
        CardInfo rare = With(Card("Rare", 5, 5), Ability.BoneDigger); rare.onePerDeck = true;
        RunState.Run.playerDeck.AddCard(host); RunState.Run.playerDeck.AddCard(food); RunState.Run.playerDeck.AddCard(rare);
        merge.MergeCards(host, food);
        Assert.True(host.HasAbility(Ability.Flying));
        // Flying becomes the fourth grafted sigil, and Strafe from the same food is dropped at the
        // limit.
        Assert.False(host.HasAbility(Ability.Strafe));
        merge.MergeCards(host, rare);
        Assert.False(host.HasAbility(Ability.BoneDigger));
        // Attack 2 is the host's 1 plus the first food's 1; the one-per-deck Rare adds neither its
        // 5 attack nor BoneDigger.
        Assert.Equal(2, host.Attack);
    }

    [Theory]
    [InlineData(1, 2)]
    [InlineData(0, 0)]
    public void FlittingHidesInTheSideDeckUnlessItIsEmpty(int side, int after)
    {
        BoardManager board = Game.Battle();
        for (int i = 0; i < side; i++) Piles.SideDeck.AddCard(Card("Side"));
        PlayableCard card = Game.Play(With(Card("Flitter"), FTN.Flitting.ability), board.playerSlots[0]);
        // False marks the death as not a sacrifice.
        Game.Run(card.Die(false));
        Assert.Equal(after, Piles.SideDeck.CardsInDeck);
        // With one card already in the side deck, the dying Flitter joins it and the count becomes
        // 2; with an empty side deck it does not hide at all.
        Assert.Equal(after > 0, Piles.SideDeck.Cards.Any(c => c.name == "Flitter"));
    }

    [Fact]
    public void PlayDeadDisguiseFlitsBackAsADisguiseWhenItDies()
    {
        BoardManager board = Game.Battle();
        GameCard("Squirrel");
        // The side deck is filled first, because the previous test shows a hiding card needs a
        // non-empty side deck.
        Piles.SideDeck.AddCard(Card("Side"));
        CardInfo disguise = Card("Squirrel"); disguise.specialAbilities.Add(FTN.PlayDead.ability);
        Game.Run(Game.Play(disguise, board.playerSlots[0]).Die(false));
        CardInfo hidden = Piles.SideDeck.Cards.Last();
        Assert.Equal("Squirrel", hidden.name);
        // The card that goes into the side deck keeps both the Squirrel name and PlayDead, so it
        // can play dead again.
        Assert.Contains(FTN.PlayDead.ability, hidden.SpecialAbilities);
    }

    [Fact]
    public void BoggartSharesItsGainedSigilsWithSquirrels()
    {
        BoardManager board = Game.Battle();
        // GameCard gives Squirrel the Squirrel tribe, which is how this card is recognised as a
        // squirrel.
        PlayableCard squirrel = Game.Play(GameCard("Squirrel"), board.playerSlots[1]);
        PlayableCard boggart = Game.Play("FTN_Boggart", board.playerSlots[0]);
        boggart.AddTemporaryMod(new CardModificationInfo(Ability.Strafe));
        // ManagedUpdate is called directly, so the sharing happens inside the test without waiting
        // for a frame.
        boggart.GetComponent<FTN.ShareWithSquirrels>().ManagedUpdate();
        Assert.True(squirrel.HasAbility(Ability.Strafe));
    }

    [Theory]
    [InlineData(null, "FTN_RearmingTrap")]
    [InlineData("NoSuchCard", "Trap")]
    public void TrapmakerSetsATrapFacingAFoe(string trap, string made)
    {
        BoardManager board = Game.Battle();
        GameCard("Trap");
        CardInfo maker = CardLoader.GetCardByName("FTN_Machination");
        // Without an override the trap is FTN_RearmingTrap; an override naming no card falls back
        // to the registered card named Trap.
        if (trap != null) maker.extensionTable["TrapmakerTrapOverride"] = trap;
        Game.Play(maker, board.playerSlots[0]);
        Game.Play(Card("Foe"), board.opponentSlots[2]);
        Game.Play(Card("Blocked"), board.playerSlots[3]); Game.Play(Card("Foe2"), board.opponentSlots[3]);
        Game.Run(Turns.DoTurnEnd(true));
        // The trap appears across from Foe in opponent slot 2. Slot 1 stays empty because nothing
        // opposes it, and slot 3 keeps the card that already held it.
        Assert.Equal(made, board.playerSlots[2].Card?.Info.name);
        Assert.Null(board.playerSlots[1].Card);
        Assert.Equal("Blocked", board.playerSlots[3].Card.Info.name);
    }

    [Fact]
    public void ShoggothAbsorbsAChosenCreatureOncePerTurnLeavingNegativeSigils()
    {
        BoardManager board = Game.Battle();
        PlayableCard shog = Game.Play("FTN_Shoggoth", board.playerSlots[0]);
        Game.Play(With(Card("Prey", 2, 3), FTN.Sack.ability, FTN.Restless.ability), board.opponentSlots[1]);
        var unknowable = shog.GetComponent<FTN.Unknowable>();
        // The target slot is set on the board before Activate runs, and the absorbed card is taken
        // from that slot.
        board.playerTarget = board.opponentSlots[1];
        Assert.True(unknowable.CanActivate());
        Game.Run(unknowable.Activate());
        Assert.Null(board.opponentSlots[1].Card);
        // After absorbing the 2/3 prey, the Shoggoth is 2/5; it keeps Sack but does not keep
        // Restless.
        Assert.Equal((2, 5), (shog.Attack, shog.Health));
        Assert.True(shog.HasAbility(FTN.Sack.ability));
        Assert.False(shog.HasAbility(FTN.Restless.ability));
        Game.Play(Card("Next"), board.opponentSlots[2]);
        // A new foe is on the board, yet activation is refused in the same turn.
        Assert.False(unknowable.CanActivate());
    }

    [Fact]
    public void ShoggothCannotAbsorbTerrain()
    {
        BoardManager board = Game.Battle();
        PlayableCard shog = Game.Play("FTN_Shoggoth", board.playerSlots[0]);
        CardInfo rock = Card("Rock", 0, 5); rock.traits.Add(Trait.Terrain);
        Game.Play(rock, board.opponentSlots[1]);
        var unknowable = shog.GetComponent<FTN.Unknowable>();
        // A board holding only Terrain leaves nothing to absorb, so activation is refused.
        Assert.False(unknowable.CanActivate());
        Game.Play(Card("Prey"), board.opponentSlots[2]);
        board.playerTarget = board.opponentSlots[1];
        Game.Run(unknowable.Activate());
        // Even with another card present, targeting the Terrain slot leaves the rock in place and
        // the Shoggoth's attack unchanged.
        Assert.NotNull(board.opponentSlots[1].Card);
        Assert.Equal(0, shog.Attack);
    }

    [Fact]
    public void UnknowablePageWrithesUntilAnotherAbilityIsShown()
    {
        Game.Battle();
        var page = new UnityEngine.GameObject("Page").AddComponent<AbilityPageContent>();
        page.ShowAbility(FTN.Unknowable.ability);
        // The WrithingText component is read from the page object after the Unknowable page is
        // shown, and it is turned off once another ability is shown.
        var writhing = page.GetComponent<FTN.WrithingText>();
        Assert.True(writhing.enabled);
        page.ShowAbility(FTN.Restless.ability);
        Assert.False(writhing.enabled);
    }

    [Fact]
    public void RememberedCardNameWrithesWhenShown()
    {
        Game.Start();
        var shown = new UnityEngine.GameObject("Card").AddComponent<CardDisplayer3D>();
        // The private nameText field is read by reflection, so the test can inspect the mesh the
        // displayer builds.
        var text = (TMPro.TextMeshPro)typeof(CardDisplayer3D).GetField("nameText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(shown);
        shown.SetName("PLAIN");
        // For a plain name no characters are counted, so the text info is not filled in.
        Assert.Equal(0, text.textInfo.characterCount);
        FTN.Unknowable_CardName.Remember("WRITHING");
        shown.SetName("WRITHING");
        // For a remembered name the mesh is filled in as soon as the name is set, so its first
        // vertex is no longer at zero.
        Assert.NotEqual(UnityEngine.Vector3.zero, text.textInfo.meshInfo[0].vertices[0]);
    }

    [Fact]
    public void RearmTrapKilledByAFoeIsSetAgainButNotOnASacrificeOrAnAllysBlow()
    {
        BoardManager board = Game.Battle();
        GameCard("Trap");
        PlayableCard ally = Game.Play(Card("Ally"), board.playerSlots[0]);
        Game.Play(Card("Foe"), board.opponentSlots[1]);
        Game.Play("FTN_RearmingTrap", board.playerSlots[1]);
        // Only opponent slot 1 attacks, so Foe kills the trap, and a card named Trap is set again
        // in slot 1.
        Game.Run(Turns.CombatPhaseManager.SlotAttackSequence(board.opponentSlots[1]));
        Assert.Equal("Trap", board.playerSlots[1].Card?.Info.name);
        // Three deaths are tried: a sacrifice, a blow from an allied card, and a death with no
        // attacker. After each one, slot 2 stays empty, so it can be reused on the next pass.
        foreach (System.Func<PlayableCard, IEnumerator> death in new System.Func<PlayableCard, IEnumerator>[] { t => t.Sacrifice(), t => t.TakeDamage(1, ally), t => t.Die(false) })
        {
            Game.Run(death(Game.Play("FTN_RearmingTrap", board.playerSlots[2])));
            Assert.Null(board.playerSlots[2].Card);
        }
    }
}
