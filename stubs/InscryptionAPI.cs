// Stand-in for the community API (library stand-in): managers that really register the abilities,
// special abilities, appearances, stat icons, costs and cards they are given and hand out ids
// through GuidManager, the card extension helpers, the texture and sound loaders, and modded save
// data, and the community patch's Part 1 cost textures. Only the members this mod calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiskCardGame;
using UnityEngine;

namespace InscryptionAPI.Guid
{
    // New enum values, one per (guid, name), numbered after the game's own values.
    public static partial class GuidManager
    {
        private const int FirstCustom = 5000;
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, string> keys = new Dictionary<int, string>();

        /// <summary>
        /// Ids are handed out in call order and kept only in memory, so the same guid and name can
        /// get a different value in another session, whereas the API keeps its mapping in the save
        /// data. For example, the first key registered gets 5000 and the third gets 5002, and
        /// asking again for an existing key returns its stored id.
        /// </summary>
        public static T GetEnumValue<T>(string guid, string value) where T : unmanaged, Enum
        {
            string key = typeof(T).FullName + "_" + guid + "_" + value;
            if (!ids.TryGetValue(key, out int id))
            {
                id = FirstCustom + ids.Count;
                ids[key] = id;
                keys[id] = guid + "\n" + value;
            }
            return (T)Enum.ToObject(typeof(T), id);
        }

        public static bool TryGetGuidAndKeyEnumValue<T>(T value, out string guid, out string key) where T : unmanaged, Enum
        {
            guid = key = null;
            if (!keys.TryGetValue(Convert.ToInt32(value), out string both)) return false;
            string[] parts = both.Split('\n');
            guid = parts[0]; key = parts[1];
            return true;
        }
    }
}

namespace InscryptionAPI.Card
{
    using InscryptionAPI.Guid;

    public static partial class AbilityManager
    {
        public class FullAbility
        {
            public readonly Ability Id;
            public readonly AbilityInfo Info;
            public readonly Type AbilityBehavior;
            public Texture Texture;
            public FullAbility(Ability id, AbilityInfo info, Type behaviour, Texture texture) { Id = id; Info = info; AbilityBehavior = behaviour; Texture = texture; }
        }

        public static readonly List<FullAbility> AllAbilities = new List<FullAbility>();

        public static AbilityInfo New(string guid, string rulebookName, string rulebookDescription, Type behavior, Texture tex)
        {
            AbilityInfo info = ScriptableObject.CreateInstance<AbilityInfo>();
            info.rulebookName = rulebookName;
            info.rulebookDescription = rulebookDescription;
            info.ability = GuidManager.GetEnumValue<Ability>(guid, rulebookName);
            AllAbilities.Add(new FullAbility(info.ability, info, behavior, tex));
            AbilitiesUtil.AllAbilities.Add(info);
            AbilitiesUtil.AbilityBehaviours[info.ability] = behavior;
            return info;
        }
    }

    public static partial class SpecialTriggeredAbilityManager
    {
        public class FullSpecialTriggeredAbility
        {
            public readonly SpecialTriggeredAbility Id;
            public readonly string AbilityName;
            public readonly Type AbilityBehaviour;
            public FullSpecialTriggeredAbility(SpecialTriggeredAbility id, string name, Type behaviour) { Id = id; AbilityName = name; AbilityBehaviour = behaviour; }
        }

        public static readonly List<FullSpecialTriggeredAbility> AllSpecialTriggers = new List<FullSpecialTriggeredAbility>();

        public static FullSpecialTriggeredAbility Add(string guid, string abilityName, Type behavior)
        {
            SpecialTriggeredAbility id = GuidManager.GetEnumValue<SpecialTriggeredAbility>(guid, abilityName);
            FullSpecialTriggeredAbility full = AllSpecialTriggers.Find(a => a.Id == id);
            if (full != null) return full;
            full = new FullSpecialTriggeredAbility(id, abilityName, behavior);
            AllSpecialTriggers.Add(full);
            AbilitiesUtil.SpecialBehaviours[full.Id] = behavior;
            return full;
        }
    }

