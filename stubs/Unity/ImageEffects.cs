// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the five effects the
// game fetches from its camera, as components holding the fields it sets. No image is processed.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour { }
	public class ImageEffectBase : MonoBehaviour { }

	public class Twirl : ImageEffectBase
	{
		public Vector2 radius = new Vector2(0.3f, 0.3f);
		public float angle = 50f;
		public Vector2 center = new Vector2(0.5f, 0.5f);
	}

	public class Vortex : ImageEffectBase
	{
		public Vector2 radius = new Vector2(0.4f, 0.4f);
		public float angle = 50f;
		public Vector2 center = new Vector2(0.5f, 0.5f);
	}

	public class SepiaTone : ImageEffectBase { }

	public class Bloom : PostEffectsBase
	{
		public float bloomIntensity = 0.5f;
	}

	public class VignetteAndChromaticAberration : PostEffectsBase
	{
		public float intensity = 0.036f;
	}
}
