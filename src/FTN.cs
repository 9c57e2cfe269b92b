/*
 * Registers a BepInEx plugin that applies Harmony patches, sets up each ability and card, adds
 * stitch overlays to marked cards and feeds the mod's audio files into the game's sound list.
 * SecretBattle holds one static battle id: TryStart sets it, and patches clear it after each
 * encounter is built and after each cleanup phase. Two slot-guard patches keep a card and the
 * board space it points at agreeing on each other. A patch on Sacrifice hands sacrificed creatures
 * to a Cauldron on the same side, and at its owner's turn end the Cauldron spends the collected
 * stats and sigils on a new card, whose portrait NevernamedFaces builds from the collected tribes.
 * Bloodseeker redirects attacks to the costliest foe, and DarkDependent kills its card while any
 * Burning creature is on the board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using InscryptionAPI.Card;
using DiskCardGame;
using Pixelplacement;
using TMPro;
using HarmonyLib;
using InscryptionAPI.Sound;
using InscryptionAPI.Triggers;

namespace FTN;

#region framework
/// <summary>
/// Only one special battle can be active at a time, because the whole mod shares this single static
/// id.
/// </summary>
static class SecretBattle {
	internal static string Current {get; private set;}
	internal static bool Is(string id) => Current == id;
	/// <summary>
	/// Returns true only when it claims the id. A second call while a battle is active, or a call
	/// for a totem or boss node, returns false and leaves Current unchanged.
	/// </summary>
	internal static bool TryStart(string id, CardBattleNodeData nodeData) {
		if (Current != null || nodeData is TotemBattleNodeData || nodeData is BossBattleNodeData) return false;
		Current = id;
		return true;
	}
	internal static void End() => Current = null;
	/// <summary>
	/// Puts the named card at the front of the first turn's list, so the opponent plays it first on
	/// turn one. A null plan is created and an empty first turn is added, so this also works on
	/// encounters that have no plan.
	/// </summary>
	internal static void PlayOnFirstTurn(EncounterData encounter, string name) {
		encounter.opponentTurnPlan ??= new List<List<CardInfo>>();
		if (encounter.opponentTurnPlan.Count == 0) encounter.opponentTurnPlan.Add(new List<CardInfo>());
		encounter.opponentTurnPlan[0].Insert(0, CardLoader.GetCardByName(name));
	}
	/// <summary>
	/// Matches on the card's name only, so any copy in the deck counts, whatever its mods.
	/// </summary>
	internal static bool DeckHas(string name) => RunState.Run.playerDeck.Cards.Exists(c => c.name == name);
	/// <summary>
	/// PlayerIsWinner is not public, so it is called by reflection and its boxed result is unboxed
	/// to bool.
	/// </summary>
	internal static bool PlayerWon(TurnManager turnManager)
		=> (bool)AccessTools.Method(typeof(TurnManager), "PlayerIsWinner").Invoke(turnManager, null);
}

/// <summary>
/// Harmony runs higher-priority postfixes first, so a leftover id is cleared before any
/// lower-priority postfix on Build runs.
/// </summary>
[HarmonyPatch(typeof(EncounterBuilder), "Build")]
static class SecretBattle_Reset {
	[HarmonyPostfix, HarmonyPriority(Priority.High)]
	static void Postfix() => SecretBattle.End();
}
/// <summary>
/// CleanupPhase is a coroutine, so the postfix wraps its enumerator: the original runs to
/// completion, and only then is the id cleared. At Priority.Last this wrapper runs last, which
/// places it outside any other postfix wrappers.
/// </summary>
[HarmonyPatch(typeof(TurnManager), "CleanupPhase")]
static class SecretBattle_Finish {
	[HarmonyPostfix, HarmonyPriority(Priority.Last)]
	static IEnumerator Postfix(IEnumerator __result) { yield return __result; SecretBattle.End(); }
}
// UnassignFromSlot clears whatever happens to be in the slot without asking which card
// it belongs to, so one occupied slot can end up holding two cards and neither remembers
// which one it is in. This refuses the call when it would be stale. It never fires when
// the slot and the card agree, so nothing that already worked is changed.
[HarmonyPatch(typeof(PlayableCard), "UnassignFromSlot")]
static class SlotGuard_Unassign {
	/// <summary>
	/// Returning false from a Harmony prefix skips the original, so the stale clear never happens.
	/// A card that is not on the board, or that its slot really holds, goes through untouched.
	/// </summary>
	[HarmonyPrefix]
	static bool Prefix(PlayableCard __instance) {
		if (!__instance.OnBoard || __instance.Slot.Card == __instance) return true;
		Plugin.Log.LogWarning("FTN_SlotGuard: " + __instance.Info.name + " tried to clear a space holding " + (__instance.Slot.Card != null ? __instance.Slot.Card.Info.name : "nothing") + "\n" + Environment.StackTrace);
		return false;
	}
}
// A card that is coming on to the board steals whatever its Slot still points at, even
// if that slot has just been filled by someone else. This only ever clears what is
// stale, so a perfectly normal move is untouched.
[HarmonyPatch(typeof(BoardManager), "AssignCardToSlot")]
static class SlotGuard_Assign {
	[HarmonyPrefix]
	static void Prefix(PlayableCard card) {
		if (card.Slot != null && card.Slot.Card != card) {
			Plugin.Log.LogWarning("FTN_SlotGuard: " + card.Info.name + " was moving out of a space holding " + (card.Slot.Card != null ? card.Slot.Card.Info.name : "nothing") + "\n" + Environment.StackTrace);
			// Dropping the stale link before the original runs means the assignment cannot touch
			// the card that now fills that space.
			card.Slot = null;
		}
	}
}
#endregion
#region art
// Adds a sigil-stitching overlay to this mod's cards that carry the transfer-victim
// property, unless they are marked to stay without it.
static class StitchedSigils {
	const string Property = "BannedSigilTransferVictim";
	const string Unmarked = "HideSigilStitches";
	/// <summary>
	/// The decals list is reached by reflection and changed in place, so the card keeps the overlay
	/// it is given.
	/// </summary>
	static readonly System.Reflection.FieldInfo Decals = AccessTools.Field(typeof(CardInfo), "decals");
	static Texture2D rare, common;
	/// <summary>
	/// Both textures are read once. When one is missing, Load gives null, and cards that would use
	/// it are simply left without an overlay.
	/// </summary>
	internal static void Init() {
		string[] files = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
		rare = Load(files, "BoundSigilRareStitches.png");
		common = Load(files, "BoundSigilStitches.png");
		CardManager.ModifyCardList += cards => {
			foreach (CardInfo card in cards.FindAll(c => c.name.StartsWith("FTN_")
					&& c.GetExtendedProperty(Property) != null
					&& c.GetExtendedProperty(Unmarked) == null)) {
				// Rare cards get the more ornate stitching.
				Texture2D overlay = card.appearanceBehaviour.Contains(CardAppearanceBehaviour.Appearance.RareCardBackground) ? rare : common;
				List<Texture> decals = (List<Texture>)Decals.GetValue(card);
				// Skipping an overlay that is already in the list keeps repeated runs of
				// ModifyCardList from stacking copies.
				if (overlay != null && !decals.Contains(overlay)) decals.Add(overlay);
			}
			return cards;
		};
	}
	/// <summary>
	/// The resource name must match exactly; any other name yields null instead of a lookup.
	/// </summary>
	static Texture2D Load(string[] files, string name)
		=> Array.IndexOf(files, name) < 0 ? null : Embedded.Texture(name);
}
#endregion

/// <summary>
/// With both hard dependencies, BepInEx does not load this plugin unless the API and the sigil mod
/// are present.
/// </summary>
[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
[BepInDependency("cyantist.inscryption.api", BepInDependency.DependencyFlags.HardDependency)]
[BepInDependency("nevernamed.inscryption.sigils", BepInDependency.DependencyFlags.HardDependency)]
public class Plugin : BaseUnityPlugin {
	public const string PluginGuid = "FTN";
	public const string PluginName = "From the Neverwhere";
	public const string PluginVersion = "1.0.6";

	internal static BepInEx.Logging.ManualLogSource Log;
	internal static string ModRoot;
	/// <summary>
	/// Filled by LoadSounds and read by AudioControllerPatch whenever the game looks up a sound.
	/// </summary>
	internal static readonly List<AudioClip> CustomClips = new List<AudioClip>();

	/// <summary>
	/// The order matters. Log is set first because later steps log, ModRoot is found before
	/// LoadSounds scans it, and PatchAll runs before the Init calls, two of which receive this
	/// Harmony instance.
	/// </summary>
	private void Awake() {
		Log = base.Logger;
		// Sounds are loaded by scanning the mod folder for audio files.
		ModRoot = FindModRoot(Path.GetDirectoryName(Info.Location));
		FTNConfig.Init(Config);
		Harmony harmony = new Harmony(PluginGuid);
		harmony.PatchAll();
		ShiftOnDraw.Init();  LycanBite.Init();  GrowUp.Init();  ChiGatherer.Init();  DeadEnd.Init();  Escape.Init();  FullBelly.Init();  IgniteOpponents.Init();  Stoneborne.Init();  ReleaseTenants.Init();  IgnoreSmother.Init();  DoomOnMove.Init();  DoomMark.Init();  Momentum.Init();  PearlSpewer.Init();  Plunder.Init();  Labyrinth.Init();  Powersurge.Init();  LightningBolt.Init();  DoubleIndirectDamage.Init();  SecondLife.Init();  Wheel.Init();  SpilledBloodPerBattle.Init();  HellsTail.Init();  HereComesTheCats.Init();  GoodFortune.Init();  SmokeCost.Init();  EmpowerGrue.Init();  DarkDependent.Init();  Smother.Init();  GuardSubmerged.Init();  GainStrikeWhenStruckOver.Init();  Cauldron.Init();  Restless.Init();  StealWeakerOpposing.Init();  MergeWithAnyCard.Init();  Sack.Init();  Howl.Init();  Bloodseeker.Init();  Trapmaker.Init();  RearmTrap.Init();  ReturnBeforeDoomed.Init();  UnfairHand.Init();  Unknowable.Init();  Flitting.Init();  PlayDead.Init();  ShareWithSquirrels.Init();  GrantSigilsToTotemTribes.Init();  TotemCarvings.Init(harmony);  PreventCampfire.Init();  StitchedSigils.Init();  FiredrakeAppearance.Init();  FriendAppearance.Init();  FriendBloodCost.Init(harmony);  BuerLegsAppearance.Init();  YellowEmission.Init();  ShoggothEmission.Init();  LimeEmission.Init();  BoggartDisguise.Init();  TekeliLiName.Init();  TotemPoleAppearance.Init();  EggBehindTree.Init();  ElusiveRares.Init();  CustomCardBack.Init();  MiasmaBehaviour.Init();
		Inferno.Init();  Omen.Init();  Aurora.Init();  HollowHunt.Init();  Reprisal.Init();  Witness.Init();
		Cards.Init();
		LoadSounds();
	}

	private void Start() {
		// Unity calls Start after Awake, so the pack is set up after every card has been
		// registered.
		Cards.InitPack();
	}

	private static string FindModRoot(string startDir) {
		// Walk up until a Resources folder shows up rather than assuming a fixed depth.
		string dir = startDir;
		// Checks the start folder and at most seven parents and stops at the first one that holds
		// Resources. For example, starting in plugins/FTN/bin with Resources in plugins/FTN, the
		// second check returns plugins/FTN. If nothing matches, the start folder is used.
		for (int i = 0; i < 8 && !string.IsNullOrEmpty(dir); i++, dir = Path.GetDirectoryName(dir))
			if (Directory.Exists(Path.Combine(dir, "Resources"))) return dir;
		return startDir;
	}

	private static void LoadSounds() {
		// Searches every subfolder. The extension check ignores case, so "Howl.OGG" is accepted
		// and becomes a clip named "Howl".
		foreach (string path in Directory.GetFiles(ModRoot, "*.*", SearchOption.AllDirectories)) {
			string ext = Path.GetExtension(path).ToLowerInvariant();
			if (ext == ".wav" || ext == ".ogg" || ext == ".mp3")
				LoadSound(Path.GetFileName(path), Path.GetFileNameWithoutExtension(path));
		}
	}

	private static void LoadSound(string fileName, string soundName) {
		// A clip that fails to load is logged and left out, and the rest still load.
		AudioClip audioClip = SoundManager.LoadAudioClip(PluginGuid, fileName);
		if (audioClip == null) {
			Log.LogError("Could not load " + fileName);
			return;
		}
		// The clip is renamed to its bare file name, which is the name it carries once it is added
		// to the game's list.
		audioClip.name = soundName;
		CustomClips.Add(audioClip);
	}
}

[HarmonyPatch(typeof(AudioController), "GetAudioClip")]
static class AudioControllerPatch {
	/// <summary>
	/// Remembers the last SFX list already filled, so the prefix does real work only when the
	/// controller's list instance changes.
	/// </summary>
	static List<AudioClip> filled;

	[HarmonyPrefix]
	static void AddCustomClips(ref List<AudioClip> ___SFX) {
		// If the list is replaced, the new one is filled again. The Contains check stops a clip
		// from being added twice.
		if (___SFX == filled) return;
		filled = ___SFX;
		foreach (AudioClip clip in Plugin.CustomClips)
			if (!___SFX.Contains(clip)) ___SFX.Add(clip);
	}
}

#region scripts
public class Bloodseeker : AbilityBehaviour, IGetOpposingSlots {
	public static Ability ability;
	public override Ability Ability => ability;

	public static void Init() {
		var info = AbilityManager.New("FTN", "Bloodseeker", "[creature] will strike the opposing creature with the highest blood cost when it attacks.", typeof(Bloodseeker), Embedded.Texture("Bloodseeker.png"));
		info.powerLevel = 3;
		info.opponentUsable = true;
		info.AddMetaCategories(new AbilityMetaCategory[1]{AbilityMetaCategory.Part1Rulebook});
		ability = info.ability;
	}

	/// <summary>
	/// When no foe qualifies, nothing is redirected and the card attacks normally.
	/// </summary>
	public bool RespondsToGetOpposingSlots() => Prey() != null;

	/// <summary>
	/// The default slot is removed, so the card strikes only the chosen slot and not the one in
	/// front of it.
	/// </summary>
	public List<CardSlot> GetOpposingSlots(List<CardSlot> originalSlots, List<CardSlot> otherAddedSlots) => new List<CardSlot>{Prey().Slot};
	public bool RemoveDefaultAttackSlot() => true;

	/// <summary>
	/// Looks at the opposing side, keeps only living cards with a blood cost above zero, takes the
	/// highest cost, and breaks ties by distance from this card's lane. For example, in lane 1
	/// against costs 2 (lane 0), 1 (lane 2) and 2 (lane 3), lanes 0 and 3 tie on cost, and lane 0
	/// wins at distance 1. Remaining ties fall to the earlier slot.
	/// </summary>
	private PlayableCard Prey() {
		if (base.Card == null || base.Card.Slot == null) return null;
		int lane = base.Card.Slot.Index;
		return Singleton<BoardManager>.Instance.GetSlots(base.Card.OpponentCard)
			.Where(s => s.Card != null && !s.Card.Dead && s.Card.Info.BloodCost > 0)
			.Select(s => s.Card)
			.OrderByDescending(c => c.Info.BloodCost)
			.ThenBy(c => Mathf.Abs(c.Slot.Index - lane))
			.FirstOrDefault();
	}
}
public class Cauldron : AbilityBehaviour {
	public static Ability ability;
	public override Ability Ability => ability;
	internal const string BeastName = "FTN_CauldronBeast";

	public static void Init() {
		var info = AbilityManager.New("FTN", "Cauldron", "While [creature] is on the board, any creature its owner sacrifices is thrown into its cauldron. At the end of its owner's turn, a creature with the combined power, health and sigils of the cauldron's contents is created in their hand.", typeof(Cauldron), Embedded.Texture("Cauldron.png"));
		info.powerLevel = 5;
		info.opponentUsable = false;
		info.AddMetaCategories(new AbilityMetaCategory[1]{AbilityMetaCategory.Part1Rulebook});
		ability = info.ability;
		NevernamedFaces.Init(BeastName);
	}

	/// <summary>
	/// Searches the sacrifice's own side, skipping the sacrifice itself and dead cards, and returns
	/// the first living Cauldron in slot order.
	/// </summary>
	internal static Cauldron Find(PlayableCard sacrifice) {
		foreach (CardSlot slot in BoardManager.Instance.GetSlots(!sacrifice.OpponentCard)) {
			PlayableCard card = slot.Card;
			if (card != null && card != sacrifice && !card.Dead && card.HasAbility(ability) && card.GetComponent<Cauldron>() is Cauldron pot)
				return pot;
		}
		return null;
	}

	// The icons for each fill level are loaded once and kept.
	const int MaxShown = 9;
	static Texture[] icons;
	/// <summary>
	/// Built on first use. Index 0 is the empty art, 1 to 9 are fill levels, and counts above 9
	/// keep showing the level-9 icon.
	/// </summary>
	static Texture Icon(int count) {
		if (icons == null) {
			icons = new Texture[MaxShown + 1];
			for (int i = 0; i <= MaxShown; i++) {
				Texture2D art = Embedded.Texture(i == 0 ? "Cauldron.png" : "Cauldron" + i + ".png");
				if (art != null) art.filterMode = FilterMode.Point; // pixel art, scaled up
				icons[i] = art;
			}
		}
		return icons[Mathf.Clamp(count, 0, MaxShown)];
	}

	/// <summary>
	/// Each cauldron keeps its own contents until its owner's turn ends.
	/// </summary>
	readonly List<CardModificationInfo> pot = new List<CardModificationInfo>();
	readonly List<Tribe> tribes = new List<Tribe>();

	/// <summary>
	/// Stats come from the sacrifice's Info. Cauldron itself is left out of the sigils, so the new
	/// card never gets a cauldron of its own.
	/// </summary>
	internal IEnumerator Cook(PlayableCard sacrifice, IEnumerator sacrificing) {
		// The sacrifice's stats, sigils and tribes are remembered before it goes.
		pot.Add(new CardModificationInfo(sacrifice.Info.Attack, sacrifice.Info.Health) {
			abilities = sacrifice.Info.Abilities.Where(a => a != Ability.None && a != ability).ToList()
		});
		tribes.AddRange(sacrifice.Info.tribes);

		// The card is moved over the cauldron before the usual sacrifice plays out.
		bool arrived = false;
		// The tween's completion callback sets arrived, and WaitUntil holds the sacrifice back
		// until the move has finished.
		Tween.Position(sacrifice.transform, base.Card.transform.position + new Vector3(0f, 0.1f, 0.5f), 0.3f, 0f, Tween.EaseOut, Tween.LoopType.None, null, () => { arrived = true; });
		yield return new WaitUntil(() => arrived);
		yield return new WaitForSeconds(0.1f);
		// The original sacrifice coroutine runs here, after the move and before the icon updates.
		yield return sacrificing;

		base.Card.Anim.PlayTransformAnimation();
		yield return new WaitForSeconds(0.15f);
		ShowPot();
	}

	private void ShowPot() {
		base.Card.RenderInfo.OverrideAbilityIcon(ability, Icon(pot.Count));
		base.Card.RenderCard();
	}

	/// <summary>
	/// Fires only at the end of the owner's turn: a player card has OpponentCard false, so it
	/// responds when playerTurnEnd is true. An empty pot never fires.
	/// </summary>
	public override bool RespondsToTurnEnd(bool playerTurnEnd)
		=> pot.Count > 0 && base.Card.OnBoard && playerTurnEnd == !base.Card.OpponentCard;

	/// <summary>
	/// Sums the contents. For example, 2/3 with Sharp plus 1/1 with Sharp and Brittle gives +3
	/// power, +4 health and Sharp and Brittle once each.
	/// </summary>
	public override IEnumerator OnTurnEnd(bool playerTurnEnd) {
		CardInfo beast = CardLoader.GetCardByName(BeastName);
		beast.Mods.Add(new CardModificationInfo {
			attackAdjustment = pot.Sum(c => c.attackAdjustment),
			healthAdjustment = pot.Sum(c => c.healthAdjustment),
			// Distinct, since the same sigil turning up twice would read as a duplicate
			abilities = pot.SelectMany(c => c.abilities).Distinct().ToList(),
			bountyHunterInfo = NevernamedFaces.Make(tribes)
		});
		// Emptied before the spawn, so ShowPot resets the icon to the empty art.
		pot.Clear();
		tribes.Clear();
		Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
		base.Card.Anim.StrongNegationEffect();
		ShowPot();
		yield return new WaitForSeconds(0.3f);
		yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(beast, 0.25f);
	}
}
static class NevernamedFaces {
	const string FaceCard = "SigilNevernamed" + " " + "AnimalDeathcard";
	static readonly Type Faces = AccessTools.TypeByName("NevernamedsSigils.CustomDeathcardPortrait");
	static readonly System.Reflection.FieldInfo PortraitField = AccessTools.Field(typeof(CardInfo), "animatedPortrait");
	/// <summary>
	/// Recomputed on each ModifyCardList run, and true only when both cards and the sigil mod's
	/// portrait type are found.
	/// </summary>
	static bool ready;

	internal static void Init(string target) {
		CardManager.ModifyCardList += cards => {
			CardInfo source = cards.Find(c => c.name == FaceCard);
			CardInfo card = cards.Find(c => c.name == target);
			ready = source != null && card != null && Faces != null;
			if (ready) {
				// The target card borrows the deathcard's animated portrait.
				PortraitField.SetValue(card, PortraitField.GetValue(source));
				if (!card.appearanceBehaviour.Contains(CardAppearanceBehaviour.Appearance.PixelPortrait))
					card.appearanceBehaviour.Add(CardAppearanceBehaviour.Appearance.PixelPortrait);
			}
			return cards;
		};
	}

	/// <summary>
	/// Reads a static field by name. It gives null if the field is missing or holds another type.
	/// </summary>
	static T Part<T>(string field) where T : class
		=> AccessTools.Field(Faces, field)?.GetValue(null) as T;

	/// <summary>
	/// Returns null, which leaves the portrait data unset, when setup failed or any table is
	/// missing.
	/// </summary>
	internal static BountyHunterInfo Make(List<Tribe> tribes) {
		if (!ready) return null;
		// These are the sigil mod's own lookup tables, only read here.
		var codes = Part<Dictionary<Tribe, int>>("tribeToInt");
		var validTribes = Part<List<int>>("validRandomAct1Tribes");
		var bodies = Part<Dictionary<int, List<Sprite>>>("BodySprites");
		var heads = Part<Dictionary<int, List<Sprite>>>("HeadSprites");
		var eyes = Part<Dictionary<int, List<Sprite>>>("EyesSprites");
		var ears = Part<Dictionary<int, List<Sprite>>>("EarsSprites");
		if (codes == null || validTribes == null || bodies == null || heads == null || eyes == null || ears == null)
			return null;

		// One tier per part rather than one whole animal, so the parts are mixed across
		// animals.
		List<int> usable = tribes.Where(codes.ContainsKey).Select(t => codes[t])
			.Where(c => bodies.ContainsKey(c) && heads.ContainsKey(c) && eyes.ContainsKey(c) && ears.ContainsKey(c))
			.ToList();
		if (usable.Count == 0) usable.Add(validTribes[UnityEngine.Random.Range(0, validTribes.Count)]);

		// Duplicate tribes stay in the list, so a tribe that was sacrificed often is more likely
		// to be picked. Fewer than four codes are padded with random repeats, and the four are
		// then shuffled.
		var chosen = usable.OrderBy(_ => UnityEngine.Random.value).Take(4).ToList();
		while (chosen.Count < 4) chosen.Add(usable[UnityEngine.Random.Range(0, usable.Count)]);
		chosen = chosen.OrderBy(_ => UnityEngine.Random.value).ToList();

		// Tier joins the four codes as digits: codes 1, 3, 3 and 2 give 1332. Each index then
		// picks a sprite from its own part's code.
		return new BountyHunterInfo {
			tier = int.Parse(string.Concat(chosen)),
			faceIndex = UnityEngine.Random.Range(0, bodies[chosen[0]].Count),
			mouthIndex = UnityEngine.Random.Range(0, heads[chosen[1]].Count),
			eyesIndex = UnityEngine.Random.Range(0, eyes[chosen[2]].Count),
			hatIndex = UnityEngine.Random.Range(0, ears[chosen[3]].Count)
		};
	}
}
[HarmonyPatch(typeof(PlayableCard), "Sacrifice")]
static class Cauldron_Cook {
[HarmonyPostfix]
	static void Postfix(PlayableCard __instance, ref IEnumerator __result) {
		// Sacrifices that carry Ability.Sacrificial are never sent to a cauldron.
		if (__instance.HasAbility(Ability.Sacrificial)) return;
		Cauldron pot = Cauldron.Find(__instance);
		// Cook takes the original enumerator and runs it in the middle, so the normal sacrifice
		// still happens.
		if (pot != null) __result = pot.Cook(__instance, __result);
	}
}
public class DarkDependent : AbilityBehaviour {
    public static Ability ability;
    // looked up by type name rather than by referencing its class
    internal static readonly Ability Burning = (Ability)AccessTools.Field(AccessTools.TypeByName("NevernamedsSigils.Burning"), "ability").GetValue(null);

    public override Ability Ability => ability;

    public static void Init() {
        AbilityInfo info = AbilityManager.New(
            Plugin.PluginGuid,
            "Dark Dependent",
            "If any creature on the board is Burning, [creature] will perish.",
            typeof(DarkDependent),
            Embedded.Texture("DarkDependent.png")
        );
        info.powerLevel = -3;
        info.opponentUsable = true;
        info.AddMetaCategories(new AbilityMetaCategory[] { AbilityMetaCategory.Part1Rulebook });
        ability = info.ability;
    }
    /// <summary>
    /// Checks the whole board, both sides, for a living Burning creature, and only while this card
    /// is itself on the board and alive.
    /// </summary>
    private bool Lit() => base.Card.OnBoard && !base.Card.Dead
        && Singleton<BoardManager>.Instance.AllSlotsCopy.Exists(s => s.Card != null && !s.Card.Dead && s.Card.HasAbility(Burning));
    /// <summary>
    /// Lit is checked again here, so a coroutine that starts after the fire has gone out does
    /// nothing.
    /// </summary>
    internal IEnumerator Check() {
        if (Lit()) {
            yield return base.PreSuccessfulTriggerSequence();
            yield return base.Card.Die(false);
        }
    }
    /// <summary>
    /// Not checked on play while SmokeCost.Owes reports this card.
    /// </summary>
    public override bool RespondsToResolveOnBoard() => !SmokeCost.Owes(base.Card) && Lit();
    public override IEnumerator OnResolveOnBoard() => Check();
    /// <summary>
    /// Another card entering can bring fire, and the card's own resolve is left to the check above.
    /// </summary>
    public override bool RespondsToOtherCardResolve(PlayableCard otherCard) => otherCard != base.Card && Lit();
    public override IEnumerator OnOtherCardResolve(PlayableCard otherCard) => Check();
    /// <summary>
    /// Upkeep and turn end fire for both sides, so a fire started during either turn is caught.
    /// </summary>
    public override bool RespondsToUpkeep(bool playerUpkeep) => Lit();
    public override IEnumerator OnUpkeep(bool playerUpkeep) => Check();
    public override bool RespondsToTurnEnd(bool playerTurnEnd) => Lit();
    public override IEnumerator OnTurnEnd(bool playerTurnEnd) => Check();
}
#endregion
