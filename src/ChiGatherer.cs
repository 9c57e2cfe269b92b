/*
 * Keeps a Chi count from 0 to 4 on a card. Each upkeep of the card's owner adds one. SetChi turns
 * the count into a temporary attack mod, adds a temporary mod granting Powersurge at 4, and writes
 * the count into a marker mod on the card's info. Load reads that marker back once per behaviour
 * when the card is on the board, and ManagedUpdate draws one particle per Chi at the card's
 * corners. Release empties the count after the pop time.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

// Integral with the ground, Gharmul soaks up the chi of the nascent dragons.
// At the start of each turn, if Gharmul has fewer than 4 Chi, it gains one.
// Gharmul's power is equal to its Chi. At 4 Chi, it may also Powersurge.
public class ChiGatherer : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    private const string Marker = "FTN_Chi:";
    private const int MaxChi = 4;
    private const int PowerPerChi = 1;
    private const float ChiSize = 0.22f;
    private const float PopTime = 0.3f;
    /// <summary>
    /// Offsets from the card centre along world x and z, in clockwise order seen from above: Chi
    /// fills the top left, top right, bottom right and then bottom left.
    /// </summary>
    private static readonly Vector2[] Corners =
    {
        new Vector2(-0.42f, 0.6f), new Vector2(0.42f, 0.6f), new Vector2(0.42f, -0.6f), new Vector2(-0.42f, -0.6f),
    };
    private static Texture2D texture;

    private static Texture2D Texture { get { return texture ?? (texture = LoadTexture()); } }

    private int chi;
    private bool loaded;
    private CardModificationInfo powerMod;
    private CardModificationInfo surgeMod;
    private ParticleSystem system;
    /// <summary>
    /// The time each Chi particle appeared, indexed by Chi slot, used for its pop-in size.
    /// </summary>
    private readonly float[] poppedAt = new float[MaxChi];
    private readonly ParticleSystem.Particle[] buffer = new ParticleSystem.Particle[MaxChi];

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", nameof(ChiGatherer), typeof(ChiGatherer)).Id;
    }

    internal void Release()
    {
        // Waits PopTime, then sets Chi to 0, which also removes both temporary mods.
        StartCoroutine(ReleaseRoutine());
    }

    private IEnumerator ReleaseRoutine()
    {
        yield return new WaitForSeconds(PopTime);
        SetChi(0);
    }

    public override bool RespondsToUpkeep(bool playerUpkeep)
    {
        // Stops responding once Chi reaches 4, so a full card gains nothing more.
        return PlayableCard != null && PlayableCard.OnBoard && playerUpkeep != PlayableCard.OpponentCard && chi < MaxChi;
    }

    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
        Load();
        SetChi(chi + 1);
        // Marks only the newest particle, index chi - 1 after the increment, so that it alone pops
        // in.
        poppedAt[chi - 1] = Time.time;
        PlayableCard.Anim.PlayTransformAnimation();
        yield return new WaitForSeconds(0.1f);
    }

    public override void ManagedUpdate()
    {
        Load();
        bool onBoard = PlayableCard != null && PlayableCard.OnBoard && !PlayableCard.Dead;
        if (chi > 0 && onBoard)
        {
            // Created on the first frame the card has Chi on the board; the lambdas give particle
            // i a bobbing position 0.16 to 0.24 above its corner, and its size.
            if (system == null) system = Particles.Create(PlayableCard, Texture, ChiSize, MaxChi);
            if (system != null)
            {
                Vector3 center = PlayableCard.transform.position;
                Particles.Hold(system, buffer, chi, ChiSize,
                    i => center + Vector3.right * Corners[i].x + Vector3.forward * Corners[i].y
                        + Vector3.up * (0.2f + Mathf.Sin(Time.time * 2f + i) * 0.04f),
                    i =>
                    {
                        // Size rises from 0 to ChiSize over PopTime, faster at first: at p = 0.5
                        // it is 0.22 × 0.5 × 1.25 = 0.1375.
                        float p = Mathf.Clamp01((Time.time - poppedAt[i]) / PopTime);
                        return ChiSize * p * (1f + 0.5f * (1f - p));
                    });
            }
        }
        else if (system != null) system.Clear();
        base.ManagedUpdate();
    }

    private CardModificationInfo FindMarker()
    {
        // Returns the first mod whose singletonId starts with the marker prefix.
        return PlayableCard.Info.Mods.Find(m => m.singletonId != null && m.singletonId.StartsWith(Marker));
    }

    // The CardInfo outlives the game session, but the behaviour is rebuilt with
    // every fresh copy of the card - so the marker is where the Chi actually lives.
    private void Load()
    {
        // Runs at most once per behaviour, and only once the card is on the board.
        if (loaded || PlayableCard == null || PlayableCard.Info == null || !PlayableCard.OnBoard) return;
        loaded = true;
        CardModificationInfo marker = FindMarker();
        // A stored count of zero or less, or one that fails to parse, leaves Chi at 0; restored
        // Chi get pop times far in the past, so they show at full size at once.
        if (marker != null && int.TryParse(marker.singletonId.Substring(Marker.Length), out int stored) && stored > 0)
        {
            for (int i = 0; i < MaxChi; i++) poppedAt[i] = -10f;
            SetChi(stored);
        }
    }

    private void SetChi(int value)
    {
        // Both mods are removed before new ones are added, so the bonuses never stack: going from
        // 2 to 3 Chi swaps a +2 attack mod for a +3 one.
        chi = Mathf.Clamp(value, 0, MaxChi);

        if (powerMod != null)
        {
            PlayableCard.RemoveTemporaryMod(powerMod);
            powerMod = null;
        }
        if (chi > 0)
        {
            powerMod = new CardModificationInfo { attackAdjustment = chi * PowerPerChi };
            PlayableCard.AddTemporaryMod(powerMod);
        }

        if (surgeMod != null)
        {
            PlayableCard.RemoveTemporaryMod(surgeMod);
            surgeMod = null;
        }
        if (chi >= MaxChi)
        {
            surgeMod = new CardModificationInfo();
            surgeMod.abilities.Add(Powersurge.ability);
            PlayableCard.AddTemporaryMod(surgeMod);
        }

        // The marker sits in Info.Mods rather than among the temporary mods, so the count written
        // here, even 0, is what Load finds later.
        CardModificationInfo marker = FindMarker();
        if (marker == null)
        {
            marker = new CardModificationInfo();
            PlayableCard.Info.Mods.Add(marker);
        }
        marker.singletonId = Marker + chi;

        PlayableCard.RenderCard();
    }

    private static Texture2D LoadTexture()
    {
        Texture2D authored = Embedded.Texture("ChiDecal.png");
        if (authored != null) return authored;

        // A small hot ember, flickering taller at the centre.
        var texture = new Texture2D(16, 24, TextureFormat.RGBA32, mipChain: false);
        texture.filterMode = FilterMode.Point;
        for (int y = 0; y < 24; y++)
        {
            float t = y / 23f;
            // The half-width of row y around column 7.5, widest near the middle: at y = 0 it is
            // about 1.0, so only columns 7 and 8 are lit. The colour shades from pale yellow on
            // the bottom row to orange on the top.
            float half = Mathf.Pow(Mathf.Sin(t * Mathf.PI * 0.85f + 0.2f), 1.2f) * 7f * (1f - t * 0.55f);
            Color ember = Color.Lerp(new Color(1f, 0.95f, 0.6f), new Color(1f, 0.35f, 0.05f), t);
            for (int x = 0; x < 16; x++)
            {
                float dist = Mathf.Abs(x - 7.5f);
                texture.SetPixel(x, y, dist <= half ? ember : Color.clear);
            }
        }
        texture.Apply();
        return texture;
    }
}
