// Stand-in for the game's run and save state (engine stand-in: holds state, no game rules).
using System.Collections.Generic;

namespace DiskCardGame
{
    public partial class RunState
    {
        public static RunState Run;
        public static List<CardInfo> DeckList => Run?.playerDeck?.Cards;
        public DeckInfo playerDeck = new DeckInfo();
        public List<Tribe> totemTops = new List<Tribe>();
    }

    public partial class DeckInfo
    {
        public List<CardInfo> Cards = new List<CardInfo>();
        private readonly Dictionary<CardInfo, List<CardModificationInfo>> modDictionary = new Dictionary<CardInfo, List<CardModificationInfo>>();
        public void AddCard(CardInfo card) { Cards.Add(card); UpdateModDictionary(); }
        public void RemoveCard(CardInfo card) { Cards.Remove(card); UpdateModDictionary(); }
        public void RemoveCardByName(string name) { CardInfo card = Cards.Find(c => c.name == name); if (card != null) RemoveCard(card); }
        public void ModifyCard(CardInfo card, CardModificationInfo mod) { card.Mods.Add(mod); UpdateModDictionary(); }
        private void UpdateModDictionary()
        {
            modDictionary.Clear();
            foreach (CardInfo card in Cards) modDictionary[card] = new List<CardModificationInfo>(card.Mods);
        }
    }

    public class SaveManager
    {
        public static SaveFile SaveFile = new SaveFile();
    }

    public class SaveFile
    {
        public int randomSeed;
        public DeckInfo CurrentDeck => RunState.Run?.playerDeck;
        public int GetCurrentRandomSeed() => randomSeed;
    }

    // Seeded draws are repeatable: the same seed always gives the same value.
    public static class SeededRandom
    {
        public static float Value(int seed) => (float)new System.Random(seed).NextDouble();
        public static int Range(int min, int max, int seed) => new System.Random(seed).Next(min, max);
    }

    public enum StoryEvent { BeeMayHaveBeenEncountered }

    public static class StoryEventsData
    {
        public static readonly HashSet<StoryEvent> completed = new HashSet<StoryEvent>();
        /// <summary>
        /// Completion is read only from this in-memory set, while the game reads it from the save
        /// file.
        /// </summary>
        public static bool EventCompleted(StoryEvent storyEvent) => completed.Contains(storyEvent);
    }

    public enum AscensionChallenge { AquaticSquirrels }

    public class AscensionSaveData
    {
        public static AscensionSaveData Data;
        public List<AscensionChallenge> activeChallenges = new List<AscensionChallenge>();
        public bool ChallengeIsActive(AscensionChallenge challenge) => activeChallenges.Contains(challenge);
    }

    public class AscensionStat
    {
        public enum Type { TimesCrumbled }
    }

    public static class AscensionStatsData
    {
        public static readonly Dictionary<AscensionStat.Type, int> stats = new Dictionary<AscensionStat.Type, int>();
        /// <summary>
        /// Counts live only in memory here, unlike the game, which keeps stats in its save data.
        /// </summary>
        public static void TryIncrementStat(AscensionStat.Type stat) => stats[stat] = stats.GetValueOrDefault(stat) + 1;
    }

    public static class GameFlowManager
    {
        public static bool IsCardBattle;
    }
}