    public static partial class CardAppearanceBehaviourManager
    {
        public class FullCardAppearanceBehaviour
        {
            public readonly CardAppearanceBehaviour.Appearance Id;
            public readonly string Name;
            public readonly Type AppearanceBehaviour;
            public FullCardAppearanceBehaviour(CardAppearanceBehaviour.Appearance id, string name, Type behaviour) { Id = id; Name = name; AppearanceBehaviour = behaviour; }
        }

        public static readonly List<FullCardAppearanceBehaviour> AllAppearances = new List<FullCardAppearanceBehaviour>();

        public static FullCardAppearanceBehaviour Add(string guid, string behaviourName, Type behaviour)
        {
            var full = new FullCardAppearanceBehaviour(GuidManager.GetEnumValue<CardAppearanceBehaviour.Appearance>(guid, behaviourName), behaviourName, behaviour);
            AllAppearances.Add(full);
            AbilitiesUtil.AppearanceBehaviours[full.Id] = behaviour;
            return full;
        }
    }

    public static partial class StatIconManager
    {
        public class FullStatIcon
        {
            public readonly SpecialStatIcon Id;
            public readonly StatIconInfo Info;
            public readonly Type VariableStatBehavior;
            public FullStatIcon(SpecialStatIcon id, StatIconInfo info, Type behaviour) { Id = id; Info = info; VariableStatBehavior = behaviour; }
        }

        public static readonly List<FullStatIcon> AllStatIcons = new List<FullStatIcon>();

        public static StatIconInfo New(string guid, string rulebookName, string rulebookDescription, Type behavior)
        {
            StatIconInfo info = ScriptableObject.CreateInstance<StatIconInfo>();
            info.rulebookName = rulebookName;
            info.rulebookDescription = rulebookDescription;
            info.iconType = GuidManager.GetEnumValue<SpecialStatIcon>(guid, rulebookName);
            AllStatIcons.Add(new FullStatIcon(info.iconType, info, behavior));
            // A card with the icon runs its behaviour as a special ability of the same name.
            AbilitiesUtil.SpecialBehaviours[GuidManager.GetEnumValue<SpecialTriggeredAbility>(guid, rulebookName)] = behavior;
            return info;
        }
    }

    public static partial class CardManager
    {
        private static readonly List<CardInfo> baseCards = new List<CardInfo>();
        internal static CardInfo Base(string name) => baseCards.Find(c => c.name == name);

        // Each handler gets the list and hands back the list the game will use.
        public static event Func<List<CardInfo>, List<CardInfo>> ModifyCardList;

        // The registered cards, copied and passed through every ModifyCardList handler; the game's
        // card list is replaced with the result.
        public static List<CardInfo> AllCardsCopy => SyncCardList();

        public static List<CardInfo> SyncCardList()
        {
            List<CardInfo> cards = baseCards.Select(c => c.Clone() as CardInfo).ToList();
            foreach (Func<List<CardInfo>, List<CardInfo>> handler in ModifyCardList?.GetInvocationList() ?? new Delegate[0])
                cards = handler(cards);
            CardLoader.AllData.Clear();
            CardLoader.AllData.AddRange(cards);
            return cards;
        }

        public static void Add(string modPrefix, CardInfo newCard)
        {
            if (!newCard.name.StartsWith(modPrefix + "_")) newCard.name = modPrefix + "_" + newCard.name;
            baseCards.Add(newCard);
            CardLoader.AllData.Add(newCard);
        }

        public static CardInfo New(string modPrefix, string name, string displayName, int attack, int health, string description = null)
        {
            CardInfo card = ScriptableObject.CreateInstance<CardInfo>();
            card.name = name;
            card.displayedName = displayName;
            card.baseAttack = attack;
            card.baseHealth = health;
            card.description = description;
            Add(modPrefix, card);
            return card;
        }

