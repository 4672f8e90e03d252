// Stand-in for Unity's ParticleSystem: main/emission modules that write through to the system (no particles).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private MinMaxGradient startColor = new MinMaxGradient(Color.white);
        private bool emissionEnabled = true;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// Play does nothing in this stub, while Unity starts the system emitting and simulating
        /// particles.
        /// </summary>
        public void Play()
        {
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emissionEnabled;
                set => system.emissionEnabled = value;
            }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }
        }
    }
}
