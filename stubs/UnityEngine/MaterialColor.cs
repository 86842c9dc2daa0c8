// Stand-in for the engine's Material.GetColor(id): gives back the colour set under that property id (black
// until one is set); DOTween's Material.DOColor reads its start value through it.
namespace UnityEngine
{
    public partial class Material
    {
        public Color GetColor(int nameID)
        {
            return properties.TryGetValue(nameID, out object c) ? (Color)c : new Color(0f, 0f, 0f, 0f);
        }
    }
}
