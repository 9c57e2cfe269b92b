/*
 * Covers one opposing board slot in fog at the start of the owner's turn and keeps every card on
 * the board in step with that fog. Each Smother instance records its slot in the shared Fog map
 * and owns one SmogOverlay that draws animated fog above it. Reconcile runs at most once per frame
 * from ManagedUpdate, or is forced after a change. It gives each covered card a temporary mod
 * negating its abilities and removes that mod once the card is no longer covered. Covers and
 * IsFogged are also read by the combat and trigger patches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class Smother : AbilityBehaviour
{
    /// <summary>
    /// One entry per Smother instance, so several instances may fog the same slot; a slot stays
    /// fogged while any entry still maps to it.
    /// </summary>
    internal static readonly Dictionary<Smother, CardSlot> Fog = new Dictionary<Smother, CardSlot>();

    public static Ability ability;

    private SmogOverlay overlay;

    public override Ability Ability => ability;

    public static void Init()
    {
        ability = AbilityManager.New("FTN",
            "Smother",
            "At the start of its owner's turn, [creature] smothers an opposing space in fog. A creature in the fog cannot attack, be attacked, or use its sigils, and nothing may strike through it.",
            typeof(Smother),
            Embedded.Texture("Smother.png")).SetPowerLevel(5).SetOpponentUsable()
            .AddMetaCategories(AbilityMetaCategory.Part1Rulebook).ability;
    }

    internal static bool IsFogged(CardSlot slot) => slot != null && Fog.ContainsValue(slot);

    internal static bool Covers(PlayableCard card) => card != null
        && card.OnBoard && !card.Dead
        && !IgnoreSmother.Has(card)
        && IsFogged(card.Slot);

    /// <summary>
    /// Runs only on the owner's upkeep: a player card when playerUpkeep is true, an opponent card
    /// when it is false. A card that is itself covered does nothing.
    /// </summary>
    public override bool RespondsToUpkeep(bool playerUpkeep) => Card.OnBoard && playerUpkeep != Card.OpponentCard && !Covers(Card);

    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
        BoardManager board = BoardManager.Instance;
        List<CardSlot> opposing = board.GetSlots(Card.OpponentCard);
        CardSlot picked = null;

        if (Card.OpponentCard)
        {
            // The opponent picks the occupied slot whose card hits hardest, taking the first in
            // slot order on a tie (attacks 1, 3, 3 give the first 3). With no cards there, it
            // keeps its last slot, or on first use a random one.
            List<CardSlot> occupied = opposing.FindAll(slot => slot.Card != null);
            picked = occupied.Count > 0
                ? occupied.OrderByDescending(slot => slot.Card.Attack).First()
                : (Fog.TryGetValue(this, out CardSlot last) ? last : opposing[UnityEngine.Random.Range(0, opposing.Count)]);
        }
        else
        {
            ViewController controller = ViewManager.Instance.Controller;
            ViewManager.Instance.SwitchToView(View.Board);
            controller.SwitchToControlMode(board.ChoosingSlotViewMode);
            controller.LockState = ViewLockState.Unlocked;
            // All slots are clickable but only opposing ones are valid, and clicking another
            // shakes this card. With no choice made, picked stays null and the method stops below.
            yield return board.ChooseTarget(board.AllSlotsCopy, opposing, s => picked = s, s => Card.Anim.StrongNegationEffect(),
                s => { }, () => false, CursorType.Target);
            controller.SwitchToControlMode(board.DefaultViewMode);
            controller.LockState = ViewLockState.Locked;
        }
        if (picked == null)
        {
            yield break;
        }

        yield return PreSuccessfulTriggerSequence();
        Fog[this] = picked;
        Show(picked);
        // Forced because a pass may already have run this frame, which would otherwise hold back
        // the new negation until the next frame.
        Reconcile(true);
        yield return LearnAbility(0.2f);
    }

    public override void ManagedUpdate()
    {
        base.ManagedUpdate();
        if (Fog.ContainsKey(this) && (Card == null || !Card.OnBoard || Card.Dead))
        {
            Lift();
        }
        Reconcile(false);
    }

    private void OnDestroy()
    {
        Lift();
        Reconcile(true);
    }

    private void Lift()
    {
        Fog.Remove(this);
        if (overlay != null)
        {
            UnityEngine.Object.Destroy(overlay.gameObject);
            overlay = null;
        }
    }

    private void Show(CardSlot slot)
    {
        if (overlay == null)
        {
            overlay = SmogOverlay.Create(slot);
        }
        else
        {
            overlay.MoveTo(slot);
        }
    }

    /// <summary>
    /// Shared by all instances, so many Smother cards still cause one unforced pass per frame; -1
    /// lets the first call through.
    /// </summary>
    private static int reconciled = -1;

    /// <summary>
    /// Holds the exact mod added to each card, because RemoveTemporaryMod is given that same
    /// instance.
    /// </summary>
    private static readonly Dictionary<PlayableCard, CardModificationInfo> Smothered = new Dictionary<PlayableCard, CardModificationInfo>();

    private static void Reconcile(bool force)
    {
        if (!force && reconciled == Time.frameCount)
        {
            return;
        }
        reconciled = Time.frameCount;

        if (Fog.Count == 0 && Smothered.Count == 0)
        {
            return;
        }

        BoardManager board = BoardManager.Instance;
        if (board == null)
        {
            return;
        }

        // Drops entries for destroyed or off-board cards without touching them; ToList copies the
        // keys so removal is allowed while looping.
        foreach (PlayableCard gone in Smothered.Keys.Where(card => card == null || !card.OnBoard).ToList())
        {
            Smothered.Remove(gone);
        }

        foreach (PlayableCard card in board.CardsOnBoard)
        {
            bool covered = Covers(card);
            bool marked = Smothered.TryGetValue(card, out CardModificationInfo mod);
            // Only changes of state act, so a card that stays covered keeps the mod built when it
            // was first covered. That mod negates the card's own abilities and those granted by
            // its temporary mods at that moment.
            if (covered && !marked)
            {
                mod = new CardModificationInfo { singletonId = "FTN_Smothered", negateAbilities = card.Info.Abilities.Concat(card.TemporaryMods.SelectMany(m => m.abilities)).Distinct().ToList() };
                card.AddTemporaryMod(mod);
                Smothered[card] = mod;
            }
            else if (!covered && marked)
            {
                card.RemoveTemporaryMod(mod);
                Smothered.Remove(card);
            }
        }
    }
}

/// <summary>
/// Animated fog sheet cloned from the slot's Quad child and raised above it; the tinted frames are
/// built once and shared by all overlays.
/// </summary>
public class SmogOverlay : MonoBehaviour
{
    private const int Frames = 8;
    private const float FramesPerSecond = 8f;
    private const float Height = 0.12f;

    private static readonly Color Smog = new Color(0.36f, 0.42f, 0.26f);

    private static Texture2D[] frames;

    private Renderer surface;

    internal static SmogOverlay Create(CardSlot slot)
    {
        Transform quad = slot.transform.Find("Quad");
        if (quad == null)
        {
            return null;
        }
        GameObject sheet = Instantiate(quad.gameObject, slot.transform);
        sheet.name = "FTN_Smog";
        // The copy loses its colliders so it cannot intercept raycasts aimed at the slot beneath.
        foreach (Collider collider in sheet.GetComponentsInChildren<Collider>(true))
        {
            UnityEngine.Object.Destroy(collider);
        }
        SmogOverlay overlay = sheet.AddComponent<SmogOverlay>();
        overlay.surface = sheet.GetComponent<Renderer>();
        overlay.MoveTo(slot);
        return overlay;
    }

    /// <summary>
    /// Reparents without keeping world position, copies the Quad's local placement, then lifts the
    /// sheet by Height in world space.
    /// </summary>
    internal void MoveTo(CardSlot slot)
    {
        Transform quad = slot.transform.Find("Quad");
        transform.SetParent(slot.transform, false);
        transform.localPosition = quad.localPosition;
        transform.localRotation = quad.localRotation;
        transform.localScale = quad.localScale;
        transform.position += Vector3.up * Height;
    }

    private void Update()
    {
        if (surface == null)
        {
            return;
        }
        Texture2D[] sheet = frames ?? (frames = Load());
        // Eight frames a second, looping once per second: at 2.3 s, 18 mod 8 picks the third
        // frame.
        surface.material.mainTexture = sheet[(int)(Time.time * FramesPerSecond) % sheet.Length];
    }

    private static Texture2D[] Load()
    {
        Texture2D[] sheet = new Texture2D[Frames];
        for (int i = 0; i < Frames; i++)
        {
            Texture2D texture = Embedded.Texture($"DarkLane0{i + 1}.png");
            Color32[] pixels = texture.GetPixels32();
            for (int j = 0; j < pixels.Length; j++)
            {
                // Red 0 gives density 1 and a shade of 1.2 times the tint, while red at or above
                // 128 clamps to 0.8; alpha is copied from the source.
                float density = 1f - pixels[j].r / 255f * 2f;
                Color shade = Smog * Mathf.Lerp(0.8f, 1.2f, density);
                pixels[j] = new Color(shade.r, shade.g, shade.b, pixels[j].a / 255f);
            }
            texture.SetPixels32(pixels);
            texture.Apply();
            sheet[i] = texture;
        }
        return sheet;
    }
}
