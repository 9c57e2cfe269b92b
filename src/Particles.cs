/*
 * Makes particle sprites that stay still on a card by cloning the death-particle object of the
 * card's paper animation controller. Create turns the clone into a non-looping, non-emitting
 * system whose particles neither move nor expire in practice. It gives the clone its own material
 * carrying the given texture and starts it. Create returns null when the card has no paper
 * controller, no death particles or no ParticleSystem. Hold takes that system and a buffer owned
 * by the caller. On each call it tops the system up to count particles and rewrites their
 * position, velocity, lifetime and optional size.
 */
using System;
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using UnityEngine;

namespace FTN
{
    // Particle bursts built on the particle effect a card already uses when it dies.
    internal static class Particles
    {
        /// <summary>
        /// Long enough that particles do not die between calls. Hold also resets remainingLifetime
        /// each time it runs.
        /// </summary>
        private const float Lifetime = 100000f;

        /// <summary>
        /// The controller keeps its death effect in a private field, which is read by reflection.
        /// </summary>
        private static readonly FieldInfo deathParticles = AccessTools.Field(typeof(PaperCardAnimationController), "deathParticles");

        internal static ParticleSystem Create(PlayableCard card, Texture2D texture, float size, int max)
        {
            PaperCardAnimationController paper = card.Anim as PaperCardAnimationController;
            GameObject death = paper != null ? deathParticles.GetValue(paper) as GameObject : null;
            if (death == null) return null;

            // Works on a copy, so changing its settings leaves the card's own death effect
            // untouched.
            GameObject holder = UnityEngine.Object.Instantiate(death);
            ParticleSystem system = holder.GetComponent<ParticleSystem>();
            if (system == null) { UnityEngine.Object.Destroy(holder); return null; }

            // Parented without keeping its world position, and with its scale reset, so it sits at
            // the card's origin and scales with the card through the Hierarchy scaling mode set
            // below.
            holder.transform.SetParent(card.transform, false);
            holder.transform.localScale = Vector3.one;

            // Clears any particles the clone carried over before its settings are changed.
            system.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            ParticleSystem.MainModule main = system.main;
            main.loop = false;
            main.playOnAwake = false;
            // World space keeps particles where Hold puts them when the card moves, and treats the
            // positions Hold writes as world coordinates.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.scalingMode = ParticleSystemScalingMode.Hierarchy;
            // Caps how many particles Hold can keep alive. A larger count leaves a shortfall,
            // because Emit cannot go past this cap.
            main.maxParticles = max;
            main.gravityModifier = 0f;
            main.startSpeed = 0f;
            main.startLifetime = Lifetime;
            main.startSize = size;
            main.startColor = Color.white;

            // Everything that would carry the particles off again is left switched off.
            ParticleSystem.EmissionModule emission = system.emission; emission.enabled = false;
            ParticleSystem.ShapeModule shape = system.shape; shape.enabled = false;
            ParticleSystem.VelocityOverLifetimeModule velocity = system.velocityOverLifetime; velocity.enabled = false;
            ParticleSystem.ForceOverLifetimeModule force = system.forceOverLifetime; force.enabled = false;
            ParticleSystem.ColorOverLifetimeModule color = system.colorOverLifetime; color.enabled = false;
            ParticleSystem.SizeOverLifetimeModule sizeOver = system.sizeOverLifetime; sizeOver.enabled = false;
            ParticleSystem.RotationOverLifetimeModule rotation = system.rotationOverLifetime; rotation.enabled = false;
            ParticleSystem.NoiseModule noise = system.noise; noise.enabled = false;
            ParticleSystem.LimitVelocityOverLifetimeModule drag = system.limitVelocityOverLifetime; drag.enabled = false;

            ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer>();
            // A new Material, so setting the texture does not change the material shared by other
            // cards' death effects.
            renderer.material = new Material(renderer.material) { mainTexture = texture };
            renderer.renderMode = ParticleSystemRenderMode.Billboard;
            renderer.minParticleSize = 0f;
            // Particle sizes are fractions of the viewport, so 1 caps a sprite at full screen
            // size.
            renderer.maxParticleSize = 1f;

            holder.SetActive(true);
            system.Play();
            return system;
        }

        // Holds the given live particles, one per position, against death. Existing particles are left alone;
        // the shortfall is emitted and immediately brought to the right state.
        internal static void Hold(ParticleSystem system, ParticleSystem.Particle[] buffer, int count, float size,
            Func<int, Vector3> position, Func<int, float> scale = null)
        {
            // Emits one particle per pass until the live count reaches count. The bound on i ends
            // the loop after count passes even when the cap stops the system from growing. For
            // example, with 3 alive and a count of 5, it emits twice.
            for (int i = 0; system.particleCount < count && i < count; i++)
            {
                ParticleSystem.EmitParams emit = new ParticleSystem.EmitParams();
                emit.startLifetime = Lifetime;
                emit.startSize = size;
                emit.startColor = Color.white;
                emit.velocity = Vector3.zero;
                // A placeholder spawn point. The real position is written in the loop below.
                emit.position = system.transform.position;
                system.Emit(emit, 1);
            }

            // GetParticles fills the buffer from the front and can read no more than the buffer
            // holds.
            int written = Mathf.Min(system.GetParticles(buffer), count);
            for (int i = 0; i < written; i++)
            {
                // position and scale receive the particle index, from 0 to written - 1.
                buffer[i].position = position(i);
                buffer[i].velocity = Vector3.zero;
                buffer[i].remainingLifetime = Lifetime;
                if (scale != null) buffer[i].startSize = scale(i);
            }
            // Passing written makes these the only particles, so any alive beyond count are
            // discarded.
            system.SetParticles(buffer, written);
        }
    }
}
