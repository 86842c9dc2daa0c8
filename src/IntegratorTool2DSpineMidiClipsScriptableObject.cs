/*
 * Unity asset holding a list of Spine event names and audio paths, each paired with a MIDI text
 * asset.
 */
using UnityEngine;
using System.Collections.Generic;

public class IntegratorTool2DSpineMidiClipsScriptableObject : ScriptableObject
{
    public List<Clip> clips = new List<Clip>();

    /// <summary>
    /// Unity saves the list's entries only because Clip is serializable.
    /// </summary>
    [System.Serializable]
    public class Clip
    {
        public string spineEventName;
        public string spineAudioPath;
        public TextAsset midi;
    }
}