        // Each card keeps its own table; a clone starts with a copy of it.
        public static Dictionary<string, string> GetCardExtensionTable(this CardInfo card) => card.extensionTable;
    }

    public static partial class CardExtensions
    {
        public static CardInfo SetExtendedProperty(this CardInfo info, string propertyName, object value)
        {
            info.GetCardExtensionTable()[propertyName] = value?.ToString();
            return info;
        }

        public static string GetExtendedProperty(this CardInfo info, string propertyName) =>
            info.GetCardExtensionTable().TryGetValue(propertyName, out string value) ? value : null;

        public static CardInfo AddAbilities(this CardInfo info, params Ability[] abilities) { info.abilities.AddRange(abilities); return info; }
        public static CardInfo AddSpecialAbilities(this CardInfo info, params SpecialTriggeredAbility[] abilities) { info.specialAbilities.AddRange(abilities); return info; }
        public static CardInfo AddAppearances(this CardInfo info, params CardAppearanceBehaviour.Appearance[] appearances) { info.appearanceBehaviour.AddRange(appearances.Where(a => !info.appearanceBehaviour.Contains(a))); return info; }
        public static CardInfo AddMetaCategories(this CardInfo info, params CardMetaCategory[] categories) { info.metaCategories.AddRange(categories.Where(c => !info.metaCategories.Contains(c))); return info; }
        public static CardInfo AddTraits(this CardInfo info, params Trait[] traits) { info.traits.AddRange(traits.Where(t => !info.traits.Contains(t))); return info; }
        public static CardInfo AddTribes(this CardInfo info, params Tribe[] tribes) { info.tribes.AddRange(tribes.Where(t => !info.tribes.Contains(t))); return info; }
        public static CardInfo AddDecal(this CardInfo info, params Texture[] decals) { info.TempDecals.AddRange(decals); return info; }
        public static CardInfo SetCardComplexity(this CardInfo info, CardComplexity complexity) { info.cardComplexity = complexity; return info; }
        public static CardInfo SetCardTemple(this CardInfo info, CardTemple temple) { info.temple = temple; return info; }
        public static CardInfo SetOnePerDeck(this CardInfo info, bool onePerDeck = true) { info.onePerDeck = onePerDeck; return info; }
        public static CardInfo SetStatIcon(this CardInfo info, SpecialStatIcon statIcon) { info.specialStatIcon = statIcon; return info; }

        public static CardInfo SetCost(this CardInfo info, int? bloodCost = 0, int? bonesCost = 0, int? energyCost = 0, List<GemType> gemsCost = null)
        {
            info.cost = bloodCost ?? 0;
            info.bonesCost = bonesCost ?? 0;
            info.energyCost = energyCost ?? 0;
            info.gemsCost = gemsCost ?? new List<GemType>();
            return info;
        }

        // A custom cost is stored as an extended property under the cost's name.
        public static int GetCustomCost(this CardInfo info, string costName) =>
            int.TryParse(info.GetExtendedProperty(costName), out int amount) ? amount : 0;

        public static CardInfo SetPortrait(this CardInfo info, Texture2D portrait, FilterMode? filterMode = null)
        {
            info.portraitTex = Helpers.TextureHelper.ConvertTexture(portrait, Helpers.TextureHelper.SpriteType.CardPortrait, filterMode ?? FilterMode.Bilinear);
            return info;
        }

        public static CardInfo SetEmissivePortrait(this CardInfo info, Texture2D portrait, FilterMode? filterMode = null)
        {
            info.emissivePortrait = portrait;
            if (info.portraitTex != null)
                Helpers.TextureHelper.RegisterEmissionForSprite(info.portraitTex, Helpers.TextureHelper.ConvertTexture(portrait, Helpers.TextureHelper.SpriteType.CardPortrait, filterMode ?? FilterMode.Bilinear));
            return info;
        }
    }

