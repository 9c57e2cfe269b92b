/*
 * Links a lucky card to chance rolls in battle and across the run. In battle, transpilers rewrite
 * the coroutines of several NevernamedsSigils abilities so that their Random.value or Random.Range
 * calls go through Value or Range. Those methods find the running card, use For to look for a
 * living carrier on its side, and may replace a bad roll, lighting the carrier with Glint. Outside
 * battle, the campfire's seeded roll and random card choices pass through CampfireRoll and
 * OfferRare, which act only when InDeck finds the card in the player's run deck.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;
using UnityEngine;

namespace FTN
{
    // The Carbuncle's luck. While one stands on a card's side, that card's chance-based sigils
    // may turn a bad roll into the best one, and the Carbuncle shines when it does. Carried in
    // the deck, it can also make a campfire roll safe and now and then swap a card choice for
    // a rare.
    public class GoodFortune : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        internal const string CardName = "FTN_Carbuncle";

        /// <summary>
        /// The chance that a campfire roll above the safe mark is replaced, checked against an
        /// unseeded Random.value.
        /// </summary>
        private const float CampfireRescue = 0.75f;
        /// <summary>
        /// Checked against a seeded draw, so about one random choice screen in ten gets a rare.
        /// </summary>
        private const float RareChoiceChance = 0.1f;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "GoodFortune", typeof(GoodFortune)).Id;
        }

        /// <summary>
        /// Holds the running Shine for each card, so a new Glint can stop the old flicker before
        /// starting again. Shine removes its entry when it ends.
        /// </summary>
        private static readonly Dictionary<PlayableCard, Coroutine> shining = new Dictionary<PlayableCard, Coroutine>();
        private static Sprite gemPortrait;

        // The luck's own trace stays on the card as it plays out.
        internal static void Glint(PlayableCard card)
        {
            Chime();
            if (shining.TryGetValue(card, out Coroutine running) && running != null)
            {
                card.StopCoroutine(running);
            }
            shining[card] = card.StartCoroutine(Shine(card));
        }

        // The card shakes, then its gem flickers a few times by swapping in a portrait whose
        // emission lights the gem.
        private static IEnumerator Shine(PlayableCard card)
        {
            card.Anim.GetComponent<Animator>().Play("light_shake", 0, 0f);
            // Even steps light the gem and odd steps darken it: on for 0.12 s, off for 0.08 s, on
            // for 0.12 s, off for 0.08 s, then on for 1.4 s before the final switch-off.
            float[] pulses = { 0.12f, 0.08f, 0.12f, 0.08f, 1.4f };
            for (int i = 0; i < pulses.Length; i++)
            {
                Light(card, i % 2 == 0);
                yield return new WaitForSeconds(pulses[i]);
            }
            Light(card, false);
            shining.Remove(card);
        }

        // The lit portrait is built once: the gem's emission, with pixels it leaves blank taken
        // from the portrait's own emission.
        internal static void Light(Card card, bool on)
        {
            // Cached statically from whichever card lights first, and every later card reuses that
            // portrait.
            if (gemPortrait == null)
            {
                Sprite source = card.Info.portraitTex;
                Color32[] lit = Embedded.Texture("CarbuncleGem_e.png").GetPixels32();
                Color32[] baked = TextureHelper.GetEmissionSprite(source).texture.GetPixels32();
                for (int i = 0; i < lit.Length; i++)
                {
                    // Fully transparent gem pixels fall back to the portrait's emission. Both
                    // arrays are indexed alike and written into a texture the size of the
                    // portrait, so the gem texture is expected to match the portrait's dimensions.
                    if (lit[i].a == 0)
                    {
                        lit[i] = baked[i];
                    }
                }
                Texture2D emission = new Texture2D(source.texture.width, source.texture.height, TextureFormat.RGBA32, false)
                {
                    filterMode = FilterMode.Point
                };
                emission.SetPixels32(lit);
                emission.Apply();
                // Sprite.pivot is measured in pixels, but Sprite.Create takes a fraction of the
                // rect, hence the division: a pivot of 57,47 in a 114×94 rect becomes 0.5,0.5.
                gemPortrait = Sprite.Create(source.texture, source.rect, new Vector2(source.pivot.x / source.rect.width, source.pivot.y / source.rect.height), source.pixelsPerUnit);
                TextureHelper.RegisterEmissionForSprite(gemPortrait, TextureHelper.ConvertTexture(emission));
            }
            card.RenderInfo.portraitOverride = on ? gemPortrait : null;
            card.RenderInfo.forceEmissivePortrait = on;
            card.RenderCard();
        }

        /// <summary>
        /// Matches by card name in the run's deck, so any copy counts.
        /// </summary>
        internal static bool InDeck => RunState.Run.playerDeck.Cards.Exists(card => card.name == CardName);

        internal static void Chime()
        {
            AudioController.Instance.PlaySound2D("Fortune", MixerGroup.None, 0.8f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.None), null, null, null, false);
        }

        // The living Carbuncle, or card carrying this ability, on the given card's side.
        private static PlayableCard For(PlayableCard card)
        {
            if (card == null || Singleton<BoardManager>.Instance == null)
            {
                return null;
            }
            // GetSlots is given the card's own side. The card itself counts if it is a carrier,
            // and the first carrier found is returned.
            foreach (CardSlot slot in Singleton<BoardManager>.Instance.GetSlots(!card.OpponentCard))
            {
                PlayableCard other = slot.Card;
                if (other != null && !other.Dead && (other.Info.name == CardName || other.Info.SpecialAbilities.Contains(ability)))
                {
                    return other;
                }
            }
            return null;
        }

        // The card whose sigil coroutine is running.
        private static PlayableCard Owner(object machine)
        {
            // The coroutine object's <>4__this field holds the component that started it, and that
            // component's PlayableCard is taken as the owner of the roll.
            return ((Component)Traverse.Create(machine).Field("<>4__this").GetValue()).GetComponent<PlayableCard>();
        }

        // A bad roll is, with the given chance, turned into the best one while a Carbuncle
        // stands on the owner's side.
        internal static float Value(float threshold, bool goodBelow, float rescue, object machine)
        {
            float roll = Random.value;
            PlayableCard owner = Owner(machine);
            PlayableCard carbuncle = For(owner);
            // goodBelow says which side of the threshold wins. With 0.5 and true, a roll of 0.7 is
            // bad; with 0.25 and false, a roll of 0.2 is bad.
            bool bad = goodBelow ? roll > threshold : roll <= threshold;
            // A second Random.value decides the rescue, so a rescue of 0.8 saves about four bad
            // rolls in five.
            bool rescued = carbuncle != null && bad && Random.value < rescue;
            Trace(owner, roll.ToString("0.00"), bad, carbuncle, rescued);
            if (!rescued)
            {
                return roll;
            }
            Glint(carbuncle);
            // Returns the extreme on the good side. 0 is never above a non-negative threshold, and
            // 1 is above any threshold under 1.
            return goodBelow ? 0f : 1f;
        }

        // A die that misses its top face lands on it whenever a Carbuncle stands by.
        internal static int Range(int min, int max, object machine)
        {
            int roll = Random.Range(min, max);
            PlayableCard owner = Owner(machine);
            PlayableCard carbuncle = For(owner);
            // Random.Range with ints excludes max, so the top face is max - 1. For Range(1, 7), a
            // roll of 3 is bad and, with a carrier present, becomes 6.
            bool bad = roll != max - 1;
            Trace(owner, roll.ToString(), bad, carbuncle, carbuncle != null && bad);
            if (carbuncle == null || !bad)
            {
                return roll;
            }
            Glint(carbuncle);
            return max - 1;
        }

        private static void Trace(PlayableCard owner, string roll, bool bad, PlayableCard carbuncle, bool rescued)
        {
        }

        // A campfire roll above the safe mark is, three times in four, made safe when the
        // Carbuncle is carried.
        internal static float CampfireRoll(int seed, float safe)
        {
            // Returning 0 puts the roll at or below any non-negative safe mark. The draw that
            // allows this is unseeded, unlike the roll itself.
            float roll = SeededRandom.Value(seed);
            if (roll <= safe || !InDeck || Random.value >= CampfireRescue)
            {
                return roll;
            }
            Chime();
            return 0f;
        }

        // When the Carbuncle is carried, one of the offered choices is now and then swapped for
        // a rare card not already on offer.
        internal static void OfferRare(List<CardChoice> choices, int seed)
        {
            // Deathcard choices and empty entries cannot be swapped.
            List<CardChoice> slots = choices.FindAll(c => !c.isDeathcardChoice && c.CardInfo != null);
            // The chance draw uses seed + 7 and the slot pick uses seed + 13, while the rare is
            // drawn with seed itself, so the same seed gives the same outcome.
            if (slots.Count == 0 || !InDeck || SeededRandom.Value(seed + 7) >= RareChoiceChance)
            {
                return;
            }
            CardInfo rare = CardLoader.GetRandomUnlockedRareCard(seed);
            // When the drawn rare is already on offer, nothing is swapped and no second draw is
            // made.
            if (choices.Exists(c => c.CardInfo != null && c.CardInfo.name == rare.name))
            {
                return;
            }
            slots[SeededRandom.Range(0, slots.Count, seed + 13)].CardInfo = rare;
            Chime();
        }

        // The coroutine body of a sigil method from NevernamedsSigils.
        internal static MethodBase MoveNext(string type, string method)
        {
            // Finds the sigil type by name in the NevernamedsSigils namespace and returns the
            // MoveNext of the iterator behind the named coroutine, which is the method the
            // transpilers rewrite.
            return AccessTools.EnumeratorMoveNext(AccessTools.Method(AccessTools.TypeByName("NevernamedsSigils." + type), method));
        }
        internal static IEnumerable<CodeInstruction> RigValue(IEnumerable<CodeInstruction> instructions, float threshold, bool goodBelow, float rescue)
        {
            MethodInfo random = AccessTools.PropertyGetter(typeof(Random), nameof(Random.value));
            foreach (CodeInstruction instruction in instructions)
            {
                // Each Random.value read becomes a call to Value. Its arguments are pushed in
                // parameter order, with ldarg_0 passing the iterator object as machine. Branch
                // labels move to the first new instruction so that jumps still land.
                if (instruction.Calls(random))
                {
                    yield return new CodeInstruction(OpCodes.Ldc_R4, threshold).MoveLabelsFrom(instruction);
                    yield return new CodeInstruction(goodBelow ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0);
                    yield return new CodeInstruction(OpCodes.Ldc_R4, rescue);
                    yield return new CodeInstruction(OpCodes.Ldarg_0);
                    yield return CodeInstruction.Call(typeof(GoodFortune), nameof(Value));
                }
                else
                {
                    yield return instruction;
                }
            }
        }
    }

    // Flip: the coin.
    [HarmonyPatch]
    internal static class GoodFortune_Flip
    {
        private static MethodBase TargetMethod()
        {
            return GoodFortune.MoveNext("Flip", "Activate");
        }
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // Rolls at or under 0.5 are good, and a bad roll is rescued with chance 0.8.
            return GoodFortune.RigValue(instructions, 0.5f, true, 0.8f);
        }
    }

    // Endangered: survival bought on the Carbuncle's rescued roll.
    [HarmonyPatch]
    internal static class GoodFortune_Endangered
    {
        private static MethodBase TargetMethod()
        {
            return GoodFortune.MoveNext("Endangered", "OnTurnEnd");
        }
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // Here a roll at or under 0.25 is the bad one, and a bad roll is rescued with chance 1
            // while a carrier stands by.
            return GoodFortune.RigValue(instructions, 0.25f, false, 1f);
        }
    }

    // Unlucky: the coin, always rescued.
    [HarmonyPatch]
    internal static class GoodFortune_Unlucky
    {
        private static MethodBase TargetMethod()
        {
            return GoodFortune.MoveNext("Unlucky", "OnOtherCardResolve");
        }
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            return GoodFortune.RigValue(instructions, 0.5f, true, 1f);
        }
    }

    // DamageDice: only the dice's own Range.
    [HarmonyPatch]
    internal static class GoodFortune_DamageDice
    {
        private static MethodBase TargetMethod()
        {
            return GoodFortune.MoveNext("DamageDice", "OnUpkeep");
        }
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            MethodInfo range = AccessTools.Method(typeof(Random), nameof(Random.Range), new[] { typeof(int), typeof(int) });
            foreach (CodeInstruction instruction in instructions)
            {
                if (instruction.Calls(range))
                {
                    // The min and max already pushed for Random.Range stay on the stack as Range's
                    // first two arguments, followed by the iterator object.
                    yield return new CodeInstruction(OpCodes.Ldarg_0).MoveLabelsFrom(instruction);
                    yield return CodeInstruction.Call(typeof(GoodFortune), nameof(GoodFortune.Range));
                }
                else
                {
                    yield return instruction;
                }
            }
        }
    }

    // The campfire's seeded roll.
    [HarmonyPatch]
    internal static class GoodFortune_Campfire
    {
        private static MethodBase TargetMethod()
        {
            return AccessTools.EnumeratorMoveNext(AccessTools.Method(typeof(CardStatBoostSequencer), nameof(CardStatBoostSequencer.StatBoostSequence)));
        }
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            MethodInfo value = AccessTools.Method(typeof(SeededRandom), nameof(SeededRandom.Value));
            foreach (CodeInstruction instruction in instructions)
            {
                if (instruction.Calls(value))
                {
                    // The value pushed for SeededRandom.Value stays on the stack as CampfireRoll's
                    // seed, and local slot 3 of the iterator's MoveNext is passed as the safe
                    // mark.
                    yield return new CodeInstruction(OpCodes.Ldloc_3).MoveLabelsFrom(instruction);
                    yield return CodeInstruction.Call(typeof(GoodFortune), nameof(GoodFortune.CampfireRoll));
                }
                else
                {
                    yield return instruction;
                }
            }
        }
    }

    // Only random card choices are touched.
    [HarmonyPatch(typeof(Part1CardChoiceGenerator), nameof(Part1CardChoiceGenerator.GenerateChoices))]
    internal static class GoodFortune_RareChoice
    {
        [HarmonyPostfix]
        private static void Postfix(List<CardChoice> __result, CardChoicesNodeData data, int randomSeed)
        {
            if (data.choicesType == CardChoicesType.Random)
            {
                GoodFortune.OfferRare(__result, randomSeed);
            }
        }
    }
}
