/*
 * Adds a decal to every registered card that carries the ban property and lacks the opt-out
 * property. Init loads the texture and subscribes to CardManager.ModifyCardList. The handler
 * appends the decal straight into each matching card's decal list through the reflected field, and
 * returns the card list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    //Cards banned from the campfire wear a decal saying so, unless they opt out of showing it.
    internal static class PreventCampfire
    {
        private const string Property = "BannedFromCampfire";
        private const string Unmarked = "HideCampfireBan";

        private static Texture2D decal;

        internal static void Init()
        {
            decal = Embedded.Texture("PreventCampfireDecal.png");
            CardManager.ModifyCardList += cards =>
            {
                // Each property is tested only for being set, so any stored value counts, even one
                // that reads false.
                foreach (CardInfo card in cards.FindAll(c => c.GetExtendedProperty(Property) != null
                    && c.GetExtendedProperty(Unmarked) == null))
                {
                    List<Texture> decals = (List<Texture>)Decals.GetValue(card);
                    // The Contains check stops repeated list passes from stacking the decal.
                    if (!decals.Contains(decal))
                        decals.Add(decal);
                }
                return cards;
            };
        }

        private static readonly FieldInfo Decals = AccessTools.Field(typeof(CardInfo), "decals");
    }
}
