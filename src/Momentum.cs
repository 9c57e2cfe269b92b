/*
 * Tracks two counters. The first is value, the attack shown. The second is moved, the slots
 * crossed since the bearer's own side last had an upkeep. ManagedUpdate first loads value from a
 * card modification whose singletonId is the marker text followed by the number. It then compares
 * the current slot with the last one seen and adds the index distance on each change. Save writes
 * value back into that marker so Load can read it again. An upkeep with no movement, or death,
 * zeroes value.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    // Momentum: power from movement. Each slot crossed adds to the running total, which is kept on the
    // card as a marker and resets when the bearer spends a turn without moving, or perishes.
    public class Momentum : VariableStatBehaviour
    {
        public static SpecialStatIcon icon;

        private int value;
        /// <summary>
        /// Reset at each of the bearer's own upkeeps; read only to decide whether value resets.
        /// </summary>
        private int moved;
        /// <summary>
        /// Lets Load read the marker only once per behaviour instance.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Null until the first slot is seen, so the initial placement adds nothing.
        /// </summary>
        private CardSlot lastSlot;

        private const string Marker = "FTN_Momentum:";

        public static void Init()
        {
            var info = StatIconManager.New("FTN", "Momentum",
                "The value represented with this sigil will be equal to the number of spaces the bearer has moved without stopping. It resets if the bearer spends a turn without moving, or perishes.",
                typeof(Momentum));
            info.appliesToAttack = true;
            info.appliesToHealth = false;
            info.SetDefaultPart1Ability();
            icon = info.iconType;
            var graphic = Embedded.Texture("Momentum.png");
            if (graphic != null)
                info.iconGraphic = graphic;
        }

        public override SpecialStatIcon IconType
        {
            get { return icon; }
        }

        public override void ManagedUpdate()
        {
            Load();
            CountMovement();
            base.ManagedUpdate();
        }

        public override int[] GetStatValues()
        {
            Load();
            // The health entry stays 0 because the icon applies to attack only.
            return new int[] { value, 0 };
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            return PlayableCard != null && PlayableCard.Info != null;
        }

        public override System.Collections.IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            Load();
            value = 0;
            Save();
            yield break;
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // A player card responds on player upkeep and an opponent card on opponent upkeep.
            return PlayableCard != null && playerUpkeep == !PlayableCard.OpponentCard;
        }

        public override System.Collections.IEnumerator OnUpkeep(bool playerUpkeep)
        {
            // With value 3 and moved 0, value drops to 0. With moved 2, value keeps growing, and
            // moved restarts at 0 either way.
            if (moved == 0 && value != 0)
            {
                value = 0;
                Save();
            }
            moved = 0;
            yield break;
        }

        private CardModificationInfo FindMarker()
        {
            // The first mod whose singletonId starts with the marker holds the saved number.
            return PlayableCard.Info.Mods.Find(m => m.singletonId != null && m.singletonId.StartsWith(Marker));
        }

        private void Load()
        {
            if (loaded || PlayableCard == null || PlayableCard.Info == null)
                return;
            loaded = true;
            var existing = FindMarker();
            // int.TryParse sets value to 0 if the text after the marker isn't a number.
            if (existing != null)
                int.TryParse(existing.singletonId.Substring(Marker.Length), out value);
        }

        private void Save()
        {
            var existing = FindMarker();
            if (existing == null)
            {
                existing = new CardModificationInfo();
                PlayableCard.Info.Mods.Add(existing);
            }
            // A value of 4 is stored as FTN_Momentum:4 in the same mod, so no second marker is
            // added.
            existing.singletonId = Marker + value;
        }

        private void CountMovement()
        {
            if (PlayableCard == null || PlayableCard.Dead)
                return;
            var slot = PlayableCard.Slot;
            // A null slot leaves lastSlot as it was, so a card that comes back to the board counts
            // the distance from its old slot.
            if (slot == null || slot == lastSlot)
                return;
            if (lastSlot != null)
            {
                // Moving from index 1 to index 3 adds 2 to both counters. Only the index distance
                // is counted, not the path taken.
                int steps = Mathf.Abs(slot.Index - lastSlot.Index);
                value += steps;
                moved += steps;
                Save();
            }
            lastSlot = slot;
        }
    }
}
