/*
 * Stores a pearl each time the card takes damage and survives, up to three pearls. The pearls are
 * drawn as particles orbiting the card, and when a player card dies, that many copies of the card
 * named by FTN_Pearl go to the hand. OnTakeDamage raises the count, ManagedUpdate reads it every
 * frame to size the orbit, and OnDie spends it. The texture is built once and kept in a static
 * field.
 */
using System.Collections;
using System.IO;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;
using UnityEngine;

namespace FTN;

public class PearlSpewerBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;
    private const int MaxPearls = 3;
    /// <summary>
    /// Pearl count, held between 0 and MaxPearls by the check in RespondsToTakeDamage.
    /// </summary>
    private int pearls;

    private static Texture2D pearlTex;
    private const float PearlSize = 0.18f;
    /// <summary>
    /// Reused every frame. Its length equals MaxPearls, the largest count Hold is ever asked to
    /// show.
    /// </summary>
    private readonly ParticleSystem.Particle[] buffer = new ParticleSystem.Particle[MaxPearls];
    private ParticleSystem system;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "PearlSpewer", typeof(PearlSpewerBehaviour)).Id;
    }

    public override void ManagedUpdate()
    {
        if (pearls > 0 && PlayableCard != null && PlayableCard.OnBoard && !PlayableCard.Dead)
        {
            if (system == null)
                system = Particles.Create(PlayableCard, pearlTex ?? (pearlTex = LoadTexture()), PearlSize, MaxPearls);

            if (system != null)
            {
                Vector3 center = PlayableCard.transform.position;
                Particles.Hold(system, buffer, pearls, PearlSize, i =>
                {
                    // Spaces the pearls evenly around a circle: with three pearls the phase
                    // offsets are 0, 2π/3 and 4π/3, and the 0.9 factor sets the orbit speed.
                    float t = Time.time * 0.9f + i * Mathf.PI * 2f / MaxPearls;
                    // Traces an ellipse 0.6 across on x and 0.75 deep on z, raised 0.15 above the
                    // card.
                    return center + Vector3.right * Mathf.Cos(t) * 0.6f + Vector3.forward * Mathf.Sin(t) * 0.75f + Vector3.up * 0.15f;
                }, null);
            }
        }
        base.ManagedUpdate();
    }

    private static Texture2D LoadTexture()
    {
        string path = Path.Combine(Plugin.ModRoot, "Resources", "Appearances", "Pearl_Decal.png");
        // A decal file in the mod folder is used when present; otherwise a 24×24 pearl is drawn in
        // code.
        if (File.Exists(path))
            return TextureHelper.GetImageAsTexture(path, FilterMode.Point);

        Texture2D texture = new(24, 24, TextureFormat.RGBA32, false) { filterMode = FilterMode.Point };
        Vector2 center = new(11.5f, 11.5f);
        Vector2 light = new(center.x - 4f, center.y + 4f);
        float radius = 11f;
        for (int y = 0; y < 24; y++)
        {
            for (int x = 0; x < 24; x++)
            {
                Vector2 position = new(x, y);
                // Pixels more than 11 from the centre at 11.5, 11.5 are transparent, which leaves
                // a disc.
                if (Vector2.Distance(position, center) > radius)
                {
                    texture.SetPixel(x, y, Color.clear);
                    continue;
                }

                // Brightness falls off with distance from a highlight 4 pixels up and to the left.
                // At distance 8.8 from it, lit = 1 − 8.8/17.6 = 0.5, which lands halfway from
                // blue-grey to white.
                float lit = Mathf.Clamp01(1f - Vector2.Distance(position, light) / (radius * 1.6f));
                texture.SetPixel(x, y, Color.Lerp(new Color(0.55f, 0.62f, 0.75f), Color.white, lit));
            }
        }
        // Apply pushes the SetPixel changes to the GPU copy of the texture, and rendering uses
        // that copy.
        texture.Apply();
        return texture;
    }

    public override bool RespondsToTakeDamage(PlayableCard source) =>
        PlayableCard != null && PlayableCard.OnBoard && PlayableCard.Health > 0 && pearls < MaxPearls;

    public override IEnumerator OnTakeDamage(PlayableCard source)
    {
        pearls++;
        PlayableCard.Anim.PlayTransformAnimation();
        yield return new WaitForSeconds(0.15f);
    }

    /// <summary>
    /// Only player cards pay out, and only after at least one pearl was gathered.
    /// </summary>
    public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) =>
        PlayableCard != null && PlayableCard.OnBoard && !PlayableCard.OpponentCard && pearls > 0;

    public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
    {
        Util.PlaySound(PlayableCard.Info, "FTN_PearlSound");
        string pearlName = Util.Prop(PlayableCard.Info, "FTN_Pearl");
        for (int i = 0; i < pearls; i++)
        {
            // If the name resolves to no card, the loop stops and no further pearls are spawned.
            CardInfo pearl = Util.GetCard(pearlName);
            if (pearl == null)
                yield break;
            yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(pearl, 0.25f);
        }
    }
}
