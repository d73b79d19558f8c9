/*
 * Builds the level list once, in the static constructor, by splitting the map resource on commas
 * and decoding each entry, skipping entries that decode to null. Default saves are indexed both by
 * position and by id. Load and LoadByID hand out a cached working save per id, read from a JSON
 * file in the cache folder when present and otherwise cloned from the default. LoadNew returns a
 * fresh clone that is not cached, and Reset replaces the cached save with a fresh clone while
 * carrying the best replay across.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Linq;

public class MapSaveManager{
	public static string PATH = Application.persistentDataPath + "/Cache";

	public MapSaveManager(){

	}
	static  void EnsureFolder(){
		if(!Directory.Exists(PATH)){
			Directory.CreateDirectory(PATH);
		}
	}


	static List<MapSave> _defaultSaves = new List<MapSave>();
	static Dictionary<string,MapSave> _defaultSaveMap = new Dictionary<string, MapSave> ();

	public static int count{
		get{
			return _defaultSaves.Count;
		}
	}

	static void Clear(){
		_defaultSaves.Clear ();
		_defaultSaveMap.Clear ();
	}
	/// <summary>
	/// Dictionary.Add throws on a duplicate id, so ids in the map data must be unique.
	/// </summary>
	static void Add(MapSave save){
		_defaultSaves.Add (save);
		_defaultSaveMap.Add (save.id,save);
	}

	static MapSave FindDefaultSaveByID(string id){
		if(_defaultSaveMap.ContainsKey(id)){
			return _defaultSaveMap [id];
		}
		return null;
	}
	/// <summary>
	/// Returns null when the file is missing or fails to decode. Decode errors are logged, not
	/// thrown.
	/// </summary>
	static MapSave LoadCustomSaver(string saveID,int asLevelIndex){
		EnsureFolder ();
		string path = PATH + "/" + saveID + ".txt";

		if(File.Exists(path)){
			string fileText = File.ReadAllText(path);
			try{
				return MapSave.DecodeFromJson(fileText,asLevelIndex);

			}catch(Exception e){
				Debug.LogException(e);
			}
			return null;
		}
		return null;
	}

	static Dictionary<string,MapSave> _customSaver = new Dictionary<string, MapSave> ();

	///<summary>
	///Reset the level,all moves in custom saver will be removed
	///</summary>

	public static MapSave Reset(int index){
		// The index is not range-checked here, so it must lie within the default list.
		MapSave currentSave = _defaultSaves[index];

		//Keep previous best record
		string id = currentSave.id;
		GameReplay bestReplay = null;
		if(_customSaver.ContainsKey(id)){
			
			bestReplay = _customSaver[id].bestReplay;
		}

		_customSaver.Remove (id);
		_customSaver.Add (id, currentSave.Clone());
		if(bestReplay != null){
			_customSaver[id].bestReplay = bestReplay;
		}
		
		return _customSaver [id];
	}

	public static MapSave LoadByID(string id){
		MapSave save = FindDefaultSaveByID (id);

		if (save == null) {
			return null;
		}
		if(!_customSaver.ContainsKey(id)){
			MapSave loadedSave = LoadCustomSaver (id,save.index);
			//Copy and add data from Assets/Resources/map.txt
			if(loadedSave == null){
				loadedSave = save.Clone ();
			}
			_customSaver.Add (id, loadedSave);
		}

		return _customSaver[id];
	}

	/// <summary>
	/// Returns null for an out-of-range index. The first load of each level is cached, so later
	/// calls return the same object along with its changes.
	/// </summary>
	public static MapSave Load(int index){
		if (index >= _defaultSaves.Count ||index<0) {
			return null;
		}
		MapSave currentSave = _defaultSaves [index];
		string id = currentSave.id;
		if(!_customSaver.ContainsKey(id)){
			MapSave loadedSave = LoadCustomSaver (id,index);
			//Copy and add data from Assets/Resources/map.txt
			if(loadedSave == null){
				loadedSave = currentSave.Clone ();
			}
			_customSaver.Add (id, loadedSave);
		}

		return _customSaver[id];
	}

	public static int ID2Index(string id){

		MapSave save = FindDefaultSaveByID (id);

		if (save == null) {
			return -1;
		}
		return save.index;
	}

	/// <summary>
	/// Load the specified map save by default map data
	/// </summary>
	/// <param name="index">index of Map Data</param>
	public static MapSave LoadNew(int index){
		if (index >= _defaultSaves.Count ||index<0) {
			return null;
		}
		return _defaultSaves [index].Clone ();
	}


	static MapSaveManager(){
		TextAsset mapData = Resources.Load<TextAsset>("map");

		string[] mapsOfLevel = mapData.text.Split(new char[]{','});
		int i = 0;
		foreach (var map in mapsOfLevel) {
			// i advances even for skipped entries, so a save's index is its position in the
			// resource, which can differ from its position in _defaultSaves.
			MapSave save = MapSave.DecodeMapData (map,i++);

			if (save == null) {
				continue;
			}
			Add (save);
		}
	}
}




public class MapData{

}
