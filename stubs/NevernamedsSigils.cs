// Stand-in for the sigils mod this plug-in hard-depends on (plugin "nevernamed.inscryption.sigils"):
// a plugin that registers, through the community API, the sigils the mod reaches by name, each a
// plain behaviour with the members the mod patches or reads (coroutines where the mod rewrites one),
// and the deathcard part tables. Only what this mod calls.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BepInEx;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace NevernamedsSigils
{
    [BepInPlugin("nevernamed.inscryption.sigils", "Sigils", "1.0.0")]
    public class SigilsPlugin : BaseUnityPlugin
    {
        public const string Guid = "nevernamed.inscryption.sigils";

        private static Ability New<T>(string name) => AbilityManager.New(Guid, name, name, typeof(T), new Texture2D(49, 49)).ability;

        private void Awake()
        {
            Burning.ability = New<Burning>("Burning");
            Doomed.ability = New<Doomed>("Doomed");
            Immaterial.ability = New<Immaterial>("Immaterial");
            Totemic.ability = New<Totemic>("Totemic");
            Snare.ability = New<Snare>("Snare");
            Afterlife.ability = New<Afterlife>("Afterlife");
            ReturnStrike.ability = New<ReturnStrike>("Return Strike");
            Flip.ability = New<Flip>("Flip");
            Endangered.ability = New<Endangered>("Endangered");
            Unlucky.ability = New<Unlucky>("Unlucky");
            DamageDice.ability = New<DamageDice>("Damage Dice");
        }
    }

    // Burns one health away at its owner's turn end.
    public class Burning : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        public override bool RespondsToTurnEnd(bool playerTurnEnd) => playerTurnEnd != Card.OpponentCard;
        public override IEnumerator OnTurnEnd(bool playerTurnEnd) { yield return Card.TakeDamage(1, null); }
    }

    // Dies at its owner's turn end; its icon shows the turns left.
    public class Doomed : AbilityBehaviour
    {
        public static Ability ability;
        private static Dictionary<int, Texture> countDownIcons = new Dictionary<int, Texture> { { 1, new Texture2D(2, 2) }, { 2, new Texture2D(2, 2) }, { 3, new Texture2D(2, 2) } };
        public override Ability Ability => ability;
        public override bool RespondsToTurnEnd(bool playerTurnEnd) => playerTurnEnd != Card.OpponentCard;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerator OnTurnEnd(bool playerTurnEnd) { yield return Card.Die(false); }
    }

    public class Immaterial : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
    }

    // Answers when a card of its tribe is played on its side.
    public class Totemic : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool RespondsToOtherCardResolve(PlayableCard otherCard) =>
            otherCard.OpponentCard == Card.OpponentCard && Card.Info.tribes.Exists(otherCard.IsOfTribe);
        public override IEnumerator OnOtherCardResolve(PlayableCard otherCard) { otherCard.Anim.StrongNegationEffect(); yield break; }
    }

    // Swallows the card that strikes it and keeps what it was.
    public class Snare : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        private CardInfo storedCard;
        private List<CardModificationInfo> storedTempMods;
        private int storedDamage;
        public override bool RespondsToTakeDamage(PlayableCard source) => source != null && !source.Dead && storedCard == null;
        public override IEnumerator OnTakeDamage(PlayableCard source)
        {
            storedCard = source.Info;
            storedTempMods = new List<CardModificationInfo>(source.TemporaryMods);
            storedDamage = source.Status.damageTaken;
            source.ExitBoard(0.3f, Vector3.zero);
            yield break;
        }
    }

    // On death, its spectral copy goes to its owner's hand.
    public class Afterlife : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        public CardInfo SpectralCard
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                CardInfo copy = CardLoader.GetCardByName(Card.Info.name);
                copy.Mods.Add(new CardModificationInfo { abilities = new List<Ability> { Immaterial.ability, Doomed.ability }, negateAbilities = new List<Ability> { ability } });
                return copy;
            }
        }
        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) => !Card.OpponentCard;
        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer) { yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(SpectralCard); }
    }

    // Strikes back at what hurt it.
    public class ReturnStrike : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool RespondsToTakeDamage(PlayableCard source) => source != null && !source.Dead;
        public override IEnumerator OnTakeDamage(PlayableCard source) { yield return source.TakeDamage(1, Card); }
    }

    // A coin: heads gives one attack, tails costs one health.
    public class Flip : ActivatedAbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        public override IEnumerator Activate()
        {
            if (Random.value <= 0.5f) Card.AddTemporaryMod(new CardModificationInfo(1, 0));
            else yield return Card.TakeDamage(1, null);
        }
    }

    // May die at its owner's turn end.
    public class Endangered : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        public override bool RespondsToTurnEnd(bool playerTurnEnd) => playerTurnEnd != Card.OpponentCard;
        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            if (Random.value <= 0.25f) yield return Card.Die(false);
        }
    }

    // A coin for each card played on its side: tails hurts that card.
    public class Unlucky : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        public override bool RespondsToOtherCardResolve(PlayableCard otherCard) => otherCard.OpponentCard == Card.OpponentCard;
        public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
        {
            if (Random.value > 0.5f) yield return otherCard.TakeDamage(1, null);
        }
    }

    // At its owner's upkeep, rolls a die and deals that much to the card it faces.
    public class DamageDice : AbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;
        public override bool RespondsToUpkeep(bool playerUpkeep) => playerUpkeep != Card.OpponentCard && Card.Slot?.opposingSlot?.Card != null;
        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            int roll = Random.Range(1, 7);
            yield return Card.Slot.opposingSlot.Card.TakeDamage(roll, Card);
        }
    }

    // The parts that deathcard portraits are built from, per tribe code.
    public static class CustomDeathcardPortrait
    {
        public static Dictionary<Tribe, int> tribeToInt = new Dictionary<Tribe, int>();
        public static List<int> validRandomAct1Tribes = new List<int>();
        public static Dictionary<int, List<Sprite>> BodySprites = new Dictionary<int, List<Sprite>>();
        public static Dictionary<int, List<Sprite>> HeadSprites = new Dictionary<int, List<Sprite>>();
        public static Dictionary<int, List<Sprite>> EyesSprites = new Dictionary<int, List<Sprite>>();
        public static Dictionary<int, List<Sprite>> EarsSprites = new Dictionary<int, List<Sprite>>();
    }
}
