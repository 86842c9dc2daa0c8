using UnityEngine;

using WelraNo.Extensions;

/// <summary>
/// Recolors every particle system on this object and its children toward a given color.
/// </summary>
public class TFEGPParticleUtilities : MonoBehaviour
{
	public void ChangeParticlesColor(Color color)
	{
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

		for (int i = 0; i < particles.Length; i++)
		{
			
			float h, s, v;
			Color.RGBToHSV(color, out h, out s, out v);

			var main = particles[i].main;
			float startH, startS, startV;
			Color.RGBToHSV(main.startColor.color, out startH, out startS, out startV);
			// Only the hue is taken here, so each start color keeps its own saturation and
			// brightness. An enabled color-over-lifetime gradient instead becomes the full color,
			// keeping its old alpha keys.
			main.startColor = Color.HSVToRGB(h, startS, startV);
			
			var col = particles[i].colorOverLifetime;
			if (col.enabled)
			{
				Gradient grad = col.color.gradient;
				Gradient newGrad = new Gradient();
				newGrad.SetKeys(new GradientColorKey[] { new GradientColorKey(color, 0f)}, grad.alphaKeys);
				col.color = newGrad;
			}
		}
	}
}
