using System;

public static partial class SceneSettings {
    /// <summary>
    /// A scene of the flow graph: its asset path, an optional proxy name for a second use of the
    /// same scene, and the id exits point at.
    /// </summary>
    [Serializable]
    public class SceneItem {
        public string sceneAssetPath = "";
        public string sceneProxyName = "";
        public string internalGUID = Guid.NewGuid().ToString();
    }
}
