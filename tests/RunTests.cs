/*
 * Covers the run-level hooks: the secret Friend battle and its egg and tree, guards on slot
 * assignment, elusive rares and Krampus, the campfire ban decal, the Totem Pole, the Afterlife
 * override, Old Debt at the removal altar, dust on undrawn cards, and the hidden Boggart. Each
 * test begins with Game.Battle, which gives it a new board, managers and RunState. SecretBattle
 * keeps its claimed id in static state, so tests that touch it end any leftover claim first.
 * Config values a test changes are set back in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using UnityEngine;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Clears a secret battle claim left by an earlier test, which would otherwise make TryStart
    /// refuse.
    /// </summary>
    static void EndSecret() => FTN.SecretBattle.End();

    [Fact]
    public void SecretBattleClaimsOneIdUntilTheEncounterIsBuiltOrCleanedUp()
    {
        Game.Battle(); EndSecret();
        // The first claim succeeds. While "A" holds it, a claim under another id is refused.
        Assert.True(FTN.SecretBattle.TryStart("A", new CardBattleNodeData()));
        Assert.False(FTN.SecretBattle.TryStart("B", new CardBattleNodeData()));
        Assert.True(FTN.SecretBattle.Is("A"));
        // Building the encounter uses up the claim.
        EncounterBuilder.Build(new CardBattleNodeData());
        Assert.Null(FTN.SecretBattle.Current);

        // Second path: a claim that is never built is dropped by the turn cleanup phase instead.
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
        // Activator makes a default instance of each node type. Both types are cast to
        // CardBattleNodeData, yet the claim is refused and nothing is recorded.
        Assert.False(FTN.SecretBattle.TryStart("A", (CardBattleNodeData)System.Activator.CreateInstance(node)));
        Assert.Null(FTN.SecretBattle.Current);
    }

    [Fact]
    public void UnassignGuardKeepsTheSlotOfTheCardThatNowHoldsIt()
    {
        BoardManager board = Game.Battle();
        PlayableCard stale = Game.Play("FTN_Shoggoth", board.playerSlots[0]);
        PlayableCard holder = PlayableCard.Spawn(CardLoader.GetCardByName("FTN_Shoggoth"));
        // Links the slot and the new card by hand, so slot 0 now belongs to holder while stale
        // still points at it.
        board.playerSlots[0].Card = holder; holder.Slot = board.playerSlots[0];
        // stale no longer owns the slot, so unassigning it must leave the slot's card alone.
        stale.UnassignFromSlot();
        Assert.Same(holder, board.playerSlots[0].Card);
        // stale even keeps its own Slot reference, so the guard skips the whole unassign, not just
        // the clearing of the slot.
        Assert.Same(board.playerSlots[0], stale.Slot);

        // The real occupant still unassigns normally.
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
        // Moving stale away must not clear slot 0, which now belongs to holder. Slot 1 still takes
        // stale.
        Game.Run(board.AssignCardToSlot(stale, board.playerSlots[1]));
        Assert.Same(holder, board.playerSlots[0].Card);
        Assert.Same(stale, board.playerSlots[1].Card);
    }

    [Fact]
    public void ElusiveCardLeavesTheRarePoolAndReplacesARareChoiceWhenItsRollHits()
    {
        Game.Battle();
        // Shoggoth is elusive: it has no Rare category, so it reaches rare choices only through
        // the roll.
        Assert.DoesNotContain(CardMetaCategory.Rare, CardManager.AllCardsCopy.First(c => c.name == "FTN_Shoggoth").metaCategories);
        // With the odds at 1 the roll is expected to hit on this generation. The finally block
        // puts the odds back to 0.
        FTN.FTNConfig.ElusiveRareOdds.Value = 1;
        try
        {
            List<CardChoice> choices = new Part1RareChoiceGenerator().GenerateChoices(7);
            Assert.Contains(choices, c => c.CardInfo.name == "FTN_Shoggoth");
            // Once the elusive card is in the deck, it is not offered again even though the roll
            // still hits.
            RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Shoggoth"));
            Assert.DoesNotContain(new Part1RareChoiceGenerator().GenerateChoices(7), c => c.CardInfo.name == "FTN_Shoggoth");
        }
        finally { FTN.FTNConfig.ElusiveRareOdds.Value = 0; }
    }

    [Fact]
    public void CampfireBanDecalMarksBannedCardsUnlessHidden()
    {
        Game.Battle();
        List<CardInfo> cards = CardManager.AllCardsCopy;
        // The decal is a private static field, so the test reads it by reflection.
        var decal = (Texture)AccessTools.Field(typeof(FTN.PreventCampfire), "decal").GetValue(null);
        Assert.Contains(decal, cards.First(c => c.name == "FTN_Shoggoth").Decals);
        // Friend is the hidden case and does not carry the ban mark.
        Assert.DoesNotContain(decal, cards.First(c => c.name == "FTN_Friend").Decals);
    }

    [Fact]
    public void TotemPoleGivesItsSigilsToAnAllyOfACarriedTribe()
    {
        BoardManager board = Game.Battle();
        // Canine is now a carried totem tribe.
        RunState.Run.totemTops.Add(Tribe.Canine);
        PlayableCard pole = Game.Play("FTN_TotemPole", board.playerSlots[0]);
        // Gives the pole a sigil it does not print, so the test can see the pole pass it on.
        pole.AddTemporaryMod(new CardModificationInfo(Ability.Flying));
        // The card is cloned so adding the tribe does not change the registered Shoggoth that
        // other tests use.
        CardInfo dog = (CardInfo)CardLoader.GetCardByName("FTN_Shoggoth").Clone();
        dog.tribes.Add(Tribe.Canine);
        PlayableCard ally = PlayableCard.Spawn(dog);
        Game.Run(board.ResolveCardOnBoard(ally, board.playerSlots[1]));
        Assert.Contains(Ability.Flying, ally.AllAbilities());
        // The pole passes on its other sigils but not Totemic itself.
        Assert.DoesNotContain(FTN.TotemCarvings.Totemic, ally.AllAbilities());

        // A card without a carried tribe gets nothing from the pole.
        PlayableCard stranger = Game.Play("FTN_Shoggoth", board.playerSlots[2]);
        Assert.DoesNotContain(Ability.Flying, stranger.AllAbilities());
    }

    [Fact]
    public void AfterlifeReplaysTheOverrideCardSpectralAndFree()
    {
        Game.Battle();
        PlayableCard cat = PlayableCard.Spawn(CardLoader.GetCardByName("FTN_Cheshire"));
        // Adding the Afterlife sigil to Cheshire gives Cheshire Grin as its spectral card in place
        // of the sigil's usual one.
        var afterlife = cat.gameObject.AddComponent<NevernamedsSigils.Afterlife>();
        CardInfo grin = afterlife.SpectralCard;
        Assert.Equal("FTN_CheshireGrin", grin.name);
        Assert.Contains(NevernamedsSigils.Immaterial.ability, grin.Abilities);
        Assert.Contains(NevernamedsSigils.Doomed.ability, grin.Abilities);
        // The summed blood, bones and energy cost must be 0, so the replayed card is free.
        Assert.Equal(0, grin.BloodCost + grin.BonesCost + grin.EnergyCost);
    }

    [Fact]
    public void EggFromTheSecretTreeBringsTheFriendBattleAndAWinKeepsTheFriend()
    {
        BoardManager board = Game.Battle(); EndSecret();
        // With the chance at 1, a plain "Tree" in the player's terrain becomes the secret
        // FTN_Tree.
        FTN.FTNConfig.TreeChance.Value = 1;
        // The null in slot 0 checks that empty slots pass through without error.
        var terrain = EncounterBuilder.BuildTerrainCondition(new CardInfo[] { null, new CardInfo { name = "Tree" } }, new CardInfo[2]);
        Assert.Equal("FTN_Tree", terrain.cardsInPlayerSlots[1].name);

        // Having the egg in the deck is what turns the next card battle into the Friend battle.
        RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Egg"));
        EncounterData encounter = EncounterBuilder.Build(new CardBattleNodeData());
        // Friend is the first card of the opponent's first turn.
        Assert.Equal("FTN_Friend", encounter.opponentTurnPlan[0][0].name);
        var opponent = new GameObject("Opponent").AddComponent<Opponent>();
        // No surrender is offered during the secret battle.
        Assert.False(opponent.CanOfferSurrender());
        Game.Run(opponent.QueueNewCards());
        // After two queue passes, exactly one slot holds Friend, so the repeat must not place a
        // second copy.
        Game.Run(opponent.QueueNewCards());
        Assert.Single(board.opponentSlots, s => s.Card?.Info.name == "FTN_Friend");

        Singleton<TurnManager>.Instance.PlayerWon = true;
        Game.Run(Singleton<TurnManager>.Instance.CleanupPhase());
        // A win replaces the egg, so Friend is the only card left in the deck.
        Assert.Equal(new[] { "FTN_Friend" }, RunState.Run.playerDeck.Cards.Select(c => c.name));
        Assert.Null(FTN.SecretBattle.Current);
        // After cleanup the battle's hold on surrender is lifted.
        Assert.True(opponent.CanOfferSurrender());
    }

    [Fact]
    public void SecretTreeIsNotOfferedOnceTheEggIsInTheDeck()
    {
        Game.Battle();
        FTN.FTNConfig.TreeChance.Value = 1;
        RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Egg"));
        // The egg is already in the deck, so even at chance 1 the tree stays the plain "Tree".
        var terrain = EncounterBuilder.BuildTerrainCondition(new CardInfo[] { new CardInfo { name = "Tree" } }, new CardInfo[1]);
        Assert.Equal("Tree", terrain.cardsInPlayerSlots[0].name);
    }

    [Fact]
    public void OldDebtAtTheRemovalAltarGivesBuerInsteadOfTheBoon()
    {
        Game.Battle();
        var altar = new GameObject("Altar").AddComponent<CardRemoveSequencer>();
        var debt = new GameObject("Debt").AddComponent<SelectableCard>();
        debt.SetInfo(CardLoader.GetCardByName("FTN_OldDebt"));
        RunState.Run.playerDeck.AddCard(debt.Info);
        // sacrificeSlot is private, so Traverse puts Old Debt on the altar directly.
        Traverse.Create(altar).Field<SelectCardFromDeckSlot>("sacrificeSlot").Value.Card = debt;
        // Ending the selection with Old Debt on the altar makes the starting-bones boon produce
        // Buer instead.
        altar.OnSelectionEnded();
        Assert.Equal("FTN_Buer", BoonsUtil.CreateCardForBoon(BoonData.Type.StartingBones).name);
        var boon = new GameObject("Boon").AddComponent<SelectableCard>();
        // Taking the boon removes Old Debt and adds Buer, leaving Buer as the only card in the
        // deck.
        altar.OnBoonSelected(boon);
        Assert.Equal(new[] { "FTN_Buer" }, RunState.Run.playerDeck.Cards.Select(c => c.name));
        // The altar records the boon as taken and disables the boon card, so it cannot be taken
        // twice.
        Assert.True(Traverse.Create(altar).Field<bool>("boonTaken").Value);
        Assert.False(boon.InteractionEnabled);
        // Afterwards the boon produces its usual card again.
        Assert.Equal("BoonStartingBones", BoonsUtil.CreateCardForBoon(BoonData.Type.StartingBones).name);
    }

    [Fact]
    public void AWinOnTurnFiveWithFiveBonesAndFiveCardsGivesOldDebtOncePerRun()
    {
        BoardManager board = Game.Battle();
        new GameObject("Text").AddComponent<TextDisplayer>();
        // New modded run data gives the once-per-run flag a clean start.
        InscryptionAPI.Saves.ModdedSaveManager.RunState = new InscryptionAPI.Saves.ModdedSaveData();
        TurnManager turns = Singleton<TurnManager>.Instance;
        // The conditions are set to five each: turn 5, a win, 5 bones below and 5 cards in hand.
        turns.TurnNumber = 5; turns.PlayerWon = true;
        ResourcesManager.Instance.PlayerBones = 5;
        for (int i = 0; i < 5; i++) PlayerHand.Instance.CardsInHand.Add(PlayableCard.Spawn(CardLoader.GetCardByName("FTN_Shoggoth")));
        Game.Run(turns.CleanupPhase());
        Assert.Equal(new[] { "FTN_OldDebt" }, RunState.Run.playerDeck.Cards.Select(c => c.name));
        RunState.Run.playerDeck.Cards.Clear();
        // The turn number is set again before the second cleanup, so only the once-per-run flag
        // can block a second Old Debt.
        turns.TurnNumber = 5;
        Game.Run(turns.CleanupPhase());
        Assert.Empty(RunState.Run.playerDeck.Cards);
    }

    [Fact]
    public void UndrawnCardsGatherDustWhileTheBunnyIsInTheDeckAndDrawingOneBringsTheBunny()
    {
        Game.Battle();
        CardInfo left = CardLoader.GetCardByName("FTN_Shoggoth");
        RunState.Run.playerDeck.AddCard(left);
        // The card is in both the run deck and the draw pile, so it counts as undrawn.
        Singleton<CardDrawPiles>.Instance.Deck.AddCard(left);
        Game.Run(Singleton<TurnManager>.Instance.CleanupPhase());
        // Without the Dust Bunny in the deck, undrawn cards gather no dust.
        Assert.False(FTN.GatheringDust.IsDusty(left));

        RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_DustBunny"));
        Game.Run(Singleton<TurnManager>.Instance.CleanupPhase());
        // With the bunny in the run deck, the same cleanup marks the undrawn card dusty and adds
        // its decal.
        Assert.True(FTN.GatheringDust.IsDusty(left));
        Assert.Contains(FTN.GatheringDust.Decal(left), left.Decals);

        // Drawing the card removes the dust and decal and puts the Dust Bunny in hand.
        Singleton<CardDrawPiles>.Instance.Deck.Draw(left);
        Assert.False(FTN.GatheringDust.IsDusty(left));
        Assert.DoesNotContain(FTN.GatheringDust.Decal(left), left.Decals);
        Assert.Single(PlayerHand.Instance.CardsInHand, c => c.Info.name == "FTN_DustBunny");
    }

    [Fact]
    public void BoggartHidesAsTheFirstSideCardAndASacrificeRevealsIt()
    {
        BoardManager board = Game.Battle(); Squirrels();
        RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Boggart"));
        // The piles are built after the Boggart joins the deck. The Boggart is kept out of the
        // main deck and stands as the first side-deck card, disguised as a Squirrel.
        var piles = new GameObject("Part1Piles").AddComponent<Part1CardDrawPiles>();
        Assert.Empty(piles.DeckData);
        CardInfo disguise = piles.SideDeckData[0];
        Assert.Equal("Squirrel", disguise.name);
        Assert.True(FTN.HiddenBoggart.IsDisguise(disguise));

        PlayableCard card = PlayableCard.Spawn(disguise);
        Game.Run(board.ResolveCardOnBoard(card, board.playerSlots[0]));
        // Sacrificing the disguise turns it back into the Boggart. The card keeps its slot and
        // does not die.
        Game.Run(card.Sacrifice());
        Assert.Equal("FTN_Boggart", card.Info.name);
        Assert.Same(card, board.playerSlots[0].Card);
        Assert.False(card.Dead);
    }

    /// <summary>
    /// Rows are (elusives enabled, Krampusnacht, offered). Krampus comes up through the elusive
    /// roll only when elusives are on and it is not Krampusnacht. During Krampusnacht it is a plain
    /// Rare instead.
    /// </summary>
    [Theory]
    [InlineData(true, false, true)]
    [InlineData(true, true, false)]
    [InlineData(false, false, false)]
    public void KrampusHidesAmongRaresOnlyOutsideKrampusnachtAndWhileElusivesAreOn(bool enabled, bool krampusnacht, bool offered)
    {
        Game.Battle();
        FTN.FTNConfig.ElusiveRareOdds.Value = 1;
        FTN.FTNConfig.EnableElusiveRares.Value = enabled;
        FTN.FTNConfig.KrampusAllYear.Value = krampusnacht;
        try
        {
            Assert.Equal(offered, new Part1RareChoiceGenerator().GenerateChoices(3).Exists(c => c.CardInfo.name == "FTN_Krampus"));
            Assert.Equal(krampusnacht, CardManager.AllCardsCopy.First(c => c.name == "FTN_Krampus").metaCategories.Contains(CardMetaCategory.Rare));
        }
        finally { FTN.FTNConfig.ElusiveRareOdds.Value = 0; FTN.FTNConfig.EnableElusiveRares.Value = true; FTN.FTNConfig.KrampusAllYear.Value = false; }
    }

    [Fact]
    public void FriendBattleOpensAnEncounterThatHadNoTurnPlan()
    {
        Game.Battle(); EndSecret();
        // Starts from an encounter with no turn plan.
        var encounter = new EncounterData { opponentTurnPlan = null };
        FTN.SecretBattle.PlayOnFirstTurn(encounter, "FTN_Friend");
        // PlayOnFirstTurn builds a plan with a single turn holding only Friend.
        Assert.Equal("FTN_Friend", encounter.opponentTurnPlan.Single().Single().name);
    }

    [Fact]
    public void TotemPoleRegivesOnlyStackableSigilsAndNothingWithoutTotemic()
    {
        BoardManager board = Game.Battle();
        RunState.Run.totemTops.Add(Tribe.Canine);
        CardInfo dog = (CardInfo)CardLoader.GetCardByName("FTN_Shoggoth").Clone();
        dog.tribes.Add(Tribe.Canine);
        // The ally already prints Bloodseeker, so the pole's Bloodseeker is not given again and
        // the ally gets no temporary mods.
        dog.abilities.Add(FTN.Bloodseeker.ability);
        PlayableCard pole = Game.Play("FTN_TotemPole", board.playerSlots[0]);
        pole.AddTemporaryMod(new CardModificationInfo(FTN.Bloodseeker.ability));
        PlayableCard ally = PlayableCard.Spawn(dog);
        Game.Run(board.ResolveCardOnBoard(ally, board.playerSlots[1]));
        Assert.Empty(ally.TemporaryMods);

        // Negating Totemic on the pole stops it from passing on sigils, so the sigil added next
        // does not reach the later ally.
        pole.AddTemporaryMod(new CardModificationInfo { negateAbilities = { FTN.TotemCarvings.Totemic } });
        pole.AddTemporaryMod(new CardModificationInfo(FTN.DarkDependent.ability));
        PlayableCard late = PlayableCard.Spawn((CardInfo)dog.Clone());
        Game.Run(board.ResolveCardOnBoard(late, board.playerSlots[2]));
        Assert.DoesNotContain(FTN.DarkDependent.ability, late.AllAbilities());
    }

    static void Squirrels()
    {
        // Adds a bare 0/1 Squirrel only when the loader lacks one, so repeated calls do not add
        // copies.
        if (CardLoader.GetCardByName("Squirrel") == null)
            CardLoader.AllData.Add(new CardInfo { name = "Squirrel", displayedName = "Squirrel", baseHealth = 1, tribes = { Tribe.Squirrel } });
    }

    [Fact]
    public void BoggartStaysOutOfViewsSelectionsAndTrialsAndItsDisguiseIsDrawnAtTheSeededTurn()
    {
        Game.Battle(); Squirrels();
        CardInfo boggart = CardLoader.GetCardByName("FTN_Boggart"), wall = CardLoader.GetCardByName("FTN_Shoggoth");
        RunState.Run.playerDeck.AddCard(boggart);
        RunState.Run.playerDeck.AddCard(wall);
        var array = new GameObject("Array").AddComponent<SelectableCardArray>();
        // The Boggart is left out of the cards shown for viewing, for selecting, and for deck
        // trials.
        Game.Run(array.DisplayUntilCancelled(new List<CardInfo> { boggart, wall }));
        Assert.Equal(new[] { wall }, array.shown);
        Game.Run(array.SelectCardFrom(new List<CardInfo> { boggart, wall }, null));
        Assert.Equal(new[] { wall }, array.shown);
        Assert.Equal(new[] { wall }, new GameObject("Trial").AddComponent<DeckTrialSequencer>().ChooseCardsFromDeck());

        var piles = new GameObject("Part1Piles").AddComponent<Part1CardDrawPiles>();
        // Fills the side deck from its data, so the draws below follow the layout built at setup.
        piles.SideDeck.Cards.AddRange(piles.SideDeckData);
        // hideAt is private and gives the draw number where the disguise sits.
        int hideAt = (int)AccessTools.Field(typeof(FTN.HiddenBoggart), "hideAt").GetValue(null);
        // For example, with hideAt at 3, draws 1 and 2 are plain cards and draw 3 is the disguise.
        for (int draw = 1; draw < hideAt; draw++)
            Assert.False(FTN.HiddenBoggart.IsDisguise(piles.SideDeck.Draw()));
        Assert.True(FTN.HiddenBoggart.IsDisguise(piles.SideDeck.Draw()));
    }

    [Fact]
    public void BoggartOnTheBoardPassesItsStatGainsToThePlayersSquirrels()
    {
        BoardManager board = Game.Battle(); Squirrels();
        PlayableCard squirrel = Game.Play("Squirrel", board.playerSlots[0]);
        PlayableCard foe = Game.Play("Squirrel", board.opponentSlots[0]);
        PlayableCard boggart = Game.Play("FTN_Boggart", board.playerSlots[1]);
        // A +2 attack, +1 health gain on the Boggart passes to the player's Squirrel, taking it
        // from 0/1 to 2/2. The opponent's Squirrel stays 0/1, and the Boggart goes from 3 to 5
        // attack.
        boggart.AddTemporaryMod(new CardModificationInfo(2, 1));
        Assert.Equal((2, 2), (squirrel.Attack, squirrel.Health));
        Assert.Equal((0, 1), (foe.Attack, foe.Health));
        Assert.Equal(3 + 2, boggart.Attack);
    }

    [Fact]
    public void LosingTheFriendBattleCostsTheEggAndTheNextOneBringsTheFriendAndHidesTheOpponentAgain()
    {
        BoardManager board = Game.Battle(); EndSecret();
        // A renderer under the opponent animation controller, which the intro is expected to hide.
        var leshy = new GameObject("Leshy").AddComponent<MeshRenderer>();
        leshy.transform.SetParent(OpponentAnimationController.Instance.transform, false);
        var opponent = new GameObject("Opponent").AddComponent<Opponent>();
        // Runs two battles: losing the first costs the egg, and a second egg still brings Friend
        // and hides the renderer again.
        for (int battle = 0; battle < 2; battle++)
        {
            RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Egg"));
            Game.Run(opponent.IntroSequence(EncounterBuilder.Build(new CardBattleNodeData())));
            Assert.False(leshy.enabled);
            Game.Run(opponent.QueueNewCards());
            Assert.Single(board.opponentSlots, s => s.Card?.Info.name == "FTN_Friend");
            // Killing Friend and then losing means the egg is gone and the renderer shows again.
            Game.Run(board.opponentSlots.Find(s => s.Card != null).Card.Die(false));
            Singleton<TurnManager>.Instance.PlayerWon = false;
            Game.Run(Singleton<TurnManager>.Instance.CleanupPhase());
            Assert.Empty(RunState.Run.playerDeck.Cards);
            Assert.True(leshy.enabled);
        }
        // Destroys the renderer so it does not stay under the shared controller for later tests.
        Object.Destroy(leshy.gameObject);
    }

    [Fact]
    public void TheBunnyIsAlwaysDustyAndACardDrawnOutsideTheRunDeckKeepsItsMark()
    {
        Game.Battle();
        CardInfo bunny = CardLoader.GetCardByName("FTN_DustBunny");
        // The Dust Bunny always carries the dust decal.
        Assert.Contains(FTN.GatheringDust.Decal(bunny), bunny.Decals);
        CardInfo stray = CardLoader.GetCardByName("FTN_Shoggoth");
        // Marks a card dusty through a singleton mod, without putting it in the run deck.
        stray.Mods.Add(new CardModificationInfo { singletonId = FTN.GatheringDust.DustyId });
        Singleton<CardDrawPiles>.Instance.Deck.AddCard(stray);
        // A card drawn that is not in the run deck keeps its mark and brings no Dust Bunny.
        Singleton<CardDrawPiles>.Instance.Deck.Draw(stray);
        Assert.True(FTN.GatheringDust.IsDusty(stray));
        Assert.Empty(PlayerHand.Instance.CardsInHand);
    }
}
