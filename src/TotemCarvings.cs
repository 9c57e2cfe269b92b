/*
 * Builds the totem pole card's look from the run's collected totem heads. Current shuffles the
 * heads' tribe names with a seed from Stamp and caches the result until the turn or head count
 * changes. Portrait stacks each chosen face's embedded image into a cached sprite, and Icon and
 * Description feed the rulebook patches. Those patches set RulebookIcon when a pole's Totemic
 * sigil is opened, paint it onto the rulebook page, and clear it when the book closes. Init also
 * patches NevernamedsSigils' Totemic so it stays idle on a pole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Encounters;
using InscryptionAPI.Guid;
using InscryptionAPI.Helpers;
using InscryptionAPI.Triggers;
using UnityEngine;

namespace FTN;

// A totem pole carved with up to three of your collected heads. Its portrait is painted at runtime.
internal class Carving
{
    /// <summary>
    /// One entry per slot, painted lowest first; null where there are fewer heads than slots.
    /// </summary>
    internal readonly string[] Faces;
    /// <summary>
    /// Name of one carried tribe, picked for the rulebook icon, or null when no heads are carried.
    /// </summary>
    internal readonly string Icon;
    internal Carving(string[] faces, string icon) { Faces = faces; Icon = icon; }
}

internal static class TotemCarvings
{
    internal const int Faces = 3;
    /// <summary>
    /// With three faces the stack spans 2*30+30 = 90 of the 94-pixel portrait height.
    /// </summary>
    private const int HeadPitch = 30;
    private const int PieceHeight = 30;
    private const int PortraitWidth = 114;  // the card's portrait frame, so a long body is cut rather than
    private const int PortraitHeight = 94;  //   the pole stretching the portrait
    private const string Uncarved = "TotemicBlank.png"; // the rulebook's gray "?" totem
    private const string Blank = "TotemPoleBlank.png"; // the bare pole

    /// <summary>
    /// Non-null only between opening a pole's Totemic sigil and closing the book; the page patch
    /// paints it over the Totemic icon.
    /// </summary>
    internal static Texture RulebookIcon;
    /// <summary>
    /// Both start empty, so the first call to Current always builds a carving.
    /// </summary>
    private static Carving carved;
    private static int carvedStamp = -1;

    /// <summary>
    /// Read by reflection from NevernamedsSigils' Totemic class when this type initializes, so that
    /// class must be loadable by then.
    /// </summary>
    internal static readonly Ability Totemic =
        (Ability)AccessTools.Field(AccessTools.TypeByName("NevernamedsSigils.Totemic"), "ability").GetValue(null);

    /// <summary>
    /// Checked before loading, so an image that isn't embedded yields null instead of a load
    /// attempt.
    /// </summary>
    private static readonly HashSet<string> ResourceNames =
        new HashSet<string>(Assembly.GetExecutingAssembly().GetManifestResourceNames());
    /// <summary>
    /// Null results are cached too, so each missing image name is looked up once.
    /// </summary>
    private static readonly Dictionary<string, Texture2D> Textures = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Keyed by face list and never cleared, so each distinct carving builds its sprite once.
    /// </summary>
    private static readonly Dictionary<string, Sprite> Portraits = new Dictionary<string, Sprite>();

    internal static void Init(Harmony harmony)
    {
        // The prefix is attached only when this method is found.
        MethodInfo silenced = AccessTools.Method("NevernamedsSigils.Totemic:RespondsToOtherCardResolve");
        if (silenced != null)
            harmony.Patch(silenced, prefix: new HarmonyMethod(typeof(TotemCarvings), nameof(SilenceTotemic)));
    }

    // NevernamedsSigils' own Totemic does nothing on a totem pole.
    private static bool SilenceTotemic(AbilityBehaviour __instance, ref bool __result)
    {
        // Returning false skips the other mod's check and forces its answer to false on a pole;
        // any other card runs the original as usual.
        PlayableCard card = __instance.GetComponent<PlayableCard>();
        if (card != null && IsTotemPole(card.Info))
        {
            __result = false;
            return false;
        }
        return true;
    }

    internal static bool IsTotemPole(CardInfo info)
    {
        // A card counts as a pole by carrying the GrantSigilsToTotemTribes special ability, not by
        // its name.
        return info != null && info.SpecialAbilities.Contains(GrantSigilsToTotemTribes.ability);
    }

    internal static List<Tribe> Heads()
    {
        // Returns a copy, so callers can't change the run's list; outside a run it is empty.
        if (RunState.Run != null && RunState.Run.totemTops != null)
            return new List<Tribe>(RunState.Run.totemTops);
        return new List<Tribe>();
    }

    private static int HeadCount()
    {
        return RunState.Run != null && RunState.Run.totemTops != null ? RunState.Run.totemTops.Count : 0;
    }

    private static int Turn()
    {
        // Outside a battle the turn counts as 0, so the carving then depends only on the head
        // count.
        if (!GameFlowManager.IsCardBattle)
            return 0;
        return TurnManager.Instance.TurnNumber;
    }

    // The carving's cache key and seed: the turn and how many heads you carry.
    internal static int Stamp()
    {
        // For example, turn 3 with 2 heads gives 3*256+2 = 770; the head count can't spill into
        // the turn part while it stays under 256.
        return Turn() * 256 + HeadCount();
    }

    internal static Carving Current()
    {
        int stamp = Stamp();
        if (carved != null && stamp == carvedStamp)
            return carved;

        // shuffled from the stamp, so the carving holds until the turn or the heads change
        List<string> tribes = Heads().Select(Name).ToList();
        // A Fisher–Yates shuffle seeded by the stamp, so the same stamp gives the same order.
        System.Random random = new System.Random(stamp);
        for (int i = tribes.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            string swap = tribes[i];
            tribes[i] = tribes[j];
            tribes[j] = swap;
        }

        string[] faces = new string[Faces];
        // Only the first three shuffled tribes are carved; with fewer heads the remaining slots
        // stay null.
        for (int i = 0; i < Faces && i < tribes.Count; i++)
            faces[i] = tribes[i];
        // Drawn from the same generator after the shuffle, so the icon is fixed per stamp too;
        // with more than three heads it may name a tribe that isn't carved.
        string icon = tribes.Count > 0 ? tribes[random.Next(tribes.Count)] : null;

        carved = new Carving(faces, icon);
        carvedStamp = stamp;
        return carved;
    }

    /// <summary>
    /// Tribes registered through the API resolve to their key; others fall back to the enum name.
    /// These names build resource file names such as TotemPole&lt;name&gt;.png.
    /// </summary>
    private static string Name(Tribe tribe)
    {
        string key;
        string guid;
        if (!GuidManager.TryGetGuidAndKeyEnumValue(tribe, out guid, out key))
            return tribe.ToString();
        return key;
    }

    // The mod's own totemic sigil's tribe icons are the ones that exist; anything without one is the gray "?".
    internal static Texture Icon(string name)
    {
        // A name N looks up TotemicN.png; a null name or a missing image gives the Uncarved icon.
        Texture2D icon = name == null ? null : Texture("Totemic" + name + ".png");
        return icon != null ? icon : Texture(Uncarved);
    }

    // One portrait per carving.
    internal static Sprite Portrait(string[] faces)
    {
        // Null faces key as "-", so two heads carve under a key like "A,B,-".
        string key = string.Join(",", faces.Select(f => f ?? "-"));
        Sprite cached;
        if (Portraits.TryGetValue(key, out cached))
            return cached;

        Texture2D diffuse = Canvas();
        Texture2D emission = Canvas();
        bool lit = false;

        // centred
        int bottom = (PortraitHeight - (faces.Length - 1) * HeadPitch - PieceHeight) / 2;
        for (int i = 0; i < faces.Length; i++)
        {
            Texture2D piece = faces[i] == null ? null : Texture("TotemPole" + faces[i] + ".png");
            // An empty slot, or a tribe without its own image, shows the bare pole piece.
            piece = piece ?? Texture(Blank);
            if (piece != null)
                Paste(diffuse, piece, bottom + HeadPitch * i);
            // Glow images are optional; an emission sprite is registered only when at least one is
            // pasted.
            Texture2D glow = faces[i] == null ? null : Texture("TotemPole" + faces[i] + "_e.png");
            if (glow != null)
            {
                Paste(emission, glow, bottom + HeadPitch * i);
                lit = true;
            }
        }
        // SetPixel changes reach the rendered texture only after Apply.
        diffuse.Apply();
        emission.Apply();

        Sprite sprite = TextureHelper.ConvertTexture(diffuse, TextureHelper.SpriteType.CardPortrait);
        if (lit)
            TextureHelper.RegisterEmissionForSprite(sprite, TextureHelper.ConvertTexture(emission, TextureHelper.SpriteType.CardPortrait));
        return Portraits[key] = sprite;
    }

    private static Texture2D Canvas()
    {
        Texture2D canvas = new Texture2D(PortraitWidth, PortraitHeight, TextureFormat.RGBA32, false);
        canvas.filterMode = FilterMode.Point;  // pixel art: never blur the spliced line
        // Starts fully transparent, because a default Color32 is zero in every channel, including
        // alpha.
        canvas.SetPixels32(new Color32[PortraitWidth * PortraitHeight]);
        return canvas;
    }

    // Unpainted pixels leave what's already there.
    private static void Paste(Texture2D canvas, Texture2D piece, int bottom)
    {
        // Clipped to the canvas. For example, a 40-pixel-high piece pasted at row 62 of the
        // 94-pixel canvas keeps 32 rows.
        int width = Mathf.Min(piece.width, canvas.width);
        int height = Mathf.Min(piece.height, canvas.height - bottom);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                Color pixel = piece.GetPixel(x, y);
                if (pixel.a > 0f)
                    canvas.SetPixel(x, bottom + y, pixel);
            }
    }

    internal static string Description()
    {
        List<string> heads = Heads().Select(Name).ToList();
        if (heads.Count == 0)
            return "The pole is still uncarved. Every totem head you collect is carved into it. While [creature] is on the board, any creatures of those tribes you play will gain its other sigils.";

        // For example, heads A, B and C read "A, B or C".
        string names = heads.Count == 1 ? heads[0] : string.Join(", ", heads.Take(heads.Count - 1)) + " or " + heads[heads.Count - 1];
        return "While [creature] is on the board, any " + names + " tribe creatures you play will gain its other sigils. Every totem head you collect is carved into it.";
    }

    private static Texture2D Texture(string name)
    {
        Texture2D cached;
        if (!Textures.TryGetValue(name, out cached))
            Textures[name] = cached = ResourceNames.Contains(name) ? Embedded.Texture(name) : null;
        return cached;
    }
}

// Opening the rulebook on a totem pole's Totemic sigil shows the carving's icon and wording.
[HarmonyPatch(typeof(AbilityIconInteractable), "OnAlternateSelectStarted")]
internal static class TotemCarvings_Rulebook
{
    [HarmonyPrefix]
    static void Prefix(AbilityIconInteractable __instance)
    {
        Card card = __instance.GetComponentInParent<Card>();
        // Every opened sigil sets RulebookIcon, and anything but a pole's Totemic clears it, so a
        // carving icon isn't carried over to another card.
        bool totemic = card != null && __instance.Ability == TotemCarvings.Totemic && TotemCarvings.IsTotemPole(card.Info);

        TotemCarvings.RulebookIcon = totemic ? TotemCarvings.Icon(TotemCarvings.Current().Icon) : null;
        // The Totemic sigil's own wording is kept aside, so other cards' Totemic pages get it back.
        AbilityInfo info = DiskCardGame.AbilitiesUtil.GetInfo(TotemCarvings.Totemic);
        if (original == null)
            original = info.rulebookDescription;
        info.SetRulebookDescription(totemic ? TotemCarvings.Description() : original);
    }

    private static string original;
}

[HarmonyPatch(typeof(RuleBookController), "SetShown")]
internal static class TotemCarvings_RulebookClosed
{
    [HarmonyPostfix]
    static void Postfix(bool __0)
    {
        // __0 is the shown flag; closing the book drops the icon, so later Totemic pages use the
        // default art.
        if (!__0)
            TotemCarvings.RulebookIcon = null;
    }
}

[HarmonyPatch(typeof(AbilityPageContent), "ShowAbility")]
internal static class TotemCarvings_RulebookIcon
{
    [HarmonyPostfix]
    static void Postfix(AbilityPageContent __instance, Ability __0)
    {
        if (TotemCarvings.RulebookIcon == null || __0 != TotemCarvings.Totemic)
            return;

        // iconRenderer is private, so it is read through the cached FieldInfo below.
        Renderer icon = (Renderer)IconRenderer.GetValue(__instance);
        if (icon != null)
            icon.material.mainTexture = TotemCarvings.RulebookIcon;
    }

    private static readonly FieldInfo IconRenderer =
        AccessTools.Field(typeof(AbilityPageContent), "iconRenderer");
}
