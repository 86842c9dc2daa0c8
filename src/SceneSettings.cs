using UnityEngine.SceneManagement;

/// <summary>
/// How a scene to go to is named; LoadScene goes there. Undefined loads nothing.
/// </summary>
public static partial class SceneSettings {
    public enum LoadEnum {
        Undefined,
        Name
    }

    public static void LoadScene ( LoadEnum loadEnum, string value ) {
        if ( loadEnum == LoadEnum.Name ) SceneManager.LoadScene ( value );
    }
}
