/*
 * Holds the player's dice as StoneClass entries (prefab id plus material id) in one lazily created
 * instance, loading them from PlayerPrefs on construction and rewriting the whole stored string
 * after every change.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class GameStatus
{
	static GameStatus instance;
    private List<StoneClass> stones;
	
	public GameStatus(){
		stones = new List<StoneClass>();
		Load();
	}
	
	public static GameStatus Instance
    {
        get 
		{
            if (instance == null) instance = new GameStatus();
            return instance;
        }
    }
    public void RemoveByScript(DiceScript script)
    {
        // Throws when no stone holds this script; removes only the first match.
        stones.Remove(stones.First(o=>o.Script == script));
        Save();
    }
    public void Add(StoneClass stone)
    {
        stones.Add(stone);
        Save();
    }
    public StoneClass[] GetAllStones()
    {
        return stones.ToArray();
    }
    public void Save()
    {
        // Prefab 3 with material 1 and prefab 0 with material 2 store "3.1,0.2".
        string s = string.Join(",",stones.Select(o=>string.Format("{0}.{1}",o.PrefabId,o.MaterialId)).ToArray());
        PlayerPrefs.SetString("rolls", s);
        PlayerPrefs.Save();
    }
    public void Load()
    {
        string rolls = PlayerPrefs.GetString("rolls", string.Empty);
        string[] splitted = rolls.Split(new char[] { ','}, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string s in splitted)
        {
            try
            {
                string[] obj = s.Split('.');
                int prefab_id = int.Parse(obj[0]);
                int material_id = int.Parse(obj[1]);
                StoneClass stone = new StoneClass(prefab_id, material_id);
                // Add saves after each entry, so unparsable entries vanish from storage once any
                // entry loads.
                Add(stone);
            }
            catch (System.Exception) { }
        }
    }
}
