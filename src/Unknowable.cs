/*
 * An activated sigil that, once per turn, lets the player pick any other living card on the board
 * that is not Terrain or Pelt and absorb it. The prey's attack, health and eligible sigils are
 * read first. Tentacles then reach out and drag the prey in, it leaves the board, and a temporary
 * mod adds those stats and sigils to this card. ShoggothTendril draws each tentacle as a chain of
 * six sprite segments cut from one sheet and redrawn every frame by Reach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class Unknowable : ExtendedActivatedAbilityBehaviour
{
    public static Ability ability;

    public override Ability Ability => ability;

    private const int Tendrils = 4;
    private const float Lift = 0.1f;

    public static void Init()
    {
        ability = AbilityManager.New("FTN",
            "Unknowable",
            "Once per turn, [creature] may absorb any other creature on the board, gaining its power, health and sigils. Negative sigils are left behind.",
            typeof(Unknowable),
            Embedded.Texture("Unknowable.png")).SetPowerLevel(5).SetActivated().SetOpponentUsable(false)
            .AddMetaCategories(AbilityMetaCategory.Part1Rulebook).ability;
    }

    private int lastTurnUsed = -1;

    /// <summary>
    /// lastTurnUsed is set at the start of Activate, so even a cancelled choice uses up the turn;
    /// -1 lets the first turn through.
    /// </summary>
    public override bool CanActivate() => lastTurnUsed != TurnManager.Instance.TurnNumber && Prey().Count > 0;

    private CardSlot chosen;

    public override IEnumerator Activate()
    {
        lastTurnUsed = TurnManager.Instance.TurnNumber;
        chosen = null;
        try
        {
            ViewManager.Instance.SwitchToView(View.Board, false, true);
            yield return BoardManager.Instance.ChooseTarget(BoardManager.Instance.AllSlotsCopy, Prey(),
                slot => chosen = slot, slot => Card.Anim.StrongNegationEffect(), slot => { }, () => false, CursorType.Target);
            // Checked again because the target may have died or left its slot during the choice.
            if (chosen != null && chosen.Card != null && !chosen.Card.Dead)
            {
                yield return Absorb(chosen.Card);
            }
        }
        finally
        {
            ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
        }
    }

    private List<CardSlot> Prey() => BoardManager.Instance.AllSlotsCopy
        .Where(s => s.Card != null && s.Card != Card && !s.Card.Dead && !s.Card.Info.HasTrait(Trait.Terrain) && !s.Card.Info.HasTrait(Trait.Pelt)).ToList();

    private IEnumerator Absorb(PlayableCard prey)
    {
        int power = prey.Attack;
        int health = prey.Health;
        List<Ability> sigils = new List<Ability>();
        // Repeats are kept only for stackable sigils. Absorbable also drops negative-power sigils,
        // Unknowable itself and any non-stackable sigil this card already has.
        foreach (Ability a in prey.AllAbilities().Where(Absorbable))
        {
            if (!sigils.Contains(a) || AbilitiesUtil.GetInfo(a).canStack)
            {
                sigils.Add(a);
            }
        }

        yield return Grab(prey);
        prey.ExitBoard(Lift, Vector3.zero);

        AbsorbedSigils memory = AbsorbedSigils.For(Card);
        List<Ability> added = new List<Ability>();
        // Adds the prey's values to this card's own: a 2/3 prey absorbed by a 1/1 leaves a 3/4.
        CardModificationInfo mod = new CardModificationInfo(power, health);
        foreach (Ability sigil in sigils)
        {
            // Every sigil goes into the mod. Only those that memory.CanFloat accepts are also put
            // in hiddenAbilities and recorded with memory.Add once the mod is on.
            if (memory.CanFloat(sigil))
            {
                added.Add(sigil);
                if (!Card.Status.hiddenAbilities.Contains(sigil))
                {
                    Card.Status.hiddenAbilities.Add(sigil);
                }
            }
            mod.abilities.Add(sigil);
        }

        Card.AddTemporaryMod(mod);
        added.ForEach(memory.Add);
        Card.Anim.StrongNegationEffect();
        Card.RenderCard();
        yield return new WaitForSeconds(0.3f);
    }

    private bool Absorbable(Ability sigil)
    {
        AbilityInfo info = AbilitiesUtil.GetInfo(sigil);
        return info != null && info.powerLevel >= 0 && sigil != ability && (!Card.HasAbility(sigil) || info.canStack);
    }

    private IEnumerator Grab(PlayableCard prey)
    {
        Vector3 from = Card.transform.position + Vector3.up * Lift;
        Vector3 aim = prey.transform.position + Vector3.up * Lift;
        Vector3 flat = new Vector3(aim.x - from.x, 0f, aim.z - from.z);
        // With no tendril sheet, or the prey directly beneath, the pull is skipped and the prey
        // simply exits.
        if (!ShoggothTendril.Ready || flat.magnitude < 0.01f)
        {
            yield break;
        }

        List<ShoggothTendril> arms = new List<ShoggothTendril>();
        for (int i = 0; i < Tendrils; i++)
        {
            arms.Add(new ShoggothTendril(from, flat.normalized, flat.magnitude));
        }

        // Arms extend over 0.45 s and hold for Lift seconds. They then retract over 0.45 s while
        // the prey slides to this card and shrinks to a tenth of its size.
        yield return Over(0.45f, t => arms.ForEach(arm => arm.Reach(t)));
        prey.Anim.StrongNegationEffect();

        yield return Over(Lift, t => arms.ForEach(arm => arm.Reach(1f)));

        Vector3 start = prey.transform.position;
        Vector3 size = prey.transform.localScale;
        yield return Over(0.45f, t =>
        {
            prey.transform.position = Vector3.Lerp(start, from, t);
            prey.transform.localScale = size * (1f - 0.9f * t);
            arms.ForEach(arm => arm.Reach(1f - t));
        });
        arms.ForEach(arm => arm.Destroy());
    }

    /// <summary>
    /// Each frame passes a smoothed fraction of elapsed time. The final step(1) makes sure the end
    /// state is reached, and is the only call when duration is not positive.
    /// </summary>
    private static IEnumerator Over(float duration, Action<float> step)
    {
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            step(Mathf.SmoothStep(0f, 1f, time / duration));
            yield return null;
        }
        step(1f);
    }
}

/// <summary>
/// One tentacle. Each instance randomises its length within 8 percent, its width, starting angle,
/// delay and sway, so the four arms differ.
/// </summary>
internal class ShoggothTendril
{
    private static Sprite[] slices;

    private readonly Vector3 origin;
    private readonly Vector3 direction;
    private readonly float length;
    private readonly float width;
    private readonly float spread;
    private readonly float delay;
    private readonly float sway;
    private readonly float speed;
    private readonly float phase;
    private readonly List<Transform> parts = new List<Transform>();

    internal static bool Ready => Slices() != null;

    internal ShoggothTendril(Vector3 origin, Vector3 direction, float distance)
    {
        this.origin = origin;
        this.direction = direction;
        length = distance * UnityEngine.Random.Range(0.92f, 1.08f);
        width = UnityEngine.Random.Range(0.65f, 1.15f);
        spread = UnityEngine.Random.Range(-18f, 18f);
        delay = UnityEngine.Random.Range(0f, 0.25f);
        sway = UnityEngine.Random.Range(10f, 22f);
        speed = UnityEngine.Random.Range(9f, 15f);
        phase = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
        bool mirrored = UnityEngine.Random.value < 0.5f;

        foreach (Sprite sprite in Slices())
        {
            GameObject part = new GameObject("ShoggothTendril");
            SpriteRenderer renderer = part.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            renderer.flipX = mirrored;
            part.SetActive(false);
            parts.Add(part.transform);
        }
    }

    internal void Reach(float progress)
    {
        // The delay shifts the start: with delay 0.2, progress 0.6 gives extent 0.5, and any
        // progress below 0.2 gives 0.
        float extent = Mathf.Clamp01((progress - delay) / (1f - delay));
        float reach = length * extent / Segments;
        float height = slices[0].bounds.size.y;
        // The starting angle narrows as the arm extends, down to 30 percent of spread at full
        // reach.
        float turn = spread * (1f - extent * 0.7f);

        Vector3 joint = origin;
        for (int i = 0; i < Segments; i++)
        {
            Transform part = parts[i];
            part.gameObject.SetActive(reach > 0.001f);

            // A sine wave offset by 0.9 radians per segment makes a travelling ripple that grows
            // toward the tip and halves at full reach. Because turn accumulates, each segment
            // bends on from the last.
            turn += Mathf.Sin(Time.time * speed + phase - i * 0.9f) * sway * (i + 1) / Segments * (1f - extent * 0.5f);
            Vector3 bone = Quaternion.Euler(0f, turn, 0f) * direction;

            part.position = joint;
            // Forward points down and up follows bone, so the sprite lies flat with its height
            // along the bone; with its pivot at the bottom, it grows out from the joint.
            part.rotation = Quaternion.LookRotation(Vector3.down, bone);
            // Stretches the sprite's height to the segment length, plus 20 percent so neighbouring
            // segments overlap.
            part.localScale = new Vector3(width, reach / height * Overlap, 1f);
            joint += bone * reach;
        }
    }

    internal void Destroy() => parts.ForEach(part => UnityEngine.Object.Destroy(part.gameObject));

    private static Sprite[] Slices()
    {
        if (slices == null)
        {
            Texture2D sheet = Embedded.Texture("ShoggothTendril.png");
            if (sheet == null)
            {
                return null;
            }
            sheet.filterMode = FilterMode.Point;
            // Integer division cuts the sheet into six equal horizontal strips, the first taken
            // from the bottom; any leftover rows go unused.
            int height = sheet.height / Segments;
            slices = new Sprite[Segments];
            for (int i = 0; i < Segments; i++)
            {
                slices[i] = Sprite.Create(sheet, new Rect(0f, i * height, sheet.width, height), new Vector2(0.5f, 0f), PixelsPerUnit);
            }
        }
        return slices;
    }

    private const int Segments = 6;

    private const float PixelsPerUnit = 125f;

    private const float Overlap = 1.2f;
}