    public static partial class AbilityExtensions
    {
        public static AbilityInfo SetPowerLevel(this AbilityInfo info, int powerLevel) { info.powerLevel = powerLevel; return info; }
        public static AbilityInfo SetOpponentUsable(this AbilityInfo info, bool opponentUsable = true) { info.opponentUsable = opponentUsable; return info; }
        public static AbilityInfo SetActivated(this AbilityInfo info, bool activated = true) { info.activated = activated; return info; }
        public static AbilityInfo SetRulebookDescription(this AbilityInfo info, string description) { info.rulebookDescription = description; return info; }
        public static AbilityInfo AddMetaCategories(this AbilityInfo info, params AbilityMetaCategory[] categories) { info.metaCategories.AddRange(categories.Where(c => !info.metaCategories.Contains(c))); return info; }
        public static AbilityInfo SetDefaultPart1Ability(this AbilityInfo info) => info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular);
        public static StatIconInfo SetDefaultPart1Ability(this StatIconInfo info) { if (!info.metaCategories.Contains(AbilityMetaCategory.Part1Rulebook)) info.metaCategories.Add(AbilityMetaCategory.Part1Rulebook); return info; }
    }

    // An activated ability whose costs the API pays for it.
    public abstract partial class ExtendedActivatedAbilityBehaviour : ActivatedAbilityBehaviour
    {
    }
}

namespace InscryptionAPI.CardCosts
{
    using InscryptionAPI.Card;
    using InscryptionAPI.Guid;

    // A play cost of a mod's own. The amount a card asks for is its extended property under CostName.
    public abstract partial class CustomCardCost : ManagedBehaviour
    {
        public abstract string CostName { get; }
        public virtual bool CostSatisfied(int cardCost, PlayableCard card) => true;
        public virtual int PlayHintFrequency => 0;
        public virtual string CostUnsatisfiedHint(int cardCost, PlayableCard card) => null;
        public virtual IEnumerator OnPlayed(int cardCost, PlayableCard card) { yield break; }
    }

    public static partial class CardCostManager
    {
        public class FullCardCost
        {
            public readonly string ModGUID, CostName;
            public readonly Type CostBehaviour;
            public readonly Func<int, CardInfo, PlayableCard, Texture2D> CostTexture, PixelCostTexture;
            public FullCardCost(string guid, string name, Type behaviour, Func<int, CardInfo, PlayableCard, Texture2D> texture, Func<int, CardInfo, PlayableCard, Texture2D> pixelTexture)
            { ModGUID = guid; CostName = name; CostBehaviour = behaviour; CostTexture = texture; PixelCostTexture = pixelTexture; }
        }

        public static readonly List<FullCardCost> AllCustomCosts = new List<FullCardCost>();

        public static FullCardCost Register(string modGUID, string costName, Type costBehaviour, Func<int, CardInfo, PlayableCard, Texture2D> costTexture, Func<int, CardInfo, PlayableCard, Texture2D> pixelCostTexture)
        {
            var cost = new FullCardCost(modGUID, costName, costBehaviour, costTexture, pixelCostTexture);
            AllCustomCosts.Add(cost);
            return cost;
        }

        // Whether every custom cost of the card can be paid; the game asks this before a play.
        public static bool CanPay(PlayableCard card) => Costs(card).All(c => c.behaviour.CostSatisfied(c.amount, card));

        // After a play, each custom cost of the card is paid.
        public static IEnumerator Pay(PlayableCard card)
        {
            foreach (var c in Costs(card).ToList())
                yield return c.behaviour.OnPlayed(c.amount, card);
        }

