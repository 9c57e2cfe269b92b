/*
 * Draws sigils absorbed by a card as glowing icons that circle the card's stats face. For attaches
 * one component per card and reuses it, and CanFloat checks that a sigil can be drawn this way.
 * Add builds an icon quad with a halo and starts it at zero size. LateUpdate places every icon
 * each frame in the plane of the face, raised toward the camera's side, and every quarter second
 * Prune drops icons for sigils the card no longer holds as often. Whitened icon textures and the
 * shader are shared statically by all cards.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

internal class AbsorbedSigils : MonoBehaviour
{
    /// <summary>
    /// One orbiting icon: Born drives its grow-in, and Phase offsets its bob and roll so the icons
    /// move out of step.
    /// </summary>
    private class Orbiter
    {
        internal Ability Ability;
        internal Transform Icon;
        internal Material Body;
        internal Material Halo;
        internal float Born;
        internal float Phase;
    }

    private const float Spin = 0.45f;
    private const float Reach = 1.12f;
    private const float Lift = 0.22f;
    private const float Bob = 0.06f;
    private const float Roll = 8f;
    private const float IconSize = 0.22f;
    private const float HaloSize = 1.45f;
    private const float HaloAlpha = 0.35f;
    private const float GrowTime = 0.45f;
    private const float CheckInterval = 0.25f;

    private static readonly Dictionary<Ability, Texture2D> Glows = new();
    private static Shader shader;

    private readonly List<Orbiter> orbiters = new();
    private PlayableCard card;
    private float nextCheck;

    /// <summary>
    /// Returns the card's existing component when there is one, so repeated calls share one orbiter
    /// list; card is set here only on a newly added component.
    /// </summary>
    internal static AbsorbedSigils For(PlayableCard card)
    {
        var existing = card.GetComponent<AbsorbedSigils>();
        if (existing != null) return existing;
        var added = card.gameObject.AddComponent<AbsorbedSigils>();
        added.card = card;
        return added;
    }

    /// <summary>
    /// True only when the stats face, a shader and a glow texture all exist and the sigil is not
    /// activated. A sigil the card already has passes only if it is already orbiting, so a
    /// duplicate can join an existing orbit but a plain sigil is not drawn twice. Calling Glow here
    /// also caches the texture that Add uses.
    /// </summary>
    internal bool CanFloat(Ability sigil)
    {
        AbilityInfo info = AbilitiesUtil.GetInfo(sigil);
        return Face() != null && Shader() != null && Glow(sigil) != null
            && !info.activated && (!card.HasAbility(sigil) || orbiters.Exists(o => o.Ability == sigil));
    }

    internal void Add(Ability sigil)
    {
        Color colour = ShoggothEmission.Colour();
        Texture2D glow = Glow(sigil);

        GameObject icon = Quad("AbsorbedSigil", card.transform);
        // Quad strips the primitive's collider, so a thin box collider is added back for the
        // interactable on this icon.
        icon.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.05f);
        var body = new Material(Shader()) { mainTexture = glow, color = colour };
        icon.GetComponent<MeshRenderer>().material = body;

        AbilityIconInteractable interactable = icon.AddComponent<AbilityIconInteractable>();
        interactable.AssignAbility(sigil, card.Info, card);
        interactable.SetIcon(glow);

        // The halo reuses the same texture at 1.45 times the size and 0.35 alpha, and is nudged
        // 0.01 along local depth so it sits behind the icon.
        GameObject halo = Quad("AbsorbedSigilHalo", icon.transform);
        halo.transform.localPosition = new Vector3(0f, 0f, 0.01f);
        halo.transform.localRotation = Quaternion.identity;
        halo.transform.localScale = Vector3.one * HaloSize;
        var haloMaterial = new Material(Shader()) { mainTexture = glow, color = new Color(colour.r, colour.g, colour.b, HaloAlpha) };
        halo.GetComponent<MeshRenderer>().material = haloMaterial;

        // Starts invisible; LateUpdate scales it up over GrowTime, counted from Born.
        icon.transform.localScale = Vector3.zero;
        orbiters.Add(new Orbiter
        {
            Ability = sigil,
            Icon = icon.transform,
            Body = body,
            Halo = haloMaterial,
            Born = Time.time,
            Phase = Random.Range(0f, 2f * Mathf.PI),
        });
    }

    private GameObject Quad(string name, Transform parent)
    {
        GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        // DestroyImmediate removes the collider at once rather than at the end of the frame, so
        // the BoxCollider that Add attaches is the icon's only collider.
        DestroyImmediate(quad.GetComponent<Collider>());
        quad.name = name;
        // Copying the card's layer keeps the icon drawn by the same cameras as the card.
        quad.layer = card.gameObject.layer;
        quad.transform.SetParent(parent, false);
        MeshRenderer renderer = quad.GetComponent<MeshRenderer>();
        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = false;
        return quad;
    }

    private void LateUpdate()
    {
        // card stays null until For assigns it.
        if (card == null) return;
        if (Time.time >= nextCheck)
        {
            nextCheck = Time.time + CheckInterval;
            Prune();
        }
        if (orbiters.Count == 0) return;

        Renderer face = Face();
        if (face == null) return;
        Transform faceTransform = face.transform;
        var mesh = face.GetComponent<MeshFilter>();
        Vector3 meshSize = mesh != null && mesh.sharedMesh != null ? mesh.sharedMesh.bounds.size : Vector3.one;
        Vector3 scale = faceTransform.lossyScale;
        float[] sizes =
        {
            Mathf.Abs(meshSize.x * scale.x),
            Mathf.Abs(meshSize.y * scale.y),
            Mathf.Abs(meshSize.z * scale.z),
        };
        Vector3[] axis = { faceTransform.right, faceTransform.up, faceTransform.forward };
        // t picks the thinnest world size as the face normal, and a and b are the other two axes.
        // Example: sizes 1.2, 1.8 and 0.01 give t = 2, a = 0 and b = 1.
        int t = sizes[0] <= sizes[1] && sizes[0] <= sizes[2] ? 0 : sizes[1] <= sizes[2] ? 1 : 2;
        int a = t == 0 ? 2 : 0;
        int b = t == 1 ? 2 : 1;

        Vector3 centre = face.bounds.center;
        Vector3 away = axis[t];
        // Flipped when needed so that away points to the camera's side of the face and the icons
        // rise on the visible side.
        if (Camera.main != null && Vector3.Dot(away, Camera.main.transform.position - centre) < 0f)
            away = -away;

        // orbit, the shorter in-plane size, scales both the lift and the icon size; dividing by
        // parent later turns the wanted world size into a local scale, using the card's x scale.
        float orbit = Mathf.Min(sizes[a], sizes[b]);
        float parent = Mathf.Max(card.transform.lossyScale.x, 0.0001f);
        Quaternion orientation = Quaternion.LookRotation(-away, axis[b]);
        Color colour = ShoggothEmission.Colour();
        // Halo alpha pulses between 0.2625 and 0.35.
        Color haloColour = new Color(colour.r, colour.g, colour.b, HaloAlpha * (0.75f + 0.25f * Mathf.Sin(Time.time * 2.2f)));
        for (int i = 0; i < orbiters.Count; i++)
        {
            Orbiter o = orbiters[i];
            // Icons are spaced evenly: with three orbiters the offsets are 0, 120 and 240 degrees,
            // and all of them turn at 0.45 radians per second.
            float angle = Time.time * Spin + i * 2f * Mathf.PI / orbiters.Count;
            float heave = orbit * (Lift + Bob * Mathf.Sin(Time.time * 1.7f + o.Phase));
            // Traces an ellipse that reaches 1.12 times the face's half-width and half-height, so
            // icons pass just outside its edges, raised along away by 0.16 to 0.28 times orbit.
            o.Icon.position = centre
                + axis[a] * Mathf.Cos(angle) * sizes[a] * 0.5f * Reach
                + axis[b] * Mathf.Sin(angle) * sizes[b] * 0.5f * Reach
                + away * heave;
            // Rolls up to 8 degrees each way around away, on top of the facing orientation.
            o.Icon.rotation = Quaternion.AngleAxis(Mathf.Sin(Time.time * 1.3f + o.Phase) * Roll, away) * orientation;
            float age = Mathf.Clamp01((Time.time - o.Born) / GrowTime);
            // SmoothStep plus a sine bump overshoots before settling: at age 0.8 the factor is
            // about 0.896 + 0.147 = 1.04, and at age 1 it is exactly 1.
            float size = orbit * IconSize * (Mathf.SmoothStep(0f, 1f, age) + 0.25f * Mathf.Sin(age * Mathf.PI));
            o.Icon.localScale = Vector3.one * size / parent;
            o.Body.color = colour;
            o.Halo.color = haloColour;
        }
    }

    private void Prune()
    {
        List<Ability> granted = card.AllAbilities();
        // Walks backward so that RemoveAt skips nothing. An icon goes when the card holds its
        // sigil fewer times than icons show it; with one held and two shown, the later icon is
        // removed and the recount keeps the other.
        for (int i = orbiters.Count - 1; i >= 0; i--)
        {
            Orbiter orbiter = orbiters[i];
            int held = granted.Count(a => a == orbiter.Ability);
            int shown = orbiters.Count(o => o.Ability == orbiter.Ability);
            if (held >= shown) continue;
            if (orbiter.Icon != null) Destroy(orbiter.Icon.gameObject);
            Destroy(orbiter.Body);
            Destroy(orbiter.Halo);
            orbiters.RemoveAt(i);
            // Once the last icon of a sigil is gone, the sigil is taken out of hiddenAbilities and
            // the card is rendered again.
            if (!orbiters.Exists(o => o.Ability == orbiter.Ability))
            {
                card.Status.hiddenAbilities.Remove(orbiter.Ability);
                card.RenderCard();
            }
        }
    }

    private Renderer Face()
    {
        // Null when there is no stats layer, which makes CanFloat false and makes LateUpdate skip
        // drawing.
        return card.StatsLayer != null ? card.StatsLayer.GetComponent<Renderer>() : null;
    }

    private static Shader Shader()
    {
        // Looked up once and cached statically, with a second shader name tried if the first is
        // not found.
        if (shader == null) shader = UnityEngine.Shader.Find("Sprites/Default") ?? UnityEngine.Shader.Find("Unlit/Transparent");
        return shader;
    }

    private static Texture2D Glow(Ability sigil)
    {
        // Reuses the cached texture unless Unity has destroyed it.
        if (Glows.TryGetValue(sigil, out Texture2D cached) && cached != null) return cached;

        Texture icon = AbilitiesUtil.LoadAbilityIcon(sigil.ToString(), false, false);
        if (icon == null) return null;

        // Blitting into a temporary render texture and reading it back gives a CPU-side copy that
        // GetPixels32 can read; the previously active render texture is restored before the
        // temporary one is released.
        RenderTexture render = RenderTexture.GetTemporary(icon.width, icon.height);
        Graphics.Blit(icon, render);
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = render;
        var flat = new Texture2D(icon.width, icon.height, TextureFormat.RGBA32, mipChain: false);
        flat.ReadPixels(new Rect(0, 0, icon.width, icon.height), 0, 0);
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(render);

        Color32[] pixels = flat.GetPixels32();
        // Each pixel becomes white and keeps its alpha, so the material colour alone tints the
        // silhouette.
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = new Color32(255, 255, 255, pixels[i].a);
        flat.SetPixels32(pixels);
        flat.filterMode = FilterMode.Point;
        flat.wrapMode = TextureWrapMode.Clamp;
        flat.Apply();

        Glows[sigil] = flat;
        return flat;
    }
}
