/*
 * Reads resources embedded in the running assembly by their full manifest name. Exists only checks
 * for a resource and does not open it. Bytes returns the raw contents, and Texture decodes them
 * into a point-filtered texture. When a resource is missing, Bytes and Texture both log a warning
 * and return null.
 */
using System.IO;
using UnityEngine;

namespace FTN
{
    internal static class Embedded
    {
        internal static bool Exists(string name)
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceInfo(name) != null;
        }

        internal static byte[] Bytes(string name)
        {
            // GetManifestResourceStream returns null for an unknown name, and that null is what
            // the check below catches.
            using (Stream source = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            {
                if (source == null)
                {
                    Plugin.Log.LogWarning("Embedded file not found: " + name);
                    return null;
                }
                using (MemoryStream sink = new MemoryStream())
                {
                    source.CopyTo(sink);
                    return sink.ToArray();
                }
            }
        }

        internal static Texture2D Texture(string name)
        {
            using (Stream source = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            {
                if (source == null)
                {
                    Plugin.Log.LogWarning("Embedded image not found: " + name);
                    return null;
                }
                using (MemoryStream sink = new MemoryStream())
                {
                    source.CopyTo(sink);
                    // The 2×2 size is only where the texture starts. LoadImage resizes it to the
                    // decoded image.
                    Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    texture.LoadImage(sink.ToArray());
                    // Point filtering keeps hard pixel edges when the texture is scaled. The "FTN
                    // " prefix in the name identifies the texture's source.
                    texture.filterMode = FilterMode.Point;
                    texture.name = "FTN " + name;
                    return texture;
                }
            }
        }
    }
}
