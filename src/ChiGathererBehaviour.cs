/*
 * Keeps a chi counter from 0 to MaxChi on a board card. The owner's upkeep adds one chi, and each
 * chi gives +PowerPerChi attack through a temporary mod. At MaxChi the card also gets Power Surge.
 * The count is also written as text into a marker mod on the card's info, and Load reads it back
 * the first time the card is seen on the board. ManagedUpdate shows one floating particle per chi
 * at the card's corners, each growing in from its poppedAt time. Release, which Power Surge calls
 * after it fires, waits PopTime and then sets the count back to zero.
 */
using System;
using System.Collections;
using System.IO;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;
using UnityEngine;

namespace FTN
{
    public class ChiGathererBehaviour : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        /// <summary>
        /// The prefix of the marker's singletonId; a card holding three chi carries "FTN_Chi:3".
        /// </summary>
        private const string Marker = "FTN_Chi:";
        private const int MaxChi = 4;
        private const int PowerPerChi = 1;
        private const float ChiSize = 0.22f;
        private const float PopTime = 0.3f;

        private static Texture2D texture;

        private int chi;
        private bool loaded;
        private CardModificationInfo powerMod;
        private CardModificationInfo surgeMod;
        private ParticleSystem system;

        /// <summary>
        /// Time.time when each chi slot appeared, indexed like Corners. It drives the grow-in size
        /// in ManagedUpdate.
        /// </summary>
        private readonly float[] poppedAt = new float[MaxChi];
        private readonly ParticleSystem.Particle[] buffer = new ParticleSystem.Particle[MaxChi];

        /// <summary>
        /// One offset per chi slot from the card's centre, x sideways and y along the board's
        /// forward axis, in the order the chi are gained.
        /// </summary>
        private static readonly Vector2[] Corners =
        {
            new Vector2(-0.42f, 0.6f),
            new Vector2(0.42f, 0.6f),
            new Vector2(0.42f, -0.6f),
            new Vector2(-0.42f, -0.6f)
        };

