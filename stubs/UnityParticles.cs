// Stand-in for Unity's particle system (engine stand-in: holds the particles it is given; nothing moves or is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps emitted particles in a list capped by main.maxParticles. Unlike Unity, the particles
    /// never age, move or render, so each one stays until Stop, Clear or SetParticles removes or
    /// replaces it.
    /// </summary>
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemRenderMode { Billboard, Mesh }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public float minParticleSize, maxParticleSize = 1f;
    }

    public class ParticleSystem : Component
    {
        public class Module { public bool enabled = true; }
        public class MainModule : Module
        {
            public bool loop, playOnAwake;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode;
            public int maxParticles = 1000;
            public float gravityModifier, startSpeed, startLifetime, startSize;
            public Color startColor;
        }
        public class EmissionModule : Module { }
        public class ShapeModule : Module { }
        public class VelocityOverLifetimeModule : Module { }
        public class ForceOverLifetimeModule : Module { }
        public class ColorOverLifetimeModule : Module { }
        public class SizeOverLifetimeModule : Module { }
        public class RotationOverLifetimeModule : Module { }
        public class NoiseModule : Module { }
        public class LimitVelocityOverLifetimeModule : Module { }

        public struct Particle
        {
            public Vector3 position, velocity;
            public float remainingLifetime, startLifetime, startSize;
            public Color32 startColor;
        }
        public struct EmitParams
        {
            public Vector3 position, velocity;
            public float startLifetime, startSize;
            public Color32 startColor;
        }

        public MainModule main = new MainModule();
        public EmissionModule emission = new EmissionModule();
        public ShapeModule shape = new ShapeModule();
        public VelocityOverLifetimeModule velocityOverLifetime = new VelocityOverLifetimeModule();
        public ForceOverLifetimeModule forceOverLifetime = new ForceOverLifetimeModule();
        public ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();
        public SizeOverLifetimeModule sizeOverLifetime = new SizeOverLifetimeModule();
        public RotationOverLifetimeModule rotationOverLifetime = new RotationOverLifetimeModule();
        public NoiseModule noise = new NoiseModule();
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime = new LimitVelocityOverLifetimeModule();
        List<Particle> particles = new List<Particle>();
        public bool isPlaying { get; private set; }
        public int particleCount => particles.Count;

        public void Play() => isPlaying = true;
        public void Clear() => particles.Clear();
        /// <summary>
        /// withChildren is ignored here, whereas Unity also stops child systems when it is true.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior)
        {
            isPlaying = false;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) particles.Clear();
        }
        public void Emit(EmitParams p, int count)
        {
            for (int i = 0; i < count && particles.Count < main.maxParticles; i++)
                particles.Add(new Particle { position = p.position, velocity = p.velocity, remainingLifetime = p.startLifetime, startLifetime = p.startLifetime, startSize = p.startSize, startColor = p.startColor });
        }
        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, n);
            return n;
        }
        public void SetParticles(Particle[] buffer, int size) => particles = new List<Particle>(buffer[..Math.Min(size, buffer.Length)]);
        /// <summary>
        /// A clone keeps only maxParticles of the main module and resets the other main settings to
        /// their defaults, whereas Unity's Instantiate copies every module setting.
        /// </summary>
        internal override object Clone() { var c = (ParticleSystem)MemberwiseClone(); c.particles = new List<Particle>(particles); c.main = new MainModule { maxParticles = main.maxParticles }; return c; }
    }
}
