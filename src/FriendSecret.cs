/*
 * Runs the egg-and-Friend chain. While the deck holds neither the egg nor the Friend, one normal
 * Tree in starting terrain may be swapped for the secret Tree. That Tree's EggBehindTree
 * appearance glows until it is clicked on the board, and the click adds the egg. With the egg in
 * the deck, encounter building asks SecretBattle to start the Friend battle and, if it does, has
 * the Friend played on the first turn. That battle's cleanup patch changes the deck before the
 * game's own cleanup and shows the usual opponent again.
 */
using System.Collections;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using System.Collections.Generic;
using UnityEngine;

namespace FTN
{
    // The egg can be found while the deck holds neither the egg nor the Friend.
    internal static class FriendSecret
    {
        internal const string TreeName = "FTN_Tree";
        internal const string EggName = "FTN_Egg";
        internal const string FriendName = "FTN_Friend";

        internal static bool FriendBattle
        {
            get { return SecretBattle.Is(FriendName); }
        }

        // Set once the Friend has dropped into the friend battle.
        internal static bool friendArrived;
        // The opponent's renderers hidden for the friend battle.
        internal static readonly List<Renderer> hiddenLeshy = new List<Renderer>();

        // An intro that does nothing.
        internal static IEnumerator Nothing()
        {
            yield break;
        }

        internal static bool CanFindEgg
        {
            get { return FTNConfig.EnableFriend.Value && !SecretBattle.DeckHas(EggName) && !SecretBattle.DeckHas(FriendName); }
        }
    }

    // The secret Tree glows until it is clicked on the board; the click finds the egg behind it.
    public class EggBehindTree : CardAppearanceBehaviour
    {
        public static Appearance appearance;

        /// <summary>
        /// Per Tree instance: once clicked, this Tree stops glowing and cannot give another egg.
        /// </summary>
        private bool taken;

        public static void Init()
        {
            appearance = CardAppearanceBehaviourManager.Add("FTN", "EggBehindTree", typeof(EggBehindTree)).Id;
        }

        public override void ApplyAppearance()
        {
            // The glow follows taken, so applying the appearance again after the click keeps the
            // Tree dark.
            Card.RenderInfo.forceEmissivePortrait = !taken;
        }

        public override void ResetAppearance()
        {
            Card.RenderInfo.forceEmissivePortrait = false;
        }

        public override void ManagedUpdate()
        {
            PlayableCard card = Card as PlayableCard;
            // The cheap checks come first, so the raycast in Clicked runs only on a left click
            // while the card is on the board.
            if (taken || !Input.GetMouseButtonDown(0) || card == null || !card.OnBoard || !Clicked()) return;

            BoardManager board = BoardManager.Instance;
            // Ignored while the board is picking a slot or sacrifices, so clicking the Tree as a
            // target does not count.
            if (board == null || board.ChoosingSlot || board.ChoosingSacrifices) return;

            // Set before the deck check, so a click when no egg can be found still uses up the
            // Tree.
            taken = true;
            Card.RenderInfo.forceEmissivePortrait = false;
            // Redrawn so the loss of the glow shows at once.
            Card.RenderCard();
            Card.Anim.StrongNegationEffect();

            if (FriendSecret.CanFindEgg)
            {
                RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName(FriendSecret.EggName));
                StartCoroutine(Found());
            }
        }

        // The click counts when a ray from the mouse hits any part of this card.
        private bool Clicked()
        {
            Camera camera = Camera.main;
            if (camera == null) return false;
            foreach (RaycastHit hit in Physics.RaycastAll(camera.ScreenPointToRay(Input.mousePosition)))
                if (hit.transform.IsChildOf(Card.transform)) return true;
            return false;
        }

        private IEnumerator Found()
        {
            yield return TextDisplayer.Instance.ShowThenClear("[c:bR]Something was hiding behind the tree.[c:]", 2f);
        }
    }

    // Each normal Tree in either side's starting terrain may become the secret Tree, at most one per encounter.
    [HarmonyPatch(typeof(EncounterBuilder), "BuildTerrainCondition")]
    internal static class FriendSecret_RareTree
    {
        [HarmonyPostfix]
        private static void Postfix(EncounterData.StartCondition __result)
        {
            if (!FriendSecret.CanFindEgg) return;

            // The player's row is checked before the opponent's. The return after the first swap
            // allows at most one secret Tree.
            foreach (CardInfo[] row in new CardInfo[][] { __result.cardsInPlayerSlots, __result.cardsInOpponentSlots })
                for (int i = 0; i < row.Length; i++)
                    if (row[i] != null && (row[i].name == "Tree" || row[i].name == "Tree_SnowCovered"))
                        if (Random.value < 1f / Mathf.Max(1, FTNConfig.TreeChance.Value))
                        {
                            row[i] = CardLoader.GetCardByName(FriendSecret.TreeName);
                            return;
                        }
        }
    }

    // With the egg in the deck, a battle may become the secret one, which opens with the Friend.
    [HarmonyPatch(typeof(EncounterBuilder), "Build")]
    internal static class FriendSecret_Encounter
    {
        [HarmonyPostfix]
        private static void Postfix(CardBattleNodeData nodeData, EncounterData __result)
        {
            // DeckHas is checked first, so TryStart is not called without the egg.
            if (FTNConfig.EnableFriend.Value && SecretBattle.DeckHas(FriendSecret.EggName) &&
                SecretBattle.TryStart(FriendSecret.FriendName, nodeData))
                SecretBattle.PlayOnFirstTurn(__result, FriendSecret.FriendName);
        }
    }

    // The egg is taken either way, a won battle gives the Friend in its place, and the usual opponent returns.
    [HarmonyPatch(typeof(TurnManager), "CleanupPhase")]
    internal static class FriendSecret_Outcome
    {
        [HarmonyPostfix]
        private static IEnumerator Postfix(IEnumerator __result, TurnManager __instance)
        {
            if (FriendSecret.FriendBattle)
            {
                DeckInfo deck = RunState.Run.playerDeck;
                // Done before the wrapped cleanup is yielded, so the deck is updated before the
                // game's own cleanup runs.
                deck.RemoveCardByName(FriendSecret.EggName);
                if (SecretBattle.PlayerWon(__instance)) deck.AddCard(CardLoader.GetCardByName(FriendSecret.FriendName));
                // The usual opponent shows again, and a later Friend battle brings the Friend anew.
                foreach (Renderer renderer in FriendSecret.hiddenLeshy) renderer.enabled = true;
                FriendSecret.hiddenLeshy.Clear();
                FriendSecret.friendArrived = false;
            }
            yield return __result;
        }
    }
}
