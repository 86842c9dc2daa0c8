/*
 * Draws an on-screen box or button around each instance's renderers and lets one instance at a
 * time be chosen as the selected one, either by clicking its button or by pressing Tab to step
 * through the shared instance list. The selected instance draws three IMGUI windows showing
 * per-track animation progress and names, plus the names of received Spine events, split by
 * whether they carry an audio path. The Spine handlers subscribed in Start fill the per-track
 * records and event lists. The static selected field and the static window rectangles are shared
 * by all instances, so window positions carry over when the selection changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelraNo;
using WelraNo.Extensions;
using WelraNo.Spine;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SpineBoundingBox : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; only the instance equal to this draws the windows and a box
    /// instead of a button, and null means no instance reacts to Tab.
    /// </summary>
    private static SpineBoundingBox selected;
    private static bool _guiInitialized;
    
    public string messageTo = "Northwind";
    public string messageFrom = "";
    public int minWidth = 50;

    public float charTime = 0.1f;
    public string soundName = "Click";

    public bool includeChildren = true;

    string tab = "\t";
    
    private ISkeletonAnimation iSkeletonAnimation;
    private IAnimationStateComponent iAnimationState;
    private ISkeletonComponent iSkeletonComponent;

    /// <summary>
    /// One record per Spine track index, so the handlers below only fit track indices 0 to 7;
    /// UpdateWindows also scans exactly these eight.
    /// </summary>
    private List<AnimationTrack> tracks = new List<AnimationTrack>
    {
        new(),new(),new(),new(),new(),new(),new(),new()
    };
    
    private List<string> events = new List<string>();
    private List<string> audioEvents = new List<string>();
    private List<GameObject> meshes = new List<GameObject>();

    class AnimationTrack
    {
        /// <summary>
        /// Fraction of the animation played, e.g. AnimationStart 0, AnimationEnd 2, TrackTime 0.5
        /// gives 0.25; a finished non-looping entry reports 1 and an empty record reports 0.
        /// </summary>
        public float progress
        {
            get
            {
                if (trackEntry != null)
                {
                    if (trackEntry.IsComplete && !trackEntry.Loop)
                    {
                        return 1f;
                    }

                    return (trackEntry.TrackTime - trackEntry.AnimationStart) / (trackEntry.AnimationEnd - trackEntry.AnimationStart);
                }

                return 0f;
            }
        }
        public TrackEntry trackEntry;
        public string start = "";
        public string complete = "";
        public string end = "";
    }

    private void DoAnimationsWindow(int windowID)
    {
        GUILayout.Label("Track".PadRight(10) + "Start".PadRight(30) + "Complete".PadRight(30) + "End".PadRight(30));

        for (int i = 0; i < tracks.Count; i++)
        {
            // Bar width follows progress across the window, e.g. width 500 and progress 0.5 gives
            // 0.5 * 490 = 245; the 20 minimum keeps a bar visible at progress 0.
            float w = Mathf.Clamp(tracks[i].progress * (animationsRect.width - 10), 20, float.MaxValue);
            // Rows start at y 40, below the header label, and step down 20 pixels per track.
            Rect r = new Rect(5, 40 + 20 * i, w, 20);
            GUI.Box(r, "");
            r.x = 10;
            r.width = animationsRect.width - 20;
            GUI.Label(r, (i + " : ").PadRight(10) + tracks[i].start.PadRight(30) + tracks[i].complete.PadRight(30) + tracks[i].end.PadRight(30));
        }

        // Only the top 20-pixel strip of the window acts as the drag handle.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
    }
    
    void DoEventsWindow(int windowID)
    {
        // Events are stored newest first, so the latest appears at the top.
        events.ForEach(e => { GUILayout.Label(e); });
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
    }
    
    void DoAudioEventsWindow(int windowID)
    {
        audioEvents.ForEach(e => { GUILayout.Label(e); });
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
    }

    private static Rect animationsRect = new Rect(20, 20, 500, 210); // Your Window size
    private static Rect eventsRect = new Rect(20, 20, 250, 300); // Your Window size
    private static Rect audioEventsRect = new Rect(20, 20, 250, 300); // Your Window size

    private static List<SpineBoundingBox> instances = new List<SpineBoundingBox>();

    private void Awake()
    {
        // Registers in the static list that Tab cycles through.
        instances.Add(this);
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
    }

    private void OnDisable()
    {
        instances.Remove(this);
    }

    private void OnDestroy()
    {
        instances.Remove(this);
    }

    IEnumerator Start()
    {
        // Hands the track and event handlers to SubscribeEvents and waits on its result before
        // collecting renderers.
        yield return iAnimationState.SubscribeEvents(HandleStart, HandleEvent, HandleComplete, HandleEnd);

        if (gameObject.GetComponent<Renderer>() != null)
        {
            meshes.Add(gameObject);
        }

        if (includeChildren)
        {
            // The object whose screen bounds are drawn is built from these renderers, so children
            // without a Renderer add nothing.
            Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer meshRenderer in renderers)
            {
                meshes.Add(meshRenderer.gameObject);
            }
        }
    }

    void HandleEnd(TrackEntry trackEntry)
    {
        // Records only the latest name per track, overwriting the previous one.
        tracks[trackEntry.TrackIndex].end = trackEntry.Animation.Name;
    }

    void HandleComplete(TrackEntry trackEntry)
    {
        tracks[trackEntry.TrackIndex].complete = trackEntry.Animation.Name;
    }

    void HandleStart(TrackEntry trackEntry)
    {
        var animationTrack = tracks[trackEntry.TrackIndex];

        // Keeping the entry lets the progress bar follow this animation live.
        animationTrack.trackEntry = trackEntry;
        animationTrack.start = trackEntry.Animation.Name;
    }

    void HandleEvent(TrackEntry trackEntry, Spine.Event e)
    {
        // Events whose data has an audio path go to the Audio Events window, all others to Events.
        if (string.IsNullOrEmpty(e.Data.AudioPath))
        {
            events.Insert(0,e.Data.Name);
        }
        else
        {
            audioEvents.Insert(0,e.Data.Name);
        }
    }

    void Update()
    {
        // Only the selected instance listens for Tab, so one keypress moves the selection once
        // rather than once per instance.
        if (this == selected)
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Wraps around, e.g. with 3 instances and the selected one at index 2, the next
                // index 3 resets to 0.
                int i = instances.IndexOf(selected);
                i++;
                if (i >= instances.Count)
                {
                    i = 0;
                }

                // Stored on this instance, so this instance's LateUpdate applies it and refreshes
                // the new selection's windows.
                pendingSelection = instances[i];
            }
        }
    }

    private SpineBoundingBox pendingSelection;
    
    /// <summary>
    /// Applies a Tab selection after every Update has run this frame, then reloads the newly
    /// selected instance's track records.
    /// </summary>
    void LateUpdate()
    {
        // Unity object truthiness: a destroyed pending instance counts as none.
        if (pendingSelection)
        {
            selected = pendingSelection;
            pendingSelection = null;
            
            selected.UpdateWindows();
        }
    }

    void OnGUI()
    {
        if (this == selected)
        {
            // Fixed window IDs 0 to 2 are used, which works because only one instance draws them
            // at a time.
            animationsRect = GUI.Window(0, animationsRect, DoAnimationsWindow, selected.gameObject.name);
            eventsRect = GUI.Window(1, eventsRect, DoEventsWindow, "Events");
            audioEventsRect = GUI.Window(2, audioEventsRect, DoAudioEventsWindow, "Audio Events");
        }
        
        // Every instance draws its box each GUI pass, selected or not, so all of them stay
        // clickable.
        DrawElementBoxAround(meshes, minWidth, messageFrom);
    }

    public void DrawElementBoxAround(GameObject target, int minWidth, string message)
    {
        List<GameObject> targets = new List<GameObject> {target};
        DrawElementBoxAround(targets, minWidth, message);
    }

    /// <summary>
    /// Reads the tracks currently playing so the window also shows entries started before this
    /// instance's handlers saw them; empty tracks keep their earlier record.
    /// </summary>
    void UpdateWindows()
    {
        for (int i = 0; i < tracks.Count; i++)
        {
            TrackEntry trackEntry = iAnimationState.AnimationState.GetCurrent(i);

            if (trackEntry != null)
            {
                tracks[i].trackEntry = trackEntry;
                tracks[i].start = trackEntry.Animation.Name;
            }
        }
    }
    
    public void DrawElementBoxAround(List<GameObject> targets, int minWidth, string message)
    {
        if (targets.Count > 0)
        {
            // Each target is expected to carry a Renderer; the first one's bounds seed the union
            // that the rest are merged into.
            Bounds b = targets[0].GetComponent<Renderer>().bounds;

            if (targets.Count > 1)
            {
                for (int i = 1; i < targets.Count; i++)
                {
                    b.Encapsulate(targets[i].GetComponent<Renderer>().bounds);
                }
            }

            Rect position = BoundsToRect(b);
            // Screen space has y growing upward while IMGUI has it growing downward, e.g.
            // Screen.height 1080 and yMax 300 gives a GUI top of 780.
            position.y = Screen.height - position.yMax;

            // Widens small boxes symmetrically, e.g. width 30 and minWidth 50 gives d 20, so x
            // moves left by 10 and the box stays centred.
            if (position.width < minWidth)
            {
                var d = minWidth - position.width;
                position.x -= d * 0.5f;
                position.width += d;
            }

            if (this == selected)
            {
                GUI.backgroundColor = Color.blue.A(0.35f);
                GUI.Box(position, message);
            }
            else
            {
                GUI.backgroundColor = Color.white.A(0.1f);
                // Clicking an unselected box makes it the selected one straight away, inside
                // OnGUI, without going through pendingSelection.
                if (GUI.Button(position, message))
                {
                    selected = this;
                    UpdateWindows();
                }
            }
        }
    }

    /// <summary>
    /// Unlike the drawing method, targets without a Renderer are skipped; an empty list returns a
    /// fixed 1 by 1 rectangle, and if no target has a Renderer the zero-size bounds at the world
    /// origin are used.
    /// </summary>
    public Rect BoundsToRect(List<GameObject> targets, int minWidth)
    {
        if (targets.Count > 0)
        {
            Bounds b = new Bounds(Vector3.zero, Vector3.zero);

            bool started = false;

            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].GetComponent<Renderer>())
                {
                    if (!started)
                    {
                        b = targets[i].GetComponent<Renderer>().bounds;
                        started = true;
                    }
                    else
                    {
                        b.Encapsulate(targets[i].GetComponent<Renderer>().bounds);
                    }
                }
            }

            Rect position = BoundsToRect(b);
            position.y = Screen.height - position.yMax;

            if (position.width < minWidth)
            {
                var d = minWidth - position.width;
                position.x -= d * 0.5f;
                position.width += d;
            }

            return position;
        }

        return new Rect(1, 1, 1, 1);
    }

    /// <summary>
    /// Projects the eight corners of the box through Camera.main, takes their screen-space extremes
    /// and truncates them to whole pixels, with y still measured from the bottom of the screen.
    /// </summary>
    public Rect BoundsToRect(Bounds p_bounds)
    {
        // Get mesh origin and farthest extent (this works best with simple convex meshes)   
        Vector3 origin = p_bounds.min;
        Vector3 extent = p_bounds.max;
        // Create axis aligned bounding box, back bottom left and front top right.   
        Vector3[] vertices = new Vector3[8];
        vertices[0] = new Vector3(origin.x, origin.y, origin.z);
        vertices[1] = new Vector3(origin.x, origin.y, extent.z);
        vertices[2] = new Vector3(origin.x, extent.y, origin.z);
        vertices[3] = new Vector3(origin.x, extent.y, extent.z);
        vertices[4] = new Vector3(extent.x, origin.y, origin.z);
        vertices[5] = new Vector3(extent.x, origin.y, extent.z);
        vertices[6] = new Vector3(extent.x, extent.y, origin.z);
        vertices[7] = new Vector3(extent.x, extent.y, extent.z);
        // Get screen space bounds.   
        Vector2[] vertices2d = new Vector2[8];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices2d[i] = Camera.main.WorldToScreenPoint(vertices[i]);
        }

        // Calculate min max positions.   
        var min_x = Mathf.Infinity;
        var min_y = Mathf.Infinity;
        var max_x = Mathf.NegativeInfinity;
        var max_y = Mathf.NegativeInfinity;
        foreach (var vertex in vertices2d)
        {
            // The Infinity sentinel marks the first vertex, which seeds all four extremes; after
            // that a value above the max cannot also be below the min, so else-if is enough.
            if (min_x == Mathf.Infinity)
            {
                min_x = vertex.x;
                min_y = vertex.y;
                max_x = vertex.x;
                max_y = vertex.y;
            }
            else
            {
                if (vertex.x > max_x)
                    max_x = vertex.x;
                else if (vertex.x < min_x)
                    min_x = vertex.x;

                if (vertex.y > max_y)
                    max_y = vertex.y;
                else if (vertex.y < min_y)
                    min_y = vertex.y;
            }
        }

        return new Rect((int)min_x, (int)min_y, (int)(max_x - min_x), (int)(max_y - min_y));
    }
}
