/*
 * Binds the mod's BepInEx settings and applies them to the card pool. Init must run first, because
 * it stores the ConfigFile that every Bind call writes to. It then binds the fixed toggles and
 * registers a ModifyCardList handler that empties metaCategories on switched-off cards. Per-card
 * toggles are bound by Toggle the first time a card is seen and cached by internal name. Each Bind
 * looks in the file's orphaned entries, read through reflection, for a value left under an old
 * section and key, and moves it over. ForgetOldSections then drops any old-section orphans that
 * remain and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Saves;
using UnityEngine;

namespace FTN
{
    // Enable toggles, read to build decks and offer choices.
    internal static class FTNConfig
    {
        internal static ConfigEntry<bool> EnableBuer;
        internal static ConfigEntry<bool> EnableFriend;
        internal static ConfigEntry<int> TreeChance;
        internal static ConfigEntry<bool> EnableElusiveRares;
        internal static ConfigEntry<int> ElusiveRareOdds;
        internal static ConfigEntry<bool> EnableKrampus;
        internal static ConfigEntry<bool> KrampusAllYear;

        // The sections an earlier version of the mod filled with a toggle for every card and rare. The settings
        // now live elsewhere, so those sections are forgotten rather than left in the config file. Their settings
        // moved under Other, so a value that was changed there is carried over rather than lost.
        private static readonly string[] OldSections = new string[] { "Secrets", "Elusive Rares", "Cards" };
        /// <summary>
        /// Read by reflection. When the property is absent this is null, Orphans returns null, and
        /// both migration in Bind and cleanup in ForgetOldSections are skipped.
        /// </summary>
        private static readonly PropertyInfo OrphansProperty = AccessTools.Property(typeof(ConfigFile), "OrphanedEntries");
        /// <summary>
        /// Keyed by internal card name, so each card is bound only once although the ModifyCardList
        /// handler can run over the same card again.
        /// </summary>
        private static readonly Dictionary<string, ConfigEntry<bool>> CardToggles = new Dictionary<string, ConfigEntry<bool>>();

        // The cards switched on and off together by the toggles under Other.
        private static readonly string[] BuerCards = new string[] { "FTN_Buer", "FTN_OldDebt" };
        private static readonly string[] FriendCards = new string[] { "FTN_Tree", "FTN_Egg", "FTN_Friend" };

        /// <summary>
        /// The number prefixes make these sections sort by name in the order shown.
        /// </summary>
        private const string Other = "1. Other";
        private const string Elusive = "2. Elusive Cards";
        private const string Rares = "3. Rare Cards";
        private const string Others = "4. Other Cards";

        private static ConfigFile file;

        internal static void Init(ConfigFile config)
        {
            file = config;
            EnableBuer = Bind(Other, "EnableBuer", true, "Allow Old Debt and Buer to appear in runs.", "Secrets");
            EnableFriend = Bind(Other, "EnableFriend", true, "Allow the Tree, the Egg and Friend to appear in runs.", "Secrets");
            // With 40, FriendSecret_RareTree swaps a normal Tree when Random.value is below 1/40,
            // which is 2.5% per Tree.
            TreeChance = Bind(Other, "TreeChance", 40, "The secret Tree replaces a normal Tree 1 in this many times. 1 = every Tree.", "Secrets");
            EnableElusiveRares = Bind(Elusive, "EnableElusiveRares", true, "Allow elusive cards (such as Shoggoth and Krampus) to hide among Rare card choices.", "Elusive Rares");
            // The key is ElusiveRarity, but the value migrates from the old key ElusiveRareOdds,
            // so the field name and the key name differ.
            ElusiveRareOdds = Bind(Elusive, "ElusiveRarity", 0, "0 = each elusive card uses its own odds (Shoggoth and Krampus: 1 in 400 per Rare card choice). 1 or more = every elusive card has a 1 in this many chance per Rare card choice.", "Elusive Rares", "ElusiveRareOdds");
            // Bound under the new key Krampus and migrated from the old key EnableKrampus.
            EnableKrampus = Bind(Elusive, "Krampus", true, "Allow Krampus to appear: as a normal Rare card choice on Krampusnacht (5 December), and very rarely hidden among Rare card choices on other days.", "Secrets", "EnableKrampus");
            KrampusAllYear = Bind(Elusive, "KrampusAllYear", false, "Offer Krampus as a normal Rare card choice every day, not just on Krampusnacht.", "Secrets");

            // The handler edits the cards the API passes in and returns the same list.
            CardManager.ModifyCardList += delegate(List<CardInfo> cards)
            {
                foreach (CardInfo card in cards)
                {
                    // CardEnabled runs for every card before the loop ends, so every per-card
                    // toggle has been bound, and its old value migrated, before ForgetOldSections
                    // clears the old Cards section.
                    if (!CardEnabled(card)) card.metaCategories.Clear();

                    // Old Debt is the alternate received for Buer, so it is never offered on its own.
                    if (card.name == "FTN_OldDebt" ||
                        (!EnableBuer.Value && Array.IndexOf(BuerCards, card.name) >= 0) ||
                        (!EnableFriend.Value && Array.IndexOf(FriendCards, card.name) >= 0))
                        card.metaCategories.Clear();

                    // Krampus is only ever Rare on Krampusnacht itself, however it is toggled.
                    if (card.name == "FTN_Krampus")
                    {
                        // Clearing first removes whatever categories Krampus's definition gave it.
                        // EnableKrampus and KrampusAllYear are not read here.
                        card.metaCategories.Clear();
                        if (KrampusSecret.Krampusnacht) card.metaCategories.Add(CardMetaCategory.Rare);
                    }
                }
                // Called after the loop, so only old values that no Bind claimed are forgotten.
                ForgetOldSections();
                return cards;
            };
        }

        // Krampus has its own switch; every other elusive card gets one of its own on first sight.
        internal static bool ElusiveEnabled(CardInfo card)
        {
            if (card.name == "FTN_Krampus") return EnableKrampus.Value;
            // Binds the card's toggle in the Elusive section on first use, defaulting to true, and
            // reuses it afterwards.
            return Toggle(card, Elusive, "Allow {0} to hide among Rare card choices as an elusive card.").Value;
        }

        // A disabled card has nothing in metaCategories, so it drops out of every pool.
        // Cards outside the mod, Krampus, and the cards switched by the toggles under Other are left alone here.
        private static bool CardEnabled(CardInfo card)
        {
            if (!card.name.StartsWith("FTN_") || card.name == "FTN_Krampus" ||
                Array.IndexOf(BuerCards, card.name) >= 0 || Array.IndexOf(FriendCards, card.name) >= 0)
                return true;

            // Elusive cards have their own toggle rather than sharing the Rares toggle with the rare pool.
            if (card.GetExtendedProperty(ElusiveRares.OddsProperty) != null) { ElusiveEnabled(card); return true; }

            // A card first seen with no meta categories is in no pool anyway, so no toggle is
            // created for it. Once a toggle exists, it is still read even if the card's categories
            // are empty.
            if (!CardToggles.ContainsKey(card.name) && card.metaCategories.Count == 0) return true;

            // The section only matters when the toggle is first bound. If a card later gains or
            // loses Rare, its toggle stays where it was.
            string section = card.metaCategories.Contains(CardMetaCategory.Rare) ? Rares : Others;
            return Toggle(card, section, "Allow {0} to be offered in runs. Turning it off won't remove it from a deck it is already in.").Value;
        }

        // Each card's switch is bound on first sight, labelled with the name it displays.
        private static ConfigEntry<bool> Toggle(CardInfo card, string section, string description)
        {
            ConfigEntry<bool> entry;
            if (!CardToggles.TryGetValue(card.name, out entry))
            {
                // Keeps only letters, digits and spaces, so the key holds only characters BepInEx
                // accepts. For example, "Old Debt!" becomes "Old Debt". If nothing is left, the
                // internal name is used.
                string label = new string(card.DisplayedNameEnglish.Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray()).Trim();
                if (label.Length == 0) label = card.name;
                entry = Bind(section, label, true, string.Format(description, label), "Cards");
                CardToggles[card.name] = entry;
            }
            return entry;
        }

        // A value written in a section an earlier version of the mod used is carried over to the new
        // section on first sight, before the file is saved and so rewritten without the old section.
        private static ConfigEntry<T> Bind<T>(string section, string key, T fallback, string description, string oldSection, string oldKey = null)
        {
            // Returns the entry holding the value already stored under the new section, or the
            // fallback when there is none.
            ConfigEntry<T> entry = file.Bind(section, key, fallback, description);

            Dictionary<ConfigDefinition, string> orphans = Orphans();
            // oldKey defaults to the new key, so only renamed settings need to pass it.
            ConfigDefinition old = new ConfigDefinition(oldSection, oldKey ?? key);
            string value;
            if (orphans != null && orphans.TryGetValue(old, out value))
            {
                // The old text is parsed into the entry as if read from the file, so when both
                // sections hold a value, the old one wins. Removing the orphan and saving writes
                // the value under the new section and drops the old line.
                entry.SetSerializedValue(value);
                orphans.Remove(old);
                file.Save();
            }

            return entry;
        }

        private static void ForgetOldSections()
        {
            Dictionary<ConfigDefinition, string> orphans = Orphans();
            if (orphans == null) return;

            // ToList copies the matching keys first, because removing from the dictionary while
            // enumerating its keys would throw.
            List<ConfigDefinition> stale = orphans.Keys.Where(d => Array.IndexOf(OldSections, d.Section) >= 0).ToList();
            // Returning early here avoids a save on every card-list rebuild once the old sections
            // are gone.
            if (stale.Count == 0) return;

            foreach (ConfigDefinition d in stale) orphans.Remove(d);
            file.Save();
        }

        private static Dictionary<ConfigDefinition, string> Orphans()
        {
            return OrphansProperty != null ? OrphansProperty.GetValue(file, null) as Dictionary<ConfigDefinition, string> : null;
        }
    }
}
