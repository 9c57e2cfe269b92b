using System.IO;
using System.Reflection;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;
using UnityEngine;

namespace FTN
{
    /// <summary>
    /// Custom card-back appearance for the Firedrake: replaces the card's base texture with the
    /// card back loaded from the mod's resources.
    /// </summary>
    public class FiredrakeAppearance : CardAppearanceBehaviour
    {
        /// <summary>
        /// Id registered by Init; it is only valid after Init has run.
        /// </summary>
        public static CardAppearanceBehaviour.Appearance appearance;

        private static Texture2D texture; // one shared copy

        public static void Init()
        {
            appearance = CardAppearanceBehaviourManager.Add("FTN", "FiredrakeAppearance", typeof(FiredrakeAppearance)).Id;
        }

        public override void ApplyAppearance()
        {
            // The texture is loaded on first use and shared by every card. If the file is missing,
            // nothing is cached, so the file check runs again on the next apply and the card keeps
            // its normal base texture.
            if (texture == null)
            {
                string path = Path.Combine(Plugin.ModRoot, "Resources", "Appearances", "Firedrake_Cardback.png");
                if (!File.Exists(path))
                    return;

                texture = TextureHelper.GetImageAsTexture(path, FilterMode.Point);
            }

            Card.RenderInfo.baseTextureOverride = texture;
        }
    }
}
