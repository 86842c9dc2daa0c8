// Stand-in for the engine's ParticleSystem with the main and colour-over-lifetime modules, MinMaxGradient and
// Gradient. Nothing is emitted or drawn: a system "plays" for its main.duration in game time (for ever when
// main.loop), from Play or, with main.playOnAwake, from when it is made and each time its object is enabled
// again (World.Activate), until Stop.
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct MinMaxGradient
    {
        public Color color;
        public Gradient gradient;

        public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient { color = color }; }
        public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient { gradient = gradient }; }
    }

    public class ParticleSystem : Component
    {
        private Color startColorValue = Color.white;
        private MinMaxGradient lifetimeColor = new Gradient();
        private bool lifetimeColorEnabled;
        private float durationValue = 5f;
        private bool loopValue;
        private bool playOnAwakeValue = true;
        // Not copied by Instantiate: a copy starts afresh when it is made.
        [System.NonSerialized] private bool played, stopped;
        [System.NonSerialized] private float startTime = Time.time;

        public struct MainModule
        {
            internal ParticleSystem ps;

            /// <summary>
            /// Only the color field is stored, so a gradient assigned here is lost and leaves a
            /// clear start color, unlike the engine, which keeps the whole MinMaxGradient.
            /// </summary>
            public MinMaxGradient startColor { get { return ps.startColorValue; } set { ps.startColorValue = value.color; } }
            public float duration { get { return ps.durationValue; } set { ps.durationValue = value; } }
            public bool loop { get { return ps.loopValue; } set { ps.loopValue = value; } }
            public bool playOnAwake { get { return ps.playOnAwakeValue; } set { ps.playOnAwakeValue = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem ps;

            public bool enabled { get { return ps.lifetimeColorEnabled; } set { ps.lifetimeColorEnabled = value; } }
            public MinMaxGradient color { get { return ps.lifetimeColor; } set { ps.lifetimeColor = value; } }
        }

        public MainModule main { get { return new MainModule { ps = this }; } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { ps = this }; } }

        public bool isPlaying
        {
            get { return !stopped && (played || playOnAwakeValue) && (loopValue || Time.time - startTime < durationValue); }
        }

        /// <summary>
        /// Starts only this system; the engine's Play() also plays child systems.
        /// </summary>
        public void Play()
        {
            played = true;
            stopped = false;
            startTime = Time.time;
        }

        /// <summary>
        /// Stops only this system; the engine's Stop() also stops child systems.
        /// </summary>
        public void Stop() { stopped = true; }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            if (!withChildren) return isPlaying;
            foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps.isPlaying) return true;
            return false;
        }
    }
}
