// Stand-in for the engine's GUI Event (UnityEngine): the Control modifier and whether the event is the mouse's.
namespace UnityEngine
{
    public partial class Event
    {
        public bool control;

        public bool isMouse
        {
            get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; }
        }
    }
}
