/*
 * Loads dice prefabs, custom materials and wallpaper textures from Resources once, in a lazily
 * created shared instance, wrapping each wallpaper texture in a new Diffuse material and restoring
 * the chosen wallpaper index.
 */
using UnityEngine;
using System.Linq;


public class Preload
{
	GameObject[] allDices;
	Material[] customMaterials;
	static Preload instance;
	public Material[] Wallpapers;	
	int currentWallpaper;
	
	public Preload()
	{
		// Materials are sorted by their names read as integers, so a material id is its rank; a
		// non-numeric name throws here.
		customMaterials = Resources.LoadAll("Materials/Custom", typeof(Material)).Select(o=>o as Material).OrderBy(o=>int.Parse(o.name)).ToArray();
		allDices = Resources.LoadAll("Models/Prefabs", typeof(GameObject)).Select(o=>o as GameObject).ToArray();
		var wallpapers = Resources.LoadAll("Textures/wallpapers", typeof(Texture2D)).Select(o=>o as Texture2D);
		Wallpapers = wallpapers.Select(o=>new Material( Shader.Find("Diffuse"))
		                               {
										mainTexture = o
										}).ToArray();
		CurrentWallpaper = PlayerPrefs.GetInt("wallpaper",0);
	}
	
	public static Preload Instance
    {
        get 
		{
            if (instance == null) instance = new Preload();
            return instance;
        }
    }
	
	public int CurrentWallpaper
	{
		get
		{
		return currentWallpaper;
		}
		set
		{
			var val = value;
			// Stepping past either end wraps around: with four wallpapers, -1 becomes 3 and 4
			// becomes 0.
			if (val < 0) val = Wallpapers.Length-1;
			if (val > Wallpapers.Length-1) val = 0;
			if (val != currentWallpaper)
			{
				PlayerPrefs.SetInt("wallpaper", val);
			}
			currentWallpaper = val;
		}
	}
	
	
	public GameObject[] GetAllPrefabs()
	{
		return allDices.ToArray();
	}
	
	public Material[] GetAllMaterials()
	{
		return customMaterials.ToArray();
	}
	
	public GameObject GetPrefab(int id)
	{
		return allDices[id];
	}
	
	public Material GetMaterial(int id)
	{
		return customMaterials[id];
	}
}
