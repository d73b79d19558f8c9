using UnityEngine;
using System;
using System.IO;

///<summary>
///One level and the player's progress on it; the public fields are what Save writes as JSON
///</summary>
public class MapSave{
	public string id;
	public string title;
	//rows of the board from the top, one letter a piece, '.' empty
	public string map;
	public string steps;
	public string best;

	GameRecord _record = new GameRecord();

	public int index{get;set;}
	public GameReplay bestReplay{get;set;}

	public GameRecord record{
		get{
			return _record;
		}
	}
	public int mergedStep{
		get{
			return _record.mergedStepCount;
		}
	}
	public int bestMergedStep{
		get{
			if(bestReplay == null){
				return 0;
			}
			return bestReplay.totalMergedStep;
		}
	}

	public void AddStep(Point2 pos,Direction dir){
		_record.AddStep(pos,dir);
	}

	public void UpdateBest(){
		bestReplay = new GameReplay(_record.Clone());
	}

	public MapSave Clone(){
		MapSave save = new MapSave();
		save.index = index;
		save.id = id;
		save.title = title;
		save.map = map;
		save._record = _record.Clone();
		save.bestReplay = bestReplay;
		return save;
	}

	public void Save(){
		steps = _record.Encode();
		best = bestReplay == null ? string.Empty : bestReplay.Encode();
		File.WriteAllText(MapSaveManager.PATH + "/" + id + ".txt",JsonUtility.ToJson(this));
	}

	public static MapSave DecodeFromJson(string json,int index){
		MapSave save = JsonUtility.FromJson<MapSave>(json);
		save.index = index;
		save._record.Decode(save.steps);
		if(!string.IsNullOrEmpty(save.best)){
			GameRecord bestRecord = new GameRecord();
			bestRecord.Decode(save.best);
			save.bestReplay = new GameReplay(bestRecord);
		}
		return save;
	}

	///<summary>
	///One entry of map.txt: the id, the title, then the rows of the board; null for a blank entry
	///</summary>
	public static MapSave DecodeMapData(string text,int index){
		string[] lines = text.Split(new char[]{'\n'},StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		if(lines.Length == 0){
			return null;
		}
		MapSave save = new MapSave();
		save.index = index;
		save.id = lines[0];
		save.title = lines[1];
		save.map = string.Join("\n",lines,2,lines.Length - 2);
		return save;
	}
}
