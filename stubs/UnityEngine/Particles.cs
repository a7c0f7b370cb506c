// Stand-in for UnityEngine's ParticleSystem and legacy Animation/AnimationClip. There is no simulation:
// a particle system keeps its settings, its playing state and how many particles it has emitted (none
// die, at most maxParticles); an animation keeps the clip it was asked to play, which plays until
// another one is.
using System;

namespace UnityEngine
{
    /// <summary>What draws a component; it keeps its material.</summary>
    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; } = new Material();
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] MinMaxCurve m_VelocityX;
        [SerializeField] MinMaxCurve m_VelocityY;
        [SerializeField] MinMaxCurve m_VelocityZ;
        int count;

        public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
        public int maxParticles
        {
            get { return m_MaxParticles; }
            set { m_MaxParticles = Math.Max(0, value); count = Math.Min(count, m_MaxParticles); }
        }
        public bool isPlaying { get; private set; }
        /// <summary>Particles alive: all those emitted, at most maxParticles.</summary>
        public int particleCount { get { return count; } }
        /// <summary>The velocity settings; setting a member of the module sets this system's value.</summary>
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        public void Emit(int count) { this.count = Math.Min(m_MaxParticles, this.count + Math.Max(0, count)); }
        public void Play() { isPlaying = true; }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve x { get { return system.m_VelocityX; } set { system.m_VelocityX = value; } }
            public MinMaxCurve y { get { return system.m_VelocityY; } set { system.m_VelocityY = value; } }
            public MinMaxCurve z { get { return system.m_VelocityZ; } set { system.m_VelocityZ = value; } }
        }

        /// <summary>A value over a particle's life; here always a constant.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float m_Constant;
            public MinMaxCurve(float constant) { m_Constant = constant; }
            public float constant { get { return m_Constant; } set { m_Constant = value; } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public class AnimationClip : Object { }

    public class Animation : Behaviour
    {
        string playing;

        public bool isPlaying { get { return playing != null; } }
        /// <summary>Plays the clip of that name until another is played.</summary>
        public bool Play(string animation) { playing = animation; return true; }
        public bool IsPlaying(string name) { return playing != null && playing == name; }
    }
}
