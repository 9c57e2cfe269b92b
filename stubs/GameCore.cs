// Stand-in for the game's card and board model (engine stand-in: holds cards, slots, stats, mods and
// triggers; fires a trigger as RespondsTo… then On… run to its end; no other game rules).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DiskCardGame
{
    public enum Ability { None = 0, BoneDigger, DrawRandomCardOnDeath, Evolve, ExplodeOnDeath, Flying, MadTinkerer, SacrificesStable, Sacrificial, SkeletonStrafe, SplitStrike, Strafe, Submerge = 13, NUM_ABILITIES }
    public enum SpecialTriggeredAbility { None = 0, SacrificesThisTurn, NUM_ABILITIES }
    public enum SpecialStatIcon { None = 0, SacrificesThisTurn, NUM_ICONS }
    public enum Tribe { None = 0, Bird, Canine, Hooved, Insect, Reptile, Squirrel, NUM_TRIBES }
    public enum Trait { None = 0, DeathcardCreationNonOption, Gem, Hefty, Pelt, SatisfiesRingTrial, Terrain, Uncuttable }
    public enum CardMetaCategory { ChoiceNode, TraderOffer, Rare, GBCPack, GBCPlayable, Part3Random, NUM_CATEGORIES }
    public enum CardTemple { Nature, Undead, Tech, Wizard }
    public enum CardComplexity { Vanilla, Simple, Intermediate, Advanced }
    public enum GemType { Green, Orange, Blue }
    public enum Trigger { None, ResolveOnBoard, Upkeep, TurnEnd, Die, OtherCardDie, TakeDamage, DealDamage, OtherCardResolve, OtherCardAssignedToSlot, Drawn }

    public class ManagedBehaviour : MonoBehaviour { public virtual void ManagedUpdate() { } }

    public class Singleton<T> : ManagedBehaviour where T : ManagedBehaviour
    {
        static T instance;
        public static T Instance { get => instance != null ? instance : null; set => instance = value; }
        internal override void AwakeInternal() { if (this is T t) instance = t; }
    }

    public class TriggerReceiver : ManagedBehaviour
    {
        public virtual bool RespondsToResolveOnBoard() => false;
        public virtual IEnumerator OnResolveOnBoard() { yield break; }
        public virtual bool RespondsToUpkeep(bool playerUpkeep) => false;
        public virtual IEnumerator OnUpkeep(bool playerUpkeep) { yield break; }
        public virtual bool RespondsToTurnEnd(bool playerTurnEnd) => false;
        public virtual IEnumerator OnTurnEnd(bool playerTurnEnd) { yield break; }
        public virtual bool RespondsToDie(bool wasSacrifice, PlayableCard killer) => false;
        public virtual IEnumerator OnDie(bool wasSacrifice, PlayableCard killer) { yield break; }
        public virtual bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) => false;
        public virtual IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) { yield break; }
        public virtual bool RespondsToTakeDamage(PlayableCard source) => false;
        public virtual IEnumerator OnTakeDamage(PlayableCard source) { yield break; }
        public virtual bool RespondsToDealDamage(int amount, PlayableCard target) => false;
        public virtual IEnumerator OnDealDamage(int amount, PlayableCard target) { yield break; }
        public virtual bool RespondsToOtherCardResolve(PlayableCard otherCard) => false;
        public virtual IEnumerator OnOtherCardResolve(PlayableCard otherCard) { yield break; }
        public virtual bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard) => false;
        public virtual IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard) { yield break; }
        public virtual bool RespondsToDrawn() => false;
        public virtual IEnumerator OnDrawn() { yield break; }

        internal bool RespondsTo(Trigger t, object[] args) => (bool)GetType().GetMethod("RespondsTo" + t).Invoke(this, args);
        internal IEnumerator On(Trigger t, object[] args) => (IEnumerator)GetType().GetMethod("On" + t).Invoke(this, args);
    }

    public abstract class CardTriggerReceiver : TriggerReceiver
    {
        public PlayableCard PlayableCard => GetComponent<PlayableCard>();
        public PlayableCard Card => PlayableCard;
    }

    public abstract class AbilityBehaviour : CardTriggerReceiver
    {
        public abstract Ability Ability { get; }
        public virtual int Priority => 0;
        public AbilityInfo AbilityInfo => AbilitiesUtil.GetInfo(Ability);
        /// <summary>
        /// Does nothing here, so clicking an activated sigil never reaches Activate, whereas in the
        /// game the activated behaviour checks the cost and CanActivate, spends the cost and then
        /// runs Activate.
        /// </summary>
        public void OnActivatedAbility() { }
        /// <summary>
        /// Both presentation steps finish at once with no wait, whereas the game's versions play
        /// the sigil's trigger flourish and its first-time lesson before returning.
        /// </summary>
        public IEnumerator PreSuccessfulTriggerSequence() { yield break; }
        public IEnumerator LearnAbility(float startDelay = 0f) { yield break; }
    }

    public abstract class ActivatedAbilityBehaviour : AbilityBehaviour
    {
        public virtual int EnergyCost => 0;
        public virtual int BonesCost => 0;
        public virtual bool CanActivate() => true;
        public abstract IEnumerator Activate();
    }

    public class SpecialCardBehaviour : CardTriggerReceiver { }

    public abstract class VariableStatBehaviour : SpecialCardBehaviour
    {
        public abstract SpecialStatIcon IconType { get; }
        public abstract int[] GetStatValues();
    }

    // The stat icon that shows the sacrifices made this turn.
    public partial class SacrificesThisTurn : VariableStatBehaviour
    {
        public override SpecialStatIcon IconType => SpecialStatIcon.SacrificesThisTurn;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int[] GetStatValues() => new[] { Singleton<BoardManager>.Instance?.SacrificesMadeThisTurn ?? 0, 0 };
    }

    // The game's per-ability data.
    public partial class AbilityInfo : ScriptableObject
    {
        public Ability ability;
        public string rulebookName, rulebookDescription;
        public int powerLevel;
        public bool opponentUsable, canStack, activated, passive;
        public List<AbilityMetaCategory> metaCategories = new List<AbilityMetaCategory>();
    }
    public partial class StatIconInfo : ScriptableObject
    {
        public SpecialStatIcon iconType;
        public string rulebookName, rulebookDescription;
        public bool appliesToAttack, appliesToHealth;
        public Texture iconGraphic;
        public List<AbilityMetaCategory> metaCategories = new List<AbilityMetaCategory>();
    }
    public class ScriptableObject : UnityEngine.Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public static partial class AbilitiesUtil
    {
        public static readonly List<AbilityInfo> AllAbilities = new List<AbilityInfo>();
        public static AbilityInfo GetInfo(Ability a) => AllAbilities.FirstOrDefault(i => i.ability == a);
        // Which behaviour class runs each ability and special ability; the API's managers fill these.
        public static readonly Dictionary<Ability, Type> AbilityBehaviours = new Dictionary<Ability, Type>();
        public static readonly Dictionary<SpecialTriggeredAbility, Type> SpecialBehaviours = new Dictionary<SpecialTriggeredAbility, Type>();
        public static readonly Dictionary<CardAppearanceBehaviour.Appearance, Type> AppearanceBehaviours = new Dictionary<CardAppearanceBehaviour.Appearance, Type>();
    }

    public partial class CardModificationInfo
    {
        public int attackAdjustment, healthAdjustment, bloodCostAdjustment, bonesCostAdjustment, energyCostAdjustment;
        public List<Ability> abilities = new List<Ability>();
        public List<Ability> negateAbilities = new List<Ability>();
        public List<SpecialTriggeredAbility> specialAbilities = new List<SpecialTriggeredAbility>();
        public string singletonId, nameReplacement;
        public BountyHunterInfo bountyHunterInfo;
        public bool fromDuplicateMerge, fromCardMerge, fromTotem, nonCopyable, sideDeckMod, nullifyGemsCost;
        public CardModificationInfo() { }
        public CardModificationInfo(Ability ability) { abilities.Add(ability); }
        public CardModificationInfo(int attackAdjustment, int healthAdjustment) { this.attackAdjustment = attackAdjustment; this.healthAdjustment = healthAdjustment; }
        public CardModificationInfo FullClone()
        {
            var c = (CardModificationInfo)MemberwiseClone();
            c.abilities = new List<Ability>(abilities); c.negateAbilities = new List<Ability>(negateAbilities); c.specialAbilities = new List<SpecialTriggeredAbility>(specialAbilities);
            return c;
        }
    }

    public partial class CardInfo : ScriptableObject
    {
        public string displayedName, description;
        public int baseAttack, baseHealth, cost, bonesCost, energyCost;
        public List<GemType> gemsCost = new List<GemType>();
        public List<Ability> abilities = new List<Ability>();
        public List<SpecialTriggeredAbility> specialAbilities = new List<SpecialTriggeredAbility>();
        public SpecialStatIcon specialStatIcon;
        public List<Tribe> tribes = new List<Tribe>();
        public List<Trait> traits = new List<Trait>();
        public List<CardMetaCategory> metaCategories = new List<CardMetaCategory>();
        public List<CardAppearanceBehaviour.Appearance> appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>();
        public CardTemple temple;
        public CardComplexity cardComplexity;
        public bool onePerDeck, hideAttackAndHealth, flipPortraitForStrafe;
        public Sprite portraitTex, alternatePortrait, pixelPortrait;
        public Texture2D titleGraphic;
        public Sprite portraitSprite, alternatePortraitSprite, pixelPortraitSprite;
        public Texture emissivePortrait;
        public EvolveParams evolveParams;
        public IceCubeParams iceCubeParams;
        public TailParams tailParams;
        public List<CardModificationInfo> mods = new List<CardModificationInfo>();
        List<Texture> decals = new List<Texture>();
        GameObject animatedPortrait;
        internal Dictionary<string, string> extensionTable = new Dictionary<string, string>();

        public string DisplayedNameLocalized => displayedName;
        public string DisplayedNameEnglish => displayedName;
        public List<CardModificationInfo> Mods => mods;
        public int Attack => baseAttack + mods.Sum(m => m.attackAdjustment);
        public int Health => baseHealth + mods.Sum(m => m.healthAdjustment);
        public int BloodCost => Math.Max(0, cost + mods.Sum(m => m.bloodCostAdjustment));
        public int BonesCost => Math.Max(0, bonesCost + mods.Sum(m => m.bonesCostAdjustment));
        public int EnergyCost => Math.Max(0, energyCost + mods.Sum(m => m.energyCostAdjustment));
        public List<GemType> GemsCost => mods.Any(m => m.nullifyGemsCost) ? new List<GemType>() : gemsCost;
        public List<Ability> DefaultAbilities => abilities;
        public List<Ability> Abilities => abilities.Concat(mods.SelectMany(m => m.abilities)).Where(a => !mods.Any(m => m.negateAbilities.Contains(a))).ToList();
        public List<SpecialTriggeredAbility> SpecialAbilities => specialAbilities.Concat(mods.SelectMany(m => m.specialAbilities)).ToList();
        public SpecialStatIcon SpecialStatIcon => specialStatIcon;
        public List<Texture> TempDecals => decals;
        // The decals the card is drawn with: its own.
        public List<Texture> Decals { [MethodImpl(MethodImplOptions.NoInlining)] get => new List<Texture>(decals); }
        public List<CardMetaCategory> MetaCategories => metaCategories;
        public List<Tribe> Tribes => tribes;
        public bool HasTrait(Trait t) => traits.Contains(t);
        public bool IsOfTribe(Tribe t) => tribes.Contains(t);
        public bool HasAbility(Ability a) => Abilities.Contains(a);
        // How much the card costs, all resources counted together.
        public int CostTier => BloodCost * 3 + BonesCost + EnergyCost + GemsCost.Count * 3;
        public object Clone() { var c = (CardInfo)MemberwiseClone(); c.mods = mods.Select(m => m.FullClone()).ToList(); c.abilities = new List<Ability>(abilities); c.specialAbilities = new List<SpecialTriggeredAbility>(specialAbilities); c.tribes = new List<Tribe>(tribes); c.traits = new List<Trait>(traits); c.metaCategories = new List<CardMetaCategory>(metaCategories); c.appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>(appearanceBehaviour); c.decals = new List<Texture>(decals); c.extensionTable = new Dictionary<string, string>(extensionTable); return c; }
    }

    public class EvolveParams { public CardInfo evolution; public int turnsToEvolve = 1; }
    public class IceCubeParams { public CardInfo creatureWithin; }
    public class TailParams { public CardInfo tail; }

    public static partial class CardLoader
    {
        // Every card the game knows; the API's CardManager adds to it.
        public static readonly List<CardInfo> AllData = new List<CardInfo>();
        public static CardInfo GetCardByName(string name)
        {
            var info = AllData.FirstOrDefault(c => c.name == name);
            return info == null ? null : (CardInfo)info.Clone();
        }
        // A copy of one of the rare cards, picked with the seed; null when there is none.
        public static CardInfo GetRandomUnlockedRareCard(int seed)
        {
            var rares = GetUnlockedCards(CardMetaCategory.Rare, CardTemple.Nature);
            return rares.Count == 0 ? null : rares[SeededRandom.Range(0, rares.Count, seed)];
        }
        /// <summary>
        /// Every card of the category and temple counts, whether unlocked or not, whereas the game
        /// also leaves out cards the player's progress has not unlocked.
        /// </summary>
        public static List<CardInfo> GetUnlockedCards(CardMetaCategory category, CardTemple temple) =>
            AllData.Where(c => c.metaCategories.Contains(category) && c.temple == temple).Select(c => (CardInfo)c.Clone()).ToList();
    }

    public class CardRenderInfo
    {
        public Texture baseTextureOverride;
        public Sprite portraitOverride;
        public bool forceEmissivePortrait, hidePortrait, hiddenAttack, hiddenHealth;
        public string nameOverride;
        public Color attackTextColor = Color.black, healthTextColor = Color.black, nameTextColor = Color.black, portraitColor = Color.white;
        public CardInfo baseInfo;
        public int attack, health, energyCost;
        public Color defaultAbilityColor = Color.black;
        public Dictionary<Ability, Texture> overriddenAbilityIcons = new Dictionary<Ability, Texture>();
        public List<Texture> temporaryDecals = new List<Texture>();
        public void OverrideAbilityIcon(Ability ability, Texture texture) => overriddenAbilityIcons[ability] = texture;
    }

    public partial class RenderStatsLayer : ManagedBehaviour
    {
        public Color EmissionColor { get; private set; }
        public void SetEmissionColor(Color c) => EmissionColor = c;
    }

    public partial class CardAppearanceBehaviour : ManagedBehaviour
    {
        public enum Appearance { None = 0, DefaultTerrain, DynamicPortrait, GoldEmission, MergeableCard, PixelPortrait, RareCardBackground, RedEmission, TerrainBackground, NUM_APPEARANCES }
        public Card Card => GetComponent<Card>();
        public virtual void ApplyAppearance() { }
        public virtual void ResetAppearance() { }
        public virtual void OnPreRenderCard() { }
    }

    public partial class CardAnimationController : ManagedBehaviour
    {
        // The card's animations play through the Animator beside it.
        internal override void AwakeInternal() { if (GetComponent<Animator>() == null) gameObject.AddComponent<Animator>(); }
        /// <summary>
        /// Each animation call only bumps one of these counters and returns, and the impact
        /// callback runs straight away, whereas the game plays the animation and calls back at the
        /// moment of impact.
        /// </summary>
        public int transforms, negations, attacks;
        public void PlayTransformAnimation() => transforms++;
        public void StrongNegationEffect() => negations++;
        public void LightNegationEffect() => negations++;
        public void NegationEffect(bool strong) => negations++;
        public void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot) => attacks++;
        public void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot, Action impactCallback) { attacks++; impactCallback?.Invoke(); }
        public void SetSacrificeHoverMarkerShown(bool shown) { }
        public void SetMarkedForSacrifice(bool marked) { }
        public void PlaySacrificeSound() { }
        public void PlaySacrificeParticles() { }
    }
    public partial class PaperCardAnimationController : CardAnimationController { GameObject deathParticles; }

    public partial class Card : MainInputInteractable
    {
        CardInfo info;
        public CardInfo Info => info;
        public CardRenderInfo RenderInfo = new CardRenderInfo();
        public int renders;
        public RenderStatsLayer StatsLayer => GetComponent<RenderStatsLayer>() ?? gameObject.AddComponent<RenderStatsLayer>();
        public CardAnimationController Anim => GetComponent<CardAnimationController>() ?? gameObject.AddComponent<PaperCardAnimationController>();
        public bool FaceDown { get; private set; }
        public Texture cardback;
        public virtual void SetInfo(CardInfo info)
        {
            this.info = info;
            name = info?.name;
            ClearAppearanceBehaviours();
            foreach (var a in info?.appearanceBehaviour ?? new List<CardAppearanceBehaviour.Appearance>())
                if (AbilitiesUtil.AppearanceBehaviours.TryGetValue(a, out var type) && GetComponent(type) == null)
                    ((CardAppearanceBehaviour)gameObject.AddComponent(type)).ApplyAppearance();
        }
        public void ClearAppearanceBehaviours()
        {
            foreach (var b in GetComponents<CardAppearanceBehaviour>()) { b.ResetAppearance(); Destroy(b); }
        }
        public T[] GetComponents<T>() => gameObject.GetComponentsInChildren<T>().Where(c => ((Component)(object)c).gameObject == gameObject).ToArray();
        public void RenderCard()
        {
            renders++;
            foreach (var b in GetComponents<CardAppearanceBehaviour>()) b.OnPreRenderCard();
        }
        public virtual void SetFaceDown(bool faceDown, bool immediate = false) => FaceDown = faceDown;
        public void SetCardback(Texture texture) => cardback = texture;
        public void SetCardbackToDefault() => cardback = null;
        public void AddDecal(Texture texture) => RenderInfo.temporaryDecals.Add(texture);
    }

    public class PlayableCardStatus { public int damageTaken; public bool hiddenAbility; public List<Ability> hiddenAbilities = new List<Ability>(); }

    public partial class PlayableCard : Card
    {
        public CardSlot Slot;
        public bool OpponentCard;
        public bool Dead;
        bool dying;
        public CardSlot OriginatedFromSlot;
        public PlayableCardStatus Status = new PlayableCardStatus();
        public List<CardModificationInfo> TemporaryMods = new List<CardModificationInfo>();
        public CardTriggerHandler TriggerHandler => GetComponent<CardTriggerHandler>() ?? gameObject.AddComponent<CardTriggerHandler>();
        public bool OnBoard => Slot != null && !Dead;
        public int MaxHealth => Info.Health + TemporaryMods.Sum(m => m.healthAdjustment) + GetPassiveHealthBuffs();
        public int Health => MaxHealth - Status.damageTaken;
        public int Attack => Math.Max(0, Info.Attack + TemporaryMods.Sum(m => m.attackAdjustment) + GetPassiveAttackBuffs());
        public int EnergyCost => Info.EnergyCost;
        public int BloodCost => Info.BloodCost;
        public int BonesCost => Info.BonesCost;
        public List<Ability> AllAbilities() => Info.Abilities.Concat(TemporaryMods.SelectMany(m => m.abilities)).Where(a => !TemporaryMods.Any(m => m.negateAbilities.Contains(a))).ToList();
        public bool HasAbility(Ability a) => AllAbilities().Contains(a);
        public bool HasTrait(Trait t) => Info.HasTrait(t);
        public bool IsOfTribe(Tribe t) => Info.IsOfTribe(t);

        public static PlayableCard Spawn(CardInfo info, bool opponent = false)
        {
            var card = new GameObject(info?.name).AddComponent<PlayableCard>();
            card.OpponentCard = opponent;
            card.SetInfo(info);
            return card;
        }

        public override void SetInfo(CardInfo info)
        {
            base.SetInfo(info);
            TriggerHandler.Reset(this);
        }

        public void AddTemporaryMod(CardModificationInfo mod)
        {
            TemporaryMods.Add(mod);
            foreach (var a in mod.abilities) TriggerHandler.AddAbility(a);
            foreach (var s in mod.specialAbilities) TriggerHandler.AddSpecial(s);
        }
        public void RemoveTemporaryMod(CardModificationInfo mod, bool updateDisplay = true) => TemporaryMods.Remove(mod);
        public void SetIsOpponentCard(bool opponentCard = true) => OpponentCard = opponentCard;
        public void UpdateFaceUpOnBoardEffects() { }
        public void SwitchToPortrait(Sprite portrait) { RenderInfo.portraitOverride = portrait; RenderCard(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetPassiveAttackBuffs() => Receivers<InscryptionAPI.Triggers.IPassiveAttackBuff>().Sum(b => b.GetPassiveAttackBuff(this));
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetPassiveHealthBuffs() => Receivers<InscryptionAPI.Triggers.IPassiveHealthBuff>().Sum(b => b.GetPassiveHealthBuff(this));
        // The receivers of an API trigger among the cards on the board.
        internal static List<T> Receivers<T>() => Singleton<BoardManager>.Instance == null ? new List<T>() :
            Singleton<BoardManager>.Instance.CardsOnBoard.Where(c => !c.Dead).SelectMany(c => c.TriggerHandler.GetAllReceivers().OfType<T>()).ToList();

        public bool CanBeSacrificed { [MethodImpl(MethodImplOptions.NoInlining)] get => !FaceDown && !Info.HasTrait(Trait.Terrain); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanPlay()
        {
            var res = Singleton<ResourcesManager>.Instance;
            if (res == null) return true;
            int sacrificable = Singleton<BoardManager>.Instance?.GetSlots(true).Count(s => s.Card != null && s.Card.CanBeSacrificed) ?? 0;
            // Gem costs are not checked here, whereas the game also refuses a card whose gems are
            // not in play.
            return sacrificable >= Info.BloodCost && Info.BonesCost <= res.PlayerBones && EnergyCost <= res.PlayerEnergy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AttackIsBlocked(CardSlot opposingSlot) => opposingSlot?.Card != null && opposingSlot.Card.HasAbility(Ability.Flying) == false && HasAbility(Ability.Flying) && false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<CardSlot> GetOpposingSlots()
        {
            var slots = Slot?.opposingSlot == null ? new List<CardSlot>() : new List<CardSlot> { Slot.opposingSlot };
            foreach (var r in TriggerHandler.GetAllReceivers().OfType<InscryptionAPI.Triggers.IGetOpposingSlots>().Where(r => r.RespondsToGetOpposingSlots()).ToList())
            {
                var added = r.GetOpposingSlots(new List<CardSlot>(slots), new List<CardSlot>());
                if (r.RemoveDefaultAttackSlot()) slots.Remove(Slot.opposingSlot);
                slots.AddRange(added);
            }
            return slots;
        }

        public bool IsFlyingAttackingReach() => false;

        public IEnumerator TakeDamage(int damage, PlayableCard attacker)
        {
            Status.damageTaken += damage;
            if (TriggerHandler.RespondsToTrigger(Trigger.TakeDamage, attacker)) yield return TriggerHandler.OnTrigger(Trigger.TakeDamage, attacker);
            if (attacker != null && attacker.TriggerHandler.RespondsToTrigger(Trigger.DealDamage, damage, this))
                yield return attacker.TriggerHandler.OnTrigger(Trigger.DealDamage, damage, this);
            if (Health <= 0) yield return Die(false, attacker);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator Die(bool wasSacrifice, PlayableCard killer = null, bool playSound = true)
        {
            if (Dead || dying) yield break;
            dying = true;
            CardSlot slot = Slot;
            // The board lets go of the dying card before its own death triggers run; the card still knows its slot.
            if (slot != null && slot.Card == this) slot.Card = null;
            if (TriggerHandler.RespondsToTrigger(Trigger.Die, wasSacrifice, killer)) yield return TriggerHandler.OnTrigger(Trigger.Die, wasSacrifice, killer);
            Dead = true;
            if (Singleton<GlobalTriggerHandler>.Instance != null)
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardDie, false, this, slot, !wasSacrifice, killer);
            UnassignFromSlot();
            Destroy(gameObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnassignFromSlot()
        {
            if (Slot != null && Slot.Card == this) Slot.Card = null;
            Slot = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator Sacrifice()
        {
            if (Singleton<BoardManager>.Instance != null) Singleton<BoardManager>.Instance.SacrificesMadeThisTurn++;
            yield return Die(true);
        }

        /// <summary>
        /// Swaps the info at once between the two callbacks with no wait, whereas the game turns
        /// the card over and back around the swap.
        /// </summary>
        public IEnumerator TransformIntoCard(CardInfo evolvedInfo, Action preTransformCallback = null, Action onTransformedCallback = null)
        {
            preTransformCallback?.Invoke();
            SetInfo(evolvedInfo);
            onTransformedCallback?.Invoke();
            yield break;
        }

        /// <summary>
        /// Destroys the card at once and ignores tweenLength and destinationOffset, whereas the
        /// game moves the card away by the offset over tweenLength before it goes.
        /// </summary>
        public void ExitBoard(float tweenLength, Vector3 destinationOffset)
        {
            UnassignFromSlot();
            Destroy(gameObject);
        }
    }

    public partial class CardTriggerHandler : ManagedBehaviour
    {
        public readonly List<TriggerReceiver> triggeredAbilities = new List<TriggerReceiver>();
        public readonly List<TriggerReceiver> specialAbilities = new List<TriggerReceiver>();
        internal void Reset(PlayableCard card)
        {
            foreach (var r in triggeredAbilities.Concat(specialAbilities)) Destroy(r);
            triggeredAbilities.Clear(); specialAbilities.Clear();
            foreach (var a in card.Info?.Abilities ?? new List<Ability>()) AddAbility(a);
            foreach (var s in card.Info?.SpecialAbilities ?? new List<SpecialTriggeredAbility>()) AddSpecial(s);
        }
        public void AddAbility(Ability ability)
        {
            if (AbilitiesUtil.AbilityBehaviours.TryGetValue(ability, out var type) && (AbilitiesUtil.GetInfo(ability)?.canStack == true || !triggeredAbilities.Any(r => r.GetType() == type)))
                triggeredAbilities.Add((TriggerReceiver)gameObject.AddComponent(type));
        }
        public void AddAbility(SpecialTriggeredAbility ability) => AddSpecial(ability);
        internal void AddSpecial(SpecialTriggeredAbility ability)
        {
            if (AbilitiesUtil.SpecialBehaviours.TryGetValue(ability, out var type) && !specialAbilities.Any(r => r.GetType() == type))
                specialAbilities.Add((TriggerReceiver)gameObject.AddComponent(type));
        }
        IEnumerable<TriggerReceiver> Live() => GetAllReceivers();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<TriggerReceiver> GetAllReceivers()
        {
            var card = GetComponent<PlayableCard>();
            var all = card == null ? new List<Ability>() : card.AllAbilities();
            return specialAbilities.Concat(triggeredAbilities.Where(r => r is not AbilityBehaviour ab || all.Contains(ab.Ability))).Where(r => r).ToList();
        }
        public bool RespondsToTrigger(Trigger trigger, params object[] args) => Live().Any(r => r.RespondsTo(trigger, args));
        public IEnumerator OnTrigger(Trigger trigger, params object[] args)
        {
            foreach (var r in Live())
                if (r && r.RespondsTo(trigger, args)) yield return r.On(trigger, args);
        }
    }

    public partial class GlobalTriggerHandler : Singleton<GlobalTriggerHandler>
    {
        public IEnumerator TriggerCardsOnBoard(Trigger trigger, bool triggerFacedown, params object[] args)
        {
            var board = Singleton<BoardManager>.Instance;
            if (board == null) yield break;
            foreach (var card in board.CardsOnBoard)
                if ((triggerFacedown || !card.FaceDown) && !card.Dead && card.TriggerHandler.RespondsToTrigger(trigger, args))
                    yield return card.TriggerHandler.OnTrigger(trigger, args);
        }
    }

    public partial class CardSlot : ManagedBehaviour
    {
        public PlayableCard Card;
        public CardSlot opposingSlot;
        public bool IsPlayerSlot;
        public int Index;
        public bool Enabled = true;
        public void SetEnabled(bool enabled) => Enabled = enabled;
        public void ShowState(HighlightedInteractable.State state, bool a = false, bool b = false) { }
    }
    public class HighlightedInteractable { public enum State { Interactable, NonInteractable, Highlighted } }

    public partial class BoardManager : Singleton<BoardManager>
    {
        public List<CardSlot> playerSlots = new List<CardSlot>(), opponentSlots = new List<CardSlot>();
        public PlayableCard CurrentSacrificeDemandingCard;
        public bool ChoosingSlot, ChoosingSacrifices;
        public ViewController.ControlMode ChoosingSlotViewMode => ViewController.ControlMode.ChoosingSlot;
        public ViewController.ControlMode DefaultViewMode => ViewController.ControlMode.Default;
        // The slot the player will pick at the next ChooseTarget; none means the choice is cancelled.
        public CardSlot playerTarget;

        public IEnumerator ChooseTarget(List<CardSlot> allTargets, List<CardSlot> validTargets, Action<CardSlot> targetSelectedCallback,
            Action<CardSlot> invalidTargetCallback, Action<CardSlot> slotCursorEnterCallback, Func<bool> cancelCondition, CursorType cursorType = CursorType.Default)
        {
            ChoosingSlot = true;
            CardSlot pick = playerTarget;
            playerTarget = null;
            if (pick != null && !cancelCondition())
            {
                slotCursorEnterCallback(pick);
                if (validTargets.Contains(pick)) targetSelectedCallback(pick); else invalidTargetCallback(pick);
            }
            ChoosingSlot = false;
            yield break;
        }
        int sacrificesMadeThisTurn;
        public int SacrificesMadeThisTurn { get => sacrificesMadeThisTurn; [MethodImpl(MethodImplOptions.NoInlining)] set => sacrificesMadeThisTurn = value; }
        public List<CardSlot> PlayerSlotsCopy => new List<CardSlot>(playerSlots);
        public List<CardSlot> OpponentSlotsCopy => new List<CardSlot>(opponentSlots);
        public List<CardSlot> AllSlotsCopy => playerSlots.Concat(opponentSlots).ToList();
        public List<PlayableCard> CardsOnBoard => AllSlotsCopy.Where(s => s.Card != null).Select(s => s.Card).ToList();
        public List<CardSlot> GetSlots(bool getPlayerSlots) => getPlayerSlots ? PlayerSlotsCopy : OpponentSlotsCopy;
        public CardSlot GetAdjacent(CardSlot slot, bool adjacentOnLeft) =>
            GetSlots(slot.IsPlayerSlot).FirstOrDefault(s => s.Index == slot.Index + (adjacentOnLeft ? -1 : 1));
        public List<CardSlot> GetAdjacentSlots(CardSlot slot)
        {
            var row = GetSlots(slot.IsPlayerSlot);
            return row.Where(s => Math.Abs(s.Index - slot.Index) == 1).ToList();
        }

        // Lays out a board of the given width, each player slot facing an opponent slot.
        public static BoardManager Create(int width = 4)
        {
            var board = new GameObject("Board").AddComponent<BoardManager>();
            for (int i = 0; i < width; i++)
            {
                var p = new GameObject("PlayerSlot" + i).AddComponent<CardSlot>();
                var o = new GameObject("OpponentSlot" + i).AddComponent<CardSlot>();
                p.IsPlayerSlot = true; p.Index = o.Index = i; p.opposingSlot = o; o.opposingSlot = p;
                board.playerSlots.Add(p); board.opponentSlots.Add(o);
            }
            return board;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator AssignCardToSlot(PlayableCard card, CardSlot slot, float transitionDuration = 0.1f, Action tweenCompleteCallback = null, bool resolveTriggers = true)
        {
            if (card.Slot != null) card.Slot.Card = null;
            card.Slot = slot;
            slot.Card = card;
            tweenCompleteCallback?.Invoke();
            if (resolveTriggers && Singleton<GlobalTriggerHandler>.Instance != null)
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardAssignedToSlot, false, card);
        }

        public IEnumerator ResolveCardOnBoard(PlayableCard card, CardSlot slot, float tweenLength = 0.1f, Action landOnBoardCallback = null, bool resolveTriggers = true)
        {
            yield return AssignCardToSlot(card, slot, tweenLength, landOnBoardCallback, resolveTriggers);
            if (!resolveTriggers) yield break;
            if (card.TriggerHandler.RespondsToTrigger(Trigger.ResolveOnBoard)) yield return card.TriggerHandler.OnTrigger(Trigger.ResolveOnBoard);
            foreach (var other in CardsOnBoard.Where(c => c != card && !c.Dead))
                if (other.TriggerHandler.RespondsToTrigger(Trigger.OtherCardResolve, card)) yield return other.TriggerHandler.OnTrigger(Trigger.OtherCardResolve, card);
        }

        // Whether the chosen sacrifices leave a player slot free for the card: an empty slot, or a sacrificed card that leaves its slot.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SacrificesCreateRoomForCard(PlayableCard card, List<CardSlot> sacrifices) =>
            playerSlots.Exists(s => s.Card == null) || sacrifices.Exists(s => s.Card != null && s.Card.CanBeSacrificed);

        public IEnumerator CreateCardInSlot(CardInfo info, CardSlot slot, float transitionLength = 0.1f, bool resolveTriggers = true)
        {
            var card = PlayableCard.Spawn(info, !slot.IsPlayerSlot);
            yield return ResolveCardOnBoard(card, slot, transitionLength, null, resolveTriggers);
        }
    }

    public partial class ResourcesManager : Singleton<ResourcesManager>
    {
        public int PlayerBones, PlayerEnergy, PlayerMaxEnergy;
        public IEnumerator AddBones(int amount, CardSlot slot = null) { PlayerBones += amount; yield break; }
        public IEnumerator SpendBones(int amount) { PlayerBones -= amount; yield break; }
        public IEnumerator SpendEnergy(int amount) { PlayerEnergy -= amount; yield break; }
        /// <summary>
        /// Neither energy method caps anything here: energy can pass PlayerMaxEnergy and the
        /// maximum can pass six, whereas the game stops energy at the maximum and the maximum at
        /// six.
        /// </summary>
        public IEnumerator AddMaxEnergy(int amount) { PlayerMaxEnergy += amount; yield break; }
        public IEnumerator AddEnergy(int amount) { PlayerEnergy += amount; yield break; }
    }

    public partial class CombatPhaseManager : ManagedBehaviour
    {
        // One card's strikes at every slot it opposes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator SlotAttackSequence(CardSlot slot)
        {
            if (slot.Card == null) yield break;
            foreach (var target in slot.Card.GetOpposingSlots())
            {
                yield return SlotAttackSlot(slot, target);
                foreach (var r in PlayableCard.Receivers<InscryptionAPI.Triggers.IOnPostSingularSlotAttackSlot>())
                    if (r.RespondsToPostSingularSlotAttackSlot(slot, target)) yield return r.OnPostSingularSlotAttackSlot(slot, target);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator SlotAttackSlot(CardSlot attackingSlot, CardSlot opposingSlot, float waitAfter = 0f)
        {
            var attacker = attackingSlot.Card;
            if (attacker == null || attacker.Attack <= 0) yield break;
            if (opposingSlot.Card != null && !attacker.AttackIsBlocked(opposingSlot))
                yield return opposingSlot.Card.TakeDamage(attacker.Attack, attacker);
            else if (opposingSlot.Card == null)
            {
                DamageDealtThisPhase += attacker.Attack;
                foreach (var r in PlayableCard.Receivers<InscryptionAPI.Triggers.IOnCardDealtDamageDirectly>())
                    if (r.RespondsToCardDealtDamageDirectly(attacker, opposingSlot, attacker.Attack)) yield return r.OnCardDealtDamageDirectly(attacker, opposingSlot, attacker.Attack);
            }
        }
        public int DamageDealtThisPhase;
    }

    public partial class TurnManager : Singleton<TurnManager>
    {
        public int TurnNumber;
        public bool IsPlayerTurn = true;
        public bool GameEnding;
        public Opponent opponent;
        public Opponent Opponent => opponent;
        public CombatPhaseManager CombatPhaseManager => GetComponent<CombatPhaseManager>() ?? gameObject.AddComponent<CombatPhaseManager>();
        public bool PlayerWon;

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool PlayerIsWinner() => PlayerWon;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator SetupPhase(EncounterData encounterData)
        {
            TurnNumber = 0;
            yield break;
        }

        // One side's upkeep: its turn starts and every card on the board hears of it.
        public IEnumerator DoUpkeepPhase(bool playerUpkeep)
        {
            IsPlayerTurn = playerUpkeep;
            if (playerUpkeep) TurnNumber++;
            if (Singleton<GlobalTriggerHandler>.Instance != null)
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.Upkeep, false, playerUpkeep);
        }

        // One side's combat: each of its cards strikes the slots it opposes.
        public IEnumerator DoCombatPhase(bool playerIsAttacker)
        {
            // Only runs the attacks, whereas the game's combat phase clears DamageDealtThisPhase
            // first and puts it on the scales after, so here the count keeps adding up across
            // phases.
            var board = Singleton<BoardManager>.Instance;
            foreach (var slot in board.GetSlots(playerIsAttacker))
                yield return CombatPhaseManager.SlotAttackSequence(slot);
        }

        public IEnumerator DoTurnEnd(bool playerTurnEnd)
        {
            if (Singleton<GlobalTriggerHandler>.Instance != null)
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, false, playerTurnEnd);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator CleanupPhase()
        {
            GameEnding = false;
            yield break;
        }
    }
}
