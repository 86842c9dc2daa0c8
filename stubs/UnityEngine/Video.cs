// Stand-in for the engine's UnityEngine.Video: VideoPlayer and VideoClip. Nothing is decoded or shown: the player
// keeps its source and settings and counts the frame it stands on.
namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public string url = "";
        public VideoClip clip;
        public bool waitForFirstFrame = true;

        // -1 before the first frame and after Stop.
        public long frame { get; private set; } = -1;

        public void StepForward() { frame++; }
        public void Stop() { frame = -1; }
    }
}
