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

    /// <summary>
    /// Helpers for small sprite particles that are placed by hand each frame instead of being
    /// simulated.
    /// </summary>
    internal static class Particles
    {
        private const float Lifetime = 100000f;   // effectively immortal; we lay out our own positions

        /// <summary>
        /// Clone the card's own death-particle prefab so the particles match the game's own rendering.
        /// </summary>
        internal static ParticleSystem Create(PlayableCard card, Texture2D texture, float size, int max)
        {
            // Create returns null if the card's animator is not a PaperCardAnimationController or
            // has no death-particle prefab, so callers must handle null.
            PaperCardAnimationController anim = card.Anim as PaperCardAnimationController;
            GameObject prefab = anim != null ? deathParticles.GetValue(anim) as GameObject : null;
            if (prefab == null)
                return null;

            GameObject obj = Object.Instantiate(prefab);
            ParticleSystem system = obj.GetComponent<ParticleSystem>();
            // The clone is destroyed when it has no ParticleSystem, so a failed create leaves no
            // stray object behind.
            if (system == null)
            {
                Object.Destroy(obj);
                return null;
            }

            // Parenting to the card makes the clone follow the card and be destroyed with it.
            obj.transform.SetParent(card.transform, false);
            obj.transform.localScale = Vector3.one;

            // Clears anything the prefab started emitting, so only particles that Hold emits
            // exist.
            system.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            ParticleSystem.MainModule main = system.main;
            main.loop = false;
            main.playOnAwake = false;
            // World space means the positions Hold writes are world coordinates, so callers pass
            // world positions.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.scalingMode = ParticleSystemScalingMode.Hierarchy;   // size/positions follow the card's own scale
            main.maxParticles = max;
            main.gravityModifier = 0f;
            main.startSpeed = 0f;
            main.startLifetime = Lifetime;
            main.startSize = size;
            main.startColor = Color.white;

            // Emission is off, so the only particles are the ones Hold emits explicitly and the
            // count stays exact.
            ParticleSystem.EmissionModule emission = system.emission; emission.enabled = false;
            ParticleSystem.ShapeModule shape = system.shape; shape.enabled = false;
            ParticleSystem.VelocityOverLifetimeModule velocity = system.velocityOverLifetime; velocity.enabled = false;
            ParticleSystem.ForceOverLifetimeModule force = system.forceOverLifetime; force.enabled = false;
            ParticleSystem.ColorOverLifetimeModule color = system.colorOverLifetime; color.enabled = false;
            ParticleSystem.SizeOverLifetimeModule sizeOver = system.sizeOverLifetime; sizeOver.enabled = false;
            ParticleSystem.RotationOverLifetimeModule rotation = system.rotationOverLifetime; rotation.enabled = false;
            ParticleSystem.NoiseModule noise = system.noise; noise.enabled = false;
            ParticleSystem.LimitVelocityOverLifetimeModule limit = system.limitVelocityOverLifetime; limit.enabled = false;

            ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer>();
            // The material is duplicated so setting the texture does not change the prefab's
            // shared material.
            renderer.material = new Material(renderer.material) { mainTexture = texture };
            renderer.renderMode = ParticleSystemRenderMode.Billboard;
            renderer.minParticleSize = 0f;
            renderer.maxParticleSize = 1f;

            obj.SetActive(true);
            system.Play();
            return system;
        }

        /// <summary>
        /// Maintain exactly `count` un-expiring particles at the given local positions, each optionally with its
        /// own size. Missing particles are emitted.
        /// </summary>
        internal static void Hold(ParticleSystem system, ParticleSystem.Particle[] buffer, int count, float size, System.Func<int, Vector3> position, System.Func<int, float> scale = null)
        {
            // Missing particles are emitted at the system's origin and moved into place below in
            // the same call.
            while (system.particleCount < count)
                system.Emit(new ParticleSystem.EmitParams
                {
                    startLifetime = Lifetime,
                    startSize = size,
                    startColor = Color.white,
                    velocity = Vector3.zero,
                    position = system.transform.position
                }, 1);

            // GetParticles copies no more than buffer.Length, so the buffer must hold at least
            // `count` particles.
            int n = Mathf.Min(system.GetParticles(buffer), count);
            for (int i = 0; i < n; i++)
            {
                buffer[i].position = position(i);
                buffer[i].velocity = Vector3.zero;
                // The lifetime is refreshed on every call so held particles never expire.
                buffer[i].remainingLifetime = Lifetime;
                if (scale != null)
                    buffer[i].startSize = scale(i);
            }

            // SetParticles keeps only the first n, so particles beyond a lowered count are
            // removed.
            system.SetParticles(buffer, n);
        }

        private static readonly System.Reflection.FieldInfo deathParticles =
            HarmonyLib.AccessTools.Field(typeof(PaperCardAnimationController), "deathParticles");
    }
}
