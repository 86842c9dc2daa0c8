using UnityEngine;

namespace WelraNo.Extensions
{
    /// <summary>
    /// Moves a spawned object and everything under it onto another layer.
    /// </summary>
    public static class GameObjectExtensions
    {
        public static void ChangeLayersRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform) child.gameObject.ChangeLayersRecursively(layer);
        }
    }
}
