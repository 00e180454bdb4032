// Stand-in for Unity's engine (not rebuilt here): ParticleSystem, a plain holder of its settings since nothing is drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private int mMaxParticles = 1000;
        private Vector3 mShapeScale = Vector3.one;
        private float mSimulatedTime;
        private bool mPlaying;

        /// <summary>As in Unity, the modules are structs that write through to their system.</summary>
        public struct MainModule
        {
            internal ParticleSystem mSystem;

            public int maxParticles
            {
                get { return mSystem.mMaxParticles; }
                set { mSystem.mMaxParticles = value; }
            }
        }

        public struct ShapeModule
        {
            internal ParticleSystem mSystem;

            public Vector3 scale
            {
                get { return mSystem.mShapeScale; }
                set { mSystem.mShapeScale = value; }
            }
        }

        public MainModule main { get { return new MainModule { mSystem = this }; } }
        public ShapeModule shape { get { return new ShapeModule { mSystem = this }; } }
        public bool isPlaying { get { return mPlaying; } }

        public void Simulate(float t)
        {
            mSimulatedTime += t;
        }

        public void Play()
        {
            mPlaying = true;
        }
    }
}
