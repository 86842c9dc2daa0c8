/*
 * Keeps one instance alive across scene loads that, while the static fade flag is true, draws a
 * full-screen overlay tinted by fadeColor over other GUI.
 */
using UnityEngine;
using WelraNo;

public class SceneScript : MonoBehaviour {

    public static bool fade = false;
    public static Color fadeColor = Color.black;

    static SceneScript singleton;
    static Texture2D fadeTexture;

    public static float loadingTreshold = 0.8f;

    void OnDestroy() {
        if (singleton == this) singleton = null;
    }

    void Awake() {

        // make it singleton
        if (singleton) {
            // Later copies, such as from reloading this scene, remove themselves.
            DestroyImmediate(gameObject);
            return;
        } else {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        // make it ready to fade to any color
        fadeTexture = new Texture2D(1, 1);
        // A white pixel lets GUI.color alone decide the overlay's tint.
        fadeTexture.SetPixel(0, 0, Color.white);
        fadeTexture.Apply();
    }

    void OnGUI() {

        if (fade) {
            GUI.depth = -9990;
            GUI.color = fadeColor;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
        }
    }
}
