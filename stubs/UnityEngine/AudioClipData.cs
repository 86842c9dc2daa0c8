// Stand-in for the engine's AudioClip.UnloadAudioData: the stand-in's clips hold no sample data, so there is nothing to free.
namespace UnityEngine
{
    public static class AudioClipData
    {
        public static bool UnloadAudioData(this AudioClip clip) { return true; }
    }
}
