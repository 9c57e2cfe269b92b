/*
 * Puts more FTN sigils, the Smoke card cost and the Good Fortune effects through a battle made by
 * Game.Battle, passing each returned game sequence to Game.Run. Two local helpers set up cards.
 * With places a registered card on a slot after replacing its ability list with the given
 * abilities. InHand spawns a card directly into the player's hand, borrowing FTN_Friend's data
 * when the name asked for is Smoke. Tests that roll dice or coins assign a fixed-seed
 * System.Random to UnityEngine.Random.rng so results repeat between runs. Turn-phase methods take
 * a bool, and the tests rely on its two values to tell the owner's phase from the other side's.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Xunit;

public class SigilTests2
{
    static PlayableCard With(string name, CardSlot slot, params Ability[] abilities)
    {
        CardInfo info = CardLoader.GetCardByName(name);
        // The list is replaced outright from the params array, so a call with no abilities leaves
        // the card with none at all.
        info.abilities = abilities.ToList();
        return Game.Play(info, slot);
    }

    [Fact]
    public void WheelGivesFiveBonesOnlyOnItsOwnersUpkeep()
    {
        BoardManager board = Game.Battle();
        Game.Play("FTN_Buer", board.playerSlots[0]);
        // The opponent's upkeep must give no bones; the owner's upkeep must give exactly 5.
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
        // The Friend sits in slot 1, where both neighbours are free. After the owner's upkeep one
        // copy appears in slot 0 and slot 2 stays empty, so only a single copy is made.
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.Equal("FTN_Friend", board.playerSlots[0].Card?.Info.name);
        Assert.Null(board.playerSlots[2].Card);
    }

    [Fact]
    public void HereComesTheCatsFallsBackToAFarSlotAndStopsWhenFull()
    {
        BoardManager board = Game.Battle(3);
        With("FTN_Friend", board.playerSlots[0], FTN.HereComesTheCats.ability);
        // The Buer blocks the Friend's only neighbour in this three-slot battle, so the copy must
        // land in the far slot 2. A second upkeep with every slot full must add nothing and leave
        // the count at 3.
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
        // a sits across from the tail and b does not; both must take 1, so the lash reaches every
        // opposing card, not just the attacker.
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
        // A zero-damage hit still triggers the lash, which deals 1 to theirs. Theirs must not lash
        // back, so mine stays at 0 and the exchange stops instead of bouncing back and forth.
        Game.Run(mine.TakeDamage(0, theirs));
        Assert.Equal(1, theirs.Status.damageTaken);
        Assert.Equal(0, mine.Status.damageTaken);
    }

    [Fact]
    public void DarkDependentPerishesWhenABurningCreatureComesOnTheBoard()
    {
        BoardManager board = Game.Battle();
        PlayableCard dorcha = With("FTN_Buer", board.playerSlots[0], FTN.DarkDependent.ability);
        // An upkeep with no fire on the board leaves the card alive.
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.False(dorcha.Dead);
        // The death must happen as soon as the burning card is placed, because no phase runs
        // between this play and the assertion.
        With("FTN_Friend", board.opponentSlots[2], NevernamedsSigils.Burning.ability);
        Assert.True(dorcha.Dead);
    }

    [Fact]
    public void EmpowerGrueGivesTheGrueOneMoreStrikeWhileACarrierLives()
    {
        BoardManager board = Game.Battle();
        CardInfo info = CardLoader.GetCardByName("FTN_Friend");
        // Renaming the card to FTN.EmpowerGrue.Grue is what makes it count as the Grue. It is
        // spawned and resolved directly rather than through Game.Play.
        info.name = FTN.EmpowerGrue.Grue;
        PlayableCard grue = PlayableCard.Spawn(info);
        Game.Run(board.ResolveCardOnBoard(grue, board.playerSlots[0]));
        Assert.Single(grue.GetOpposingSlots());
        PlayableCard dorcha = Game.Play("FTN_FearDorcha", board.playerSlots[2]);
        Game.Play("FTN_FearDorcha", board.playerSlots[3]);
        // Two carriers on the Grue's side give one extra strike at the same slot, not one per
        // carrier.
        Assert.Equal(new[] { board.opponentSlots[0], board.opponentSlots[0] }, grue.GetOpposingSlots());
        Game.Play("FTN_FearDorcha", board.opponentSlots[1]);
        // A carrier on the opposing side must not add a third strike.
        Assert.Equal(2, grue.GetOpposingSlots().Count);
    }

    [Fact]
    public void UmibozuEarnsAStrikeForEachAttackOverItWhileFaceDown()
    {
        BoardManager board = Game.Battle();
        PlayableCard umibozu = Game.Play("FTN_Umibozu", board.playerSlots[0]);
        Game.Play("FTN_Friend", board.opponentSlots[0]);
        Game.Run(Singleton<TurnManager>.Instance.DoCombatPhase(false));
        // While the Umibozu is face up, the opponent's attack earns it nothing and it keeps a
        // single strike.
        Assert.Single(umibozu.GetOpposingSlots());
        umibozu.SetFaceDown(true);
        Game.Run(Singleton<TurnManager>.Instance.DoCombatPhase(false));
        // Once it is face down, the next opposing attack passes over it and adds a second strike.
        Assert.Equal(2, umibozu.GetOpposingSlots().Count);
    }

    [Fact]
    public void CauldronCooksItsSacrificesIntoABeastAtItsOwnersTurnEnd()
    {
        BoardManager board = Game.Battle();
        Game.Play("FTN_Gryla", board.playerSlots[0]);
        PlayableCard a = With("FTN_Friend", board.playerSlots[1], Ability.Flying), b = Game.Play("FTN_Buer", board.playerSlots[2]);
        // The Canine tribe is added to the sacrifice so it carries both a tribe and Flying into
        // the pot.
        a.Info.tribes.Add(Tribe.Canine);
        Game.Run(a.Sacrifice());
        Game.Run(b.Sacrifice());
        Assert.True(a.Dead && b.Dead);
        // The opponent's turn end must not cook. The owner's turn end turns the two sacrifices
        // into one beast in hand, named FTN.Cauldron.BeastName, 6/8, with Flying from a and the
        // Wheel that the Buer brings, as the Wheel test shows.
        Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(false));
        Assert.Empty(PlayerHand.Instance.CardsInHand);
        Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(true));
        PlayableCard beast = Assert.Single(PlayerHand.Instance.CardsInHand);
        Assert.Equal((FTN.Cauldron.BeastName, 6, 8), (beast.Info.name, beast.Info.Attack, beast.Info.Health));
        Assert.Equal(new[] { Ability.Flying, FTN.Wheel.ability }, beast.Info.Abilities);
        // A further turn end must add no second beast, so the pot is empty once it has cooked.
        Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(true));
        Assert.Single(PlayerHand.Instance.CardsInHand);
    }

    [Fact]
    public void CauldronTakesNoSacrificialOrOpposingSacrifices()
    {
        BoardManager board = Game.Battle();
        Game.Play("FTN_Gryla", board.playerSlots[0]);
        // Neither a card with Sacrificial nor a card sacrificed on the opposing side may feed the
        // cauldron, so no beast is cooked.
        Game.Run(With("FTN_Friend", board.playerSlots[1], Ability.Sacrificial).Sacrifice());
        Game.Run(With("FTN_Friend", board.opponentSlots[1]).Sacrifice());
        Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(true));
        Assert.Empty(PlayerHand.Instance.CardsInHand);
    }

    static PlayableCard InHand(string name)
    {
        // No card is registered as Smoke here, so FTN_Friend's data is loaded and renamed. The
        // card is added straight to CardsInHand without a draw.
        CardInfo info = CardLoader.GetCardByName(name == "Smoke" ? "FTN_Friend" : name);
        info.name = name;
        PlayableCard card = PlayableCard.Spawn(info);
        PlayerHand.Instance.CardsInHand.Add(card);
        return card;
    }

    [Fact]
    public void SmokeCostIsPaidFromHandWhenNoFuelBurnsOnTheBoard()
    {
        BoardManager board = Game.Battle();
        PlayableCard smoke = InHand("Smoke"), dorcha = InHand("FTN_FearDorcha");
        // Nothing burns on the board, so the Smoke in hand is enough to pay. Paying removes it
        // from the hand, leaving only the Dorcha, and the null Slot shows the Smoke was never
        // placed.
        Assert.True(InscryptionAPI.CardCosts.CardCostManager.CanPay(dorcha));
        Game.Run(InscryptionAPI.CardCosts.CardCostManager.Pay(dorcha));
        Assert.Equal(new[] { dorcha }, PlayerHand.Instance.CardsInHand);
        Assert.Null(smoke.Slot);
    }

    [Fact]
    public void SmokeCostDousesABurningFoeFirstSoTheDorchaSurvives()
    {
        BoardManager board = Game.Battle();
        InHand("Smoke");
        PlayableCard fire = With("FTN_Friend", board.opponentSlots[1], NevernamedsSigils.Burning.ability);
        PlayableCard dorcha = PlayableCard.Spawn(CardLoader.GetCardByName("FTN_FearDorcha"));
        // The Dorcha arrives after the burning foe is already on the board, and the test expects
        // it to survive that.
        Game.Run(board.ResolveCardOnBoard(dorcha, board.playerSlots[0]));
        Assert.False(dorcha.Dead);
        // With fuel burning on the board, paying must put out the foe's Burning first and leave
        // the Smoke card in hand as the single card.
        Game.Run(InscryptionAPI.CardCosts.CardCostManager.Pay(dorcha));
        Assert.False(fire.HasAbility(NevernamedsSigils.Burning.ability));
        Assert.Single(PlayerHand.Instance.CardsInHand);
        Assert.False(dorcha.Dead);
    }

    [Fact]
    public void SmokeCostBurnsTheSmokeCardThePlayerPicksOnTheBoard()
    {
        BoardManager board = Game.Battle();
        PlayableCard a = With("FTN_Friend", board.playerSlots[1]), b = With("FTN_Friend", board.playerSlots[2]);
        a.Info.name = b.Info.name = "Smoke";
        PlayableCard dorcha = InHand("FTN_FearDorcha");
        // playerTarget stands in for the player's pick, so only the Smoke in slot 2 may burn while
        // the one in slot 1 lives.
        board.playerTarget = board.playerSlots[2];
        Game.Run(InscryptionAPI.CardCosts.CardCostManager.Pay(dorcha));
        Assert.Equal((false, true), (a.Dead, b.Dead));
    }

    [Fact]
    public void SmokeCostUnpaidGivesASmokeHintOnClick()
    {
        Game.Battle();
        // A TextDisplayer is created so the hint has somewhere to show its message. With no Smoke
        // anywhere the cost cannot be paid, and the click must show a message naming smoke or Fear
        // Dorcha.
        TextDisplayer text = new UnityEngine.GameObject("Text").AddComponent<TextDisplayer>();
        PlayableCard dorcha = InHand("FTN_FearDorcha");
        Assert.False(InscryptionAPI.CardCosts.CardCostManager.CanPay(dorcha));
        HintsHandler.OnNonplayableCardClicked(dorcha);
        Assert.Contains(text.messages, m => m.Contains("smoke") || m.Contains("Fear Dorcha"));
    }

    [Fact]
    public void SpilledBloodShowsEverySacrificeOfTheBattle()
    {
        BoardManager board = Game.Battle();
        // SetupPhase marks the start of a battle, which the Six Horns count runs from.
        Game.Run(Singleton<TurnManager>.Instance.SetupPhase(null));
        PlayableCard horns = Game.Play("FTN_SixHorns", board.playerSlots[0]);
        PlayableCard plain = Game.Play("FTN_Friend", board.playerSlots[3]);
        Game.Run(Game.Play("FTN_Friend", board.playerSlots[1]).Sacrifice());
        // Resetting the turn counter between the two sacrifices splits them across turns. The Six
        // Horns must still show 2, counting the whole battle, and the plain Friend shows 1,
        // counting only this turn.
        board.SacrificesMadeThisTurn = 0;
        Game.Run(Game.Play("FTN_Friend", board.playerSlots[2]).Sacrifice());
        // The stat component is fetched or added on demand, because the plain Friend has none of
        // its own.
        SacrificesThisTurn Stat(PlayableCard c) => c.GetComponent<SacrificesThisTurn>() ?? c.gameObject.AddComponent<SacrificesThisTurn>();
        Assert.Equal(2, Stat(horns).GetStatValues()[0]);
        Assert.Equal(1, Stat(plain).GetStatValues()[0]);
        // A second SetupPhase starts a new battle and must bring the Six Horns count back to 0.
        Game.Run(Singleton<TurnManager>.Instance.SetupPhase(null));
        Assert.Equal(0, Stat(horns).GetStatValues()[0]);
    }

    [Fact]
    public void SmotherFogsThePickedSlotSoItsCardNeitherStrikesNorIsStruckNorTriggers()
    {
        BoardManager board = Game.Battle();
        FTN.Smother.Fog.Clear();
        Game.Play("FTN_Miasma", board.playerSlots[0]);
        PlayableCard buer = Game.Play("FTN_Buer", board.playerSlots[1]);
        PlayableCard foe = With("FTN_Friend", board.opponentSlots[1], FTN.HellsTail.ability);
        // playerTarget is the player's pick for the Miasma's fog. The owner's upkeep fogs that
        // slot and strips the foe's HellsTail.
        board.playerTarget = board.opponentSlots[1];
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.True(FTN.Smother.IsFogged(board.opponentSlots[1]));
        Assert.False(foe.HasAbility(FTN.HellsTail.ability));
        Game.Run(Singleton<TurnManager>.Instance.DoCombatPhase(true));
        Game.Run(Singleton<TurnManager>.Instance.DoCombatPhase(false));
        // The foe takes the direct hit of 1. With HellsTail gone it does not lash back, so the
        // Buer stays at 0.
        Game.Run(foe.TakeDamage(1, buer));
        Assert.Equal((0, 3, 1), (buer.Status.damageTaken, Singleton<TurnManager>.Instance.CombatPhaseManager.DamageDealtThisPhase, foe.Status.damageTaken));
        FTN.Smother.Fog.Clear();
    }

    [Fact]
    public void SmotherDoesNothingWhenThePlayerPicksNoSlot()
    {
        BoardManager board = Game.Battle();
        FTN.Smother.Fog.Clear();
        Game.Play("FTN_Miasma", board.playerSlots[0]);
        // playerTarget is left unset, so the upkeep must fog nothing and Fog stays empty.
        Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
        Assert.Empty(FTN.Smother.Fog);
    }

    [Fact]
    public void DeepOneTakesTheBlowForASubmergedAllyAndStrikesBack()
    {
        BoardManager board = Game.Battle();
        PlayableCard deepOne = Game.Play("FTN_DeepOne", board.playerSlots[0]);
        PlayableCard umibozu = Game.Play("FTN_Umibozu", board.playerSlots[1]);
        umibozu.SetFaceDown(true);
        PlayableCard foe = With("FTN_Friend", board.opponentSlots[1]);
        // The foe attacks the face-down Umibozu. The Deep One takes the 1 in its place, strikes
        // the foe for 1, and the Umibozu stays submerged and unhurt.
        Game.Run(Singleton<TurnManager>.Instance.DoCombatPhase(false));
        Assert.Equal((1, 0, 1, true), (deepOne.Status.damageTaken, umibozu.Status.damageTaken, foe.Status.damageTaken, umibozu.FaceDown));
    }

    [Fact]
    public void DeepOneLetsAFaceUpAllyTakeItsOwnBlow()
    {
        BoardManager board = Game.Battle();
        PlayableCard deepOne = Game.Play("FTN_DeepOne", board.playerSlots[0]);
        PlayableCard umibozu = Game.Play("FTN_Umibozu", board.playerSlots[1]);
        With("FTN_Friend", board.opponentSlots[1]);
        Game.Run(Singleton<TurnManager>.Instance.DoCombatPhase(false));
        // The same attack on a face-up Umibozu is not intercepted: the Deep One stays at 0 and the
        // Umibozu takes the 1.
        Assert.Equal((0, 1), (deepOne.Status.damageTaken, umibozu.Status.damageTaken));
    }

    [Fact]
    public void GoodFortuneLandsTheDamageDiceOnItsTopFaceBesideTheCarbuncle()
    {
        BoardManager board = Game.Battle();
        // The fixed seed makes the dice rolls repeat between runs.
        UnityEngine.Random.rng = new System.Random(1);
        Game.Play("FTN_Carbuncle", board.playerSlots[0]);
        With("FTN_Buer", board.playerSlots[1], NevernamedsSigils.DamageDice.ability);
        int dealt = 0;
        for (int i = 0; i < 6; i++)
        {
            // A fresh foe is placed in the same slot every round, so each round's damage is read
            // from a new card.
            PlayableCard foe = With("FTN_Friend", board.opponentSlots[1]);
            Game.Run(Singleton<TurnManager>.Instance.DoUpkeepPhase(true));
            dealt += foe.Status.damageTaken;
        }
        // 36 across six rounds is an average of 6 per round.
        Assert.Equal(36, dealt);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void GoodFortuneSavesAnEndangeredCardOnlyOnTheCarbunclesSide(bool sameSide, bool dies)
    {
        BoardManager board = Game.Battle();
        UnityEngine.Random.rng = new System.Random(1);
        // Rows: (true, false), where the Carbuncle shares the Endangered card's side and the card
        // outlives 20 owner turn ends; (false, true), where it sits across the board and the card
        // dies.
        Game.Play("FTN_Carbuncle", sameSide ? board.playerSlots[0] : board.opponentSlots[0]);
        PlayableCard card = With("FTN_Buer", board.playerSlots[1], NevernamedsSigils.Endangered.ability);
        for (int i = 0; i < 20; i++)
            Game.Run(Singleton<TurnManager>.Instance.DoTurnEnd(true));
        Assert.Equal(dies, card.Dead);
    }

    [Theory]
    [InlineData("FTN_Carbuncle", true)]
    [InlineData("FTN_Friend", false)]
    public void GoodFortunePassesAFailedTrialOnlyWhenTheCarbuncleIsOffered(string offered, bool passed)
    {
        Game.Battle();
        SelectableCard card = new UnityEngine.GameObject(offered).AddComponent<SelectableCard>();
        card.SetInfo(CardLoader.GetCardByName(offered));
        DeckTrialSequencer trial = new UnityEngine.GameObject("Trial").AddComponent<DeckTrialSequencer>();
        // A required power of 99 makes the trial fail on the deck's own merit. Only an offered
        // Carbuncle may still pass it, and that card also gets a portrait override.
        trial.requiredPower = 99;
        Assert.Equal(passed, trial.TrialIsPassed(new List<CardInfo> { card.Info }, new List<SelectableCard> { card }));
        Assert.Equal(passed, card.RenderInfo.portraitOverride != null);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GoodFortuneCarriedSavesSomeCampfireRollsAndBringsSomeRares(bool carried)
    {
        Game.Battle();
        UnityEngine.Random.rng = new System.Random(1);
        if (carried) RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Carbuncle"));
        CardStatBoostSequencer fire = new UnityEngine.GameObject("Fire").AddComponent<CardStatBoostSequencer>();
        // Setting safe to 0 and seeding each round makes every campfire outcome repeat between
        // runs.
        fire.safe = 0f;
        int burned = 0, rares = 0;
        CardInfo common = CardLoader.GetCardByName("FTN_Friend");
        // A common card is registered as a choice-node card so the generator has a non-rare pool.
        // It is removed again after the loop.
        common.metaCategories.Add(CardMetaCategory.ChoiceNode);
        CardLoader.AllData.Add(common);
        for (int i = 1; i <= 40; i++)
        {
            int seed = i * 7919;
            fire.seed = seed;
            Game.Run(fire.StatBoostSequence());
            burned += fire.burned ? 1 : 0;
            var choices = new Part1CardChoiceGenerator().GenerateChoices(new CardChoicesNodeData { choicesType = CardChoicesType.Random }, seed);
            rares += choices.Count(c => c.CardInfo.metaCategories.Contains(CardMetaCategory.Rare));
        }
        CardLoader.AllData.Remove(common);
        // Carrying the Carbuncle must spare at least one of 40 campfire rounds and bring at least
        // one rare choice. Without it, every round burns and no rares appear.
        Assert.Equal(carried, burned < 40);
        Assert.Equal(carried, rares > 0);
    }

    [Fact]
    public void GoodFortuneRescuesEveryCoinOfFlipAndUnlucky()
    {
        BoardManager board = Game.Battle();
        UnityEngine.Random.rng = new System.Random(1);
        Game.Play("FTN_Carbuncle", board.playerSlots[0]);
        PlayableCard flip = With("FTN_DeepOne", board.playerSlots[1], NevernamedsSigils.Flip.ability);
        With("FTN_Buer", board.playerSlots[2], NevernamedsSigils.Unlucky.ability);
        // Ten Flip activations are made with an Unlucky card on the same side.
        for (int i = 0; i < 10; i++)
            Game.Run(flip.GetComponent<NevernamedsSigils.Flip>().Activate());
        PlayableCard played = With("FTN_DeepOne", board.playerSlots[3]);
        // The Flip card must end at 11 attack with no damage taken, and a card played afterwards
        // must also be unhurt.
        Assert.Equal((11, 0, 0), (flip.Attack, flip.Status.damageTaken, played.Status.damageTaken));
    }
}