        /// <summary>
        /// Loaded on first use and shared by every instance.
        /// </summary>
        private static Texture2D Texture => texture ?? (texture = LoadTexture());

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "ChiGatherer", typeof(ChiGathererBehaviour)).Id;
        }

        internal void Release()
        {
            StartCoroutine(ReleaseRoutine());
        }

        private IEnumerator ReleaseRoutine()
        {
            yield return new WaitForSeconds(PopTime);
            SetChi(0);
        }

        // one chi per turn, at the card's owner's upkeep.
        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // The equality matches player upkeep for player cards and opponent upkeep for opponent
            // cards. It also stops gaining once the count is full.
            return PlayableCard != null && PlayableCard.OnBoard && playerUpkeep == !PlayableCard.OpponentCard && chi < MaxChi;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            // Load runs first so a restored count is in place before the increment.
            Load();
            SetChi(chi + 1);
            // After SetChi, chi - 1 is the newest slot: going from 2 to 3 stamps poppedAt[2]. The
            // clamp in SetChi keeps the index inside the array.
            poppedAt[chi - 1] = Time.time;

            PlayableCard.Anim.PlayTransformAnimation();
            yield return new WaitForSeconds(0.1f);
        }

        public override void ManagedUpdate()
        {
            Load();

            // Particles show only while the card is alive on the board with at least one chi; in
            // every other case any existing system is cleared.
            if (chi > 0 && PlayableCard != null && PlayableCard.OnBoard && !PlayableCard.Dead)
            {
                if (system == null)
                    system = Particles.Create(PlayableCard, Texture, ChiSize, MaxChi);

                if (system != null)
                {
                    Vector3 center = PlayableCard.transform.position;
                    Particles.Hold(system, buffer, chi, ChiSize,
                        i => center + Vector3.right * Corners[i].x + Vector3.forward * Corners[i].y +
                             Vector3.up * (0.2f + Mathf.Sin(Time.time * 2f + i) * 0.04f),
                        i =>
                        {
                            // t rises from 0 to 1 over PopTime, and the size is ChiSize * t * (1.5
                            // - 0.5t). At t = 0.5 the size is 0.22 * 0.5 * 1.25 = 0.1375, and at t
                            // = 1 it is the full 0.22.
                            float t = Mathf.Clamp01((Time.time - poppedAt[i]) / PopTime);
                            return ChiSize * t * (1f + 0.5f * (1f - t));
                        });
                }
            }
            else if (system != null)
            {
                system.Clear();
            }

            base.ManagedUpdate();
        }

        // The chi count is kept in a marker mod's singletonId.
        private CardModificationInfo FindMarker()
        {
            // Returns the first mod whose singletonId starts with the prefix, or null if none
            // does.
            return PlayableCard.Info.Mods.Find(m => m.singletonId != null && m.singletonId.StartsWith(Marker));
        }

        private void Load()
        {
            // The flag is set only once the card is on the board, so earlier calls keep retrying
            // until there is a board card to read.
            if (loaded || PlayableCard == null || PlayableCard.Info == null || !PlayableCard.OnBoard)
                return;

            loaded = true;

            CardModificationInfo mod = FindMarker();
            // Zero, negative or unparsable saved counts are ignored and the current count stays as
            // it is.
            if (mod != null && int.TryParse(mod.singletonId.Substring(Marker.Length), out int saved) && saved > 0)
            {
                for (int i = 0; i < MaxChi; i++)
                    poppedAt[i] = -10f;

                SetChi(saved);
            }
        }

        private void SetChi(int value)
        {
            chi = Mathf.Clamp(value, 0, MaxChi);

            // The old bonus is removed before the new one is added, so bonuses never stack: going
            // from 2 to 3 removes +2 and adds +3.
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

            // The surge mod exists only at a full count, so any drop below MaxChi takes Power
            // Surge away again.
            if (chi >= MaxChi)
            {
                surgeMod = new CardModificationInfo();
                surgeMod.abilities.Add(PowerSurgeBehaviour.ability);
                PlayableCard.AddTemporaryMod(surgeMod);
            }

            CardModificationInfo marker = FindMarker();
            // The marker lives in Info.Mods rather than as a temporary mod, which is where Load
            // looks for it.
            if (marker == null)
            {
                marker = new CardModificationInfo();
                PlayableCard.Info.Mods.Add(marker);
            }

            // A reset writes "FTN_Chi:0", which Load treats as nothing to restore.
            marker.singletonId = Marker + chi;

            PlayableCard.RenderCard();
        }

        /// <summary>
        /// Load the chi decal, or draw a small flame if the file is missing.
        /// </summary>
        private static Texture2D LoadTexture()
        {
            string file = Path.Combine(Plugin.ModRoot, "Resources", "Appearances", "Chi_Decal.png");
            if (File.Exists(file))
                return TextureHelper.GetImageAsTexture(file, FilterMode.Point);

            // The fallback is a 16x24 flame. Each row is filled within width pixels of the centre
            // column 7.5 and left clear outside it, with the colour blending from pale yellow at y
            // = 0 to orange at the top.
            Texture2D texture = new Texture2D(16, 24, TextureFormat.RGBA32, false) { filterMode = FilterMode.Point };
            for (int y = 0; y < 24; y++)
            {
                float t = y / 23f;
                float width = Mathf.Pow(Mathf.Sin(t * Mathf.PI * 0.85f + 0.2f), 1.2f) * 7f * (1f - t * 0.55f);
                Color color = Color.Lerp(new Color(1f, 0.95f, 0.6f), new Color(1f, 0.35f, 0.05f), t);

                for (int x = 0; x < 16; x++)
                    texture.SetPixel(x, y, Mathf.Abs(x - 7.5f) <= width ? color : Color.clear);
            }

            // SetPixel changes take effect only after Apply.
            texture.Apply();
            return texture;
        }
    }
}
