/*
 * Makes text writhe and corrupt. Show records the name and description text. LateUpdate swaps
 * whole words for Cry every 0.6 seconds, replaces letters with random glyphs every 0.09 seconds
 * and circles every visible character each frame. Hide puts the recorded text back. Writhe and
 * Corrupt are static, so they also run on text that has no component.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FTN;

internal class WrithingText : MonoBehaviour
{
    /// <summary>
    /// Real is the text as found, Base is Real with some words replaced by Cry, and Shown is Base
    /// after letter corruption, the text last written to the mesh.
    /// </summary>
    private class Line
    {
        internal TextMeshPro Text;
        internal string Real;
        internal string Base;
        internal string Shown;
        internal float Radius;
        internal float Corruption;
        internal float CryChance;
    }

    private const float Speed = 3.5f;
    private const float Stagger = 0.55f;
    private const float CorruptInterval = 0.09f;
    private const float CryInterval = 0.6f;

    private const string Glyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ#%&?!";
    internal const string Cry = "TEKELI-LI";

    private readonly List<Line> lines = new();
    private float nextCorrupt;
    private float nextCry;

    internal void Show(TextMeshPro name, TextMeshPro description)
    {
        // Hiding first restores any earlier lines; the zeroed timers make the first frame apply
        // both a cry round and corruption.
        Hide();
        Add(name, 0.4f, 0.15f, 0.15f);
        Add(description, 0.22f, 0.12f, 0.06f);
        nextCorrupt = 0f;
        nextCry = 0f;
        enabled = true;
    }

    internal void Hide()
    {
        foreach (Line l in lines)
        {
            // Text is restored only if it still shows what was last written, so text that
            // something else has set since is left as it is.
            if (l.Text != null && l.Text.text == l.Shown)
            {
                l.Text.text = l.Real;
                l.Text.ForceMeshUpdate();
            }
        }
        lines.Clear();
        enabled = false;
    }

    private void Add(TextMeshPro text, float radius, float corruption, float cryChance)
    {
        if (text == null) return;
        lines.Add(new Line
        {
            Text = text,
            Real = text.text,
            Base = text.text,
            Shown = text.text,
            Radius = radius,
            Corruption = corruption,
            CryChance = cryChance,
        });
    }

    private void LateUpdate()
    {
        bool cry = Time.time >= nextCry;
        if (cry) nextCry = Time.time + CryInterval;
        // A cry round always forces corruption too, so the new Base appears in the same frame.
        bool corrupt = cry || Time.time >= nextCorrupt;
        if (corrupt) nextCorrupt = Time.time + CorruptInterval;

        foreach (Line l in lines)
        {
            if (l.Text == null) continue;
            if (cry) l.Base = Cries(l.Real, l.CryChance);
            if (corrupt)
            {
                l.Shown = Corrupt(l.Base, l.Corruption);
                l.Text.text = l.Shown;
            }
            Writhe(l.Text, l.Radius);
        }
    }

    private static string Cries(string text, float chance)
    {
        // Splits on single spaces; the empty entries left by doubled spaces are never replaced, so
        // the spacing survives the join.
        string[] words = text.Split(' ');
        for (int i = 0; i < words.Length; i++)
            if (words[i].Length > 0 && Random.value < chance) words[i] = Cry;
        return string.Join(" ", words);
    }

    internal static string Corrupt(string text, float chance)
    {
        char[] chars = text.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
            if (char.IsLetter(chars[i]) && Random.value < chance) chars[i] = Glyphs[Random.Range(0, Glyphs.Length)];
        return new string(chars);
    }

    internal static void Writhe(TextMeshPro text, float radius)
    {
        // Rebuilding the mesh first resets the vertices, so offsets do not pile up from frame to
        // frame.
        text.ForceMeshUpdate();
        TMP_TextInfo info = text.textInfo;
        for (int c = 0; c < info.characterCount; c++)
        {
            TMP_CharacterInfo ch = info.characterInfo[c];
            if (!ch.isVisible) continue;
            // The circle's radius is the character height times radius: a height of 1 with radius
            // 0.22 moves each corner 0.22 units, and each character trails the previous one by
            // 0.55 radians.
            float size = (ch.topLeft.y - ch.bottomLeft.y) * radius;
            float angle = Time.time * Speed + c * Stagger;
            Vector3 offset = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * size;
            Vector3[] verts = info.meshInfo[ch.materialReferenceIndex].vertices;
            for (int i = 0; i < 4; i++) verts[ch.vertexIndex + i] += offset;
        }
        text.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
    }
}
