// Stand-in for the game's encounters and opponent (engine stand-in: holds state, no game rules).
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DiskCardGame
{
    public partial class CardBattleNodeData { }
    public class TotemBattleNodeData : CardBattleNodeData { }
    public class BossBattleNodeData : CardBattleNodeData { }

    public partial class EncounterData
    {
        public List<List<CardInfo>> opponentTurnPlan = new List<List<CardInfo>>();

        public class StartCondition
        {
            public CardInfo[] cardsInPlayerSlots = new CardInfo[4];
            public CardInfo[] cardsInOpponentSlots = new CardInfo[4];
        }
    }

    public partial class EncounterBuilder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EncounterData Build(CardBattleNodeData nodeData) => new EncounterData();

        // The terrain rows are the ones given, each copied.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EncounterData.StartCondition BuildTerrainCondition(CardInfo[] playerTerrain, CardInfo[] opponentTerrain) =>
            new EncounterData.StartCondition { cardsInPlayerSlots = (CardInfo[])playerTerrain.Clone(), cardsInOpponentSlots = (CardInfo[])opponentTerrain.Clone() };
    }

    public partial class Opponent : ManagedBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator IntroSequence(EncounterData encounter) { yield break; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator QueueNewCards() { yield break; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanOfferSurrender() => true;
    }

    public class OpponentAnimationController : ManagedBehaviour
    {
        static OpponentAnimationController instance;
        public static OpponentAnimationController Instance =>
            instance ? instance : instance = new UnityEngine.GameObject("OpponentAnimationController").AddComponent<OpponentAnimationController>();
    }

    public partial class BountyHunterInfo
    {
        public int tier, faceIndex, mouthIndex, eyesIndex, hatIndex;
    }
}
