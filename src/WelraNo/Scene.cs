using System;
using DG.Tweening;
using UnityEngine;

namespace WelraNo
{
    /// <summary>
    /// Screen fades, drawn by SceneScript's full-screen overlay in fadeColor.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Turns the overlay on and blends its colour from one colour to another over time seconds,
        /// then calls onFinished. A fade to a clear colour turns the overlay off at the end.
        /// </summary>
        public static void Fade(float time, Color from, Color to, Action onFinished)
        {
            if (!UnityEngine.Object.FindObjectOfType<SceneScript>()) new GameObject("SceneScript").AddComponent<SceneScript>();

            SceneScript.fade = true;
            SceneScript.fadeColor = from;
            DOTween.To(() => SceneScript.fadeColor, c => SceneScript.fadeColor = c, to, time).OnComplete(() =>
            {
                SceneScript.fade = to.a > 0;
                onFinished();
            });
        }

        /// <summary>
        /// From color to clear.
        /// </summary>
        public static void FadeIn(float time, Color color, Action onFinished)
        {
            Fade(time, color, new Color(color.r, color.g, color.b, 0), onFinished);
        }

        /// <summary>
        /// From clear to color.
        /// </summary>
        public static void FadeOut(float time, Color color, Action onFinished)
        {
            Fade(time, new Color(color.r, color.g, color.b, 0), color, onFinished);
        }
    }
}