        public static IEnumerable<(CustomCardCost behaviour, int amount)> Costs(PlayableCard card)
        {
            foreach (FullCardCost cost in AllCustomCosts)
            {
                int amount = card.Info.GetCustomCost(cost.CostName);
                if (amount <= 0) continue;
                var behaviour = (CustomCardCost)(card.GetComponent(cost.CostBehaviour) ?? card.gameObject.AddComponent(cost.CostBehaviour));
                yield return (behaviour, amount);
            }
        }
    }
}

namespace InscryptionAPI.Helpers
{
    public static partial class TextureHelper
    {
        public enum SpriteType { CardPortrait, PixelPortrait, Other }
        private static readonly Dictionary<Sprite, Sprite> emissions = new Dictionary<Sprite, Sprite>();

        /// <summary>
        /// The spriteType argument is ignored here, so the sprite always spans the whole texture
        /// with a centred pivot, while the API picks the sprite's rect and pivot by its sprite
        /// type.
        /// </summary>
        public static Sprite ConvertTexture(Texture2D texture, SpriteType spriteType = SpriteType.CardPortrait, FilterMode filterMode = FilterMode.Point)
        {
            if (texture == null) return null;
            texture.filterMode = filterMode;
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
        }

        public static Sprite ConvertTexture(Texture2D texture, FilterMode filterMode) => ConvertTexture(texture, SpriteType.CardPortrait, filterMode);

        public static void RegisterEmissionForSprite(Sprite sprite, Sprite emission) => emissions[sprite] = emission;

        public static Sprite GetEmissionSprite(Sprite sprite) => sprite != null && emissions.TryGetValue(sprite, out Sprite e) ? e : null;

        // Null when the file is missing or is no picture.
        public static Texture2D GetImageAsTexture(string pathCardArt, FilterMode filterMode = FilterMode.Point)
        {
            if (!File.Exists(pathCardArt)) return null;
            Texture2D texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(pathCardArt), filterMode = filterMode };
            return texture.LoadImage(File.ReadAllBytes(pathCardArt)) ? texture : null;
        }
    }
}

namespace InscryptionAPI.Saves
{
    // Values kept per mod GUID and key, as text, for the current run.
    public class ModdedSaveData
    {
        /// <summary>
        /// Values live only in this dictionary in memory, unlike the API's modded save data, which
        /// is written to a save file.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public string GetValue(string guid, string key) => values.TryGetValue(guid + "." + key, out string v) ? v : null;
        public void SetValue(string guid, string key, object value) => values[guid + "." + key] = value?.ToString();
        public bool GetValueAsBoolean(string guid, string key) => bool.TryParse(GetValue(guid, key), out bool b) && b;
        public int GetValueAsInt(string guid, string key) => int.TryParse(GetValue(guid, key), out int i) ? i : 0;
    }

    public static partial class ModdedSaveManager
    {
        public static ModdedSaveData RunState { get; set; } = new ModdedSaveData();
    }
}

namespace InscryptionAPI.Sound
{
    public static partial class SoundManager
    {
        // Finds the file anywhere under the plugins folder; null when it is not there.
        public static AudioClip LoadAudioClip(string guid, string filename)
        {
            string root = BepInEx.Paths.PluginPath;
            string path = Directory.Exists(root) ? Directory.GetFiles(root, filename, SearchOption.AllDirectories).FirstOrDefault() : null;
            if (path == null) return null;
            byte[] data = File.ReadAllBytes(path);
            // The clip holds no decoded audio, only a name and the file's byte count as its
            // length, unlike the API, which loads the file as playable audio whose length is in
            // seconds.
            return new AudioClip { name = Path.GetFileNameWithoutExtension(path), length = data.Length };
        }
    }
}

namespace InscryptionAPI.TalkingCards.Animation
{
    public class FaceAnim
    {
        public Sprite Open, Closed;
        public FaceAnim(Sprite open, Sprite closed) { Open = open; Closed = closed; }
    }

