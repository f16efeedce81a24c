/*
 * Applies graphics quality saved in ObscuredPrefs: the anti-aliasing level, which lights are on,
 * the ambient grey, the shaders and textures of each material, and motion blur. Start calls
 * UpdateQuality first, because qualityLevel is read from prefs there. Start then sets per-layer
 * cull distances on the main camera and activates the GameObject set for that level. UpdateQuality
 * treats every value other than 0 and 1 as high. Start does nothing for such values, so no set is
 * activated and every cull distance stays 0.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class QualityControl : MonoBehaviour
{
	public GameObject[] light;

	/// <summary>
	/// The three grey levels are divided by 256 to give the RGB value of the ambient colour. For
	/// example, 128 gives 0.5.
	/// </summary>
	public int colorLow;

	public int colorGood;

	public int colorHigh;

	public Mats[] low;

	public Mats[] good;

	public Mats[] high;

	public GameObject[] lowGO;

	public GameObject[] goodGO;

	public GameObject[] highGO;

	public MotionBlur blur;

	public float distLow = 1f;

	public float distGood = 1f;

	public float distHigh = 1f;

	private int qualityLevel;

	private void Start()
	{
		this.UpdateQuality();
		// The array holds one entry per layer. Entries left at 0 use the camera's far clip plane,
		// so only layers 30 and 31 get a shorter cull distance.
		float[] cullDistances = new float[32];
		if (this.qualityLevel == 0)
		{
			// The distance multipliers scale only layer 30. For example, distLow 1.5 gives 450.
			cullDistances[30] = 300f * this.distLow;
			cullDistances[31] = 70f;
			foreach (GameObject lowObject in this.lowGO)
			{
				lowObject.SetActive(true);
			}
		}
		if (this.qualityLevel == 1)
		{
			cullDistances[30] = 500f * this.distGood;
			cullDistances[31] = 80f;
			foreach (GameObject goodObject in this.goodGO)
			{
				goodObject.SetActive(true);
			}
		}
		if (this.qualityLevel == 2)
		{
			cullDistances[30] = 800f * this.distHigh;
			cullDistances[31] = 100f;
			foreach (GameObject highObject in this.highGO)
			{
				highObject.SetActive(true);
			}
		}
		// This needs a camera tagged MainCamera in the scene.
		Camera.main.layerCullDistances = cullDistances;
	}

	public void UpdateQuality()
	{
		// A stored value of 0 turns anti-aliasing off, and any other value n gives 2^n samples.
		// For example, 2 gives 4x.
		int antiAliasingLevel = ObscuredPrefs.GetInt("aa", 0);
		QualitySettings.antiAliasing = (antiAliasingLevel == 0) ? 0 : (int)Mathf.Pow(2f, antiAliasingLevel);
		// The default is 1, so a player with no saved setting gets the middle level.
		this.qualityLevel = ObscuredPrefs.GetInt("quality", 1);
		if (this.qualityLevel == 0)
		{
			foreach (GameObject lightObject in this.light)
			{
				lightObject.SetActive(false);
			}
			RenderSettings.ambientLight = new Color(this.colorLow / 256f, this.colorLow / 256f, this.colorLow / 256f, 1f);
			foreach (Mats mats in this.low)
			{
				// Shader.Find looks the shader up by name at runtime, so the named shader has to
				// be included in the build.
				mats.material.shader = Shader.Find(mats.shader);
				if (mats.textureDiffuse != null)
				{
					mats.material.mainTexture = mats.textureDiffuse;
				}
				if (mats.textureMetallic != null)
				{
					// The Standard shader samples _MetallicGlossMap only when this keyword is
					// enabled.
					mats.material.EnableKeyword("_METALLICGLOSSMAP");
					mats.material.SetTexture("_MetallicGlossMap", mats.textureMetallic);
				}
			}
		}
		else if (this.qualityLevel == 1)
		{
			// At the middle level only the first light stays on and the rest are turned off.
			for (int i = 0; i < this.light.Length; i++)
			{
				if (i == 0)
				{
					this.light[i].SetActive(true);
				}
				else
				{
					this.light[i].SetActive(false);
				}
			}
			RenderSettings.ambientLight = new Color(this.colorGood / 256f, this.colorGood / 256f, this.colorGood / 256f, 1f);
			foreach (Mats mats in this.good)
			{
				mats.material.shader = Shader.Find(mats.shader);
				if (mats.textureDiffuse != null)
				{
					mats.material.mainTexture = mats.textureDiffuse;
				}
				if (mats.textureMetallic != null)
				{
					mats.material.EnableKeyword("_METALLICGLOSSMAP");
					mats.material.SetTexture("_MetallicGlossMap", mats.textureMetallic);
				}
			}
		}
		else
		{
			foreach (GameObject lightObject in this.light)
			{
				lightObject.SetActive(true);
			}
			RenderSettings.ambientLight = new Color(this.colorHigh / 256f, this.colorHigh / 256f, this.colorHigh / 256f, 1f);
			foreach (Mats mats in this.high)
			{
				mats.material.shader = Shader.Find(mats.shader);
				if (mats.textureDiffuse != null)
				{
					mats.material.mainTexture = mats.textureDiffuse;
				}
				if (mats.textureMetallic != null)
				{
					mats.material.EnableKeyword("_METALLICGLOSSMAP");
					mats.material.SetTexture("_MetallicGlossMap", mats.textureMetallic);
				}
			}
		}
		bool blurEnabled = ObscuredPrefs.GetBool("blur");
		// Blur is optional: the Unity object check skips it when no MotionBlur is assigned.
		if (this.blur)
		{
			this.blur.enabled = blurEnabled;
		}
	}

	/// <summary>
	/// Each entry pairs a material with the shader name and the optional textures to apply to it at
	/// one quality level. A null texture leaves that slot of the material unchanged.
	/// </summary>
	[Serializable]
	public class Mats
	{
		public Material material;

		public string shader;

		public Texture textureDiffuse;

		public Texture textureMetallic;
	}
}
