using System;

public static partial class SceneSettings {
    /// <summary>
    /// An exit of a scene: the internalGUID of the scene it leads to, empty when unlinked.
    /// </summary>
    [Serializable]
    public class SceneReferenceItem {
        public string internalGUID = "";
    }
}