    public class EmotionData
    {
        public Emotion Emotion;
        public Sprite Face;
        public FaceAnim Eyes, Mouth, Emission;
        public EmotionData(Emotion emotion, Sprite face, FaceAnim eyes, FaceAnim mouth, FaceAnim emission) { Emotion = emotion; Face = face; Eyes = eyes; Mouth = mouth; Emission = emission; }
    }
}

namespace InscryptionAPI.TalkingCards.Create
{
    using InscryptionAPI.TalkingCards.Animation;

    public class FaceInfo
    {
        public float BlinkRate, VoiceSoundPitch;
        public string VoiceId;
        public AudioClip CustomVoice;
        public FaceInfo(float blinkRate, string voiceId, float voiceSoundPitch, AudioClip customVoice) { BlinkRate = blinkRate; VoiceId = voiceId; VoiceSoundPitch = voiceSoundPitch; CustomVoice = customVoice; }
    }

    public class FaceData
    {
        public string CardName;
        public List<EmotionData> Emotions;
        public FaceInfo FaceInfo;
        public FaceData(string cardName, List<EmotionData> emotions, FaceInfo faceInfo) { CardName = cardName; Emotions = emotions; FaceInfo = faceInfo; }
    }

    public static class TalkingCardCreator
    {
        // Ids of the dialogue events that talking cards may play.
        public static readonly List<string> DialogueCache = new List<string>();
        public static void AddToDialogueCache(string id) { if (!DialogueCache.Contains(id)) DialogueCache.Add(id); }
    }
}

namespace InscryptionAPI.TalkingCards.Helpers
{
    using InscryptionAPI.Helpers;

    public static partial class AssetHelpers
    {
        public static Sprite MakeSprite(Texture2D texture) => TextureHelper.ConvertTexture(texture);

        public static Sprite MakeSprite(byte[] data)
        {
            Texture2D texture = new Texture2D(2, 2);
            return data != null && texture.LoadImage(data) ? MakeSprite(texture) : null;
        }
    }

    public enum GeneratePortrait { DialogueDummy, None }
}

namespace InscryptionAPI.TalkingCards
{
    using InscryptionAPI.Card;
    using InscryptionAPI.TalkingCards.Create;
    using InscryptionAPI.TalkingCards.Helpers;

    // The talking face that the API puts on a card registered with a face.
    public class TalkingCardBehaviour : TalkingCard { }

    public static class TalkingCardManager
    {
        public static readonly Dictionary<string, FaceData> Faces = new Dictionary<string, FaceData>();

        // Registers the face, and the card of the same name gets a talking face when it is in play.
        public static void Create(FaceData faceData, GeneratePortrait portrait)
        {
            Faces[faceData.CardName] = faceData;
            SpecialTriggeredAbility talking = SpecialTriggeredAbilityManager.Add("cyantist.inscryption.api", "TalkingCard", typeof(TalkingCardBehaviour)).Id;
            CardInfo card = CardManager.Base(faceData.CardName);
            if (card != null && !card.specialAbilities.Contains(talking)) card.specialAbilities.Add(talking);
        }
    }
}

namespace InscryptionCommunityPatch.Card
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using DiskCardGame;
    using UnityEngine;

    // One cost texture per cost the card has, in the order gems, energy, bones, blood.
    public static class Part1CardCostRender
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Texture2D> CostTextures(CardInfo cardInfo, PlayableCard playableCard, int bloodCost, int bonesCost, int energyCost, List<GemType> gemsCost)
        {
            var textures = new List<Texture2D>();
            // Each texture is a blank 64 by 28 image, one for each cost kind with a positive
            // amount, and any number of gems counts as one. For example, blood 2 with bones 0
            // gives one texture. The community patch instead draws each cost's icons and numbers.
            foreach (int amount in new[] { gemsCost != null && gemsCost.Count > 0 ? 1 : 0, energyCost, bonesCost, bloodCost })
                if (amount > 0) textures.Add(new Texture2D(64, 28));
            return textures;
        }
    }
}
