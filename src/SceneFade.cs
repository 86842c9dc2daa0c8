/*
 * Starts a one-shot scene fade in or out through Scene using the inspector's color and duration.
 */
using UnityEngine;
using WelraNo;

public class SceneFade : MonoBehaviour {

    public enum FadeEnum {
        In,
        Out
    }

    public Color transitionColor = Color.white;
    public float fadeTime = 0.3f;
    public FadeEnum fadeEnum;

    void Start() {
        switch (fadeEnum) {
            case FadeEnum.In:
                // The completion callback destroys only this component, leaving its GameObject in
                // place.
                Scene.FadeIn(fadeTime, transitionColor, () => {
                    Destroy(this);
                });
                break;
            case FadeEnum.Out:
                Scene.FadeOut(fadeTime, transitionColor, () => {
                    Destroy(this);
                });
                break;
        }
    }
}
