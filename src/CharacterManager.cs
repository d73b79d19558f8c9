using System.Collections.Generic;

public class CharacterManager{
	///<summary>
	///The piece of the current level on that cell, on the board as the moves made so far left it; null on an empty cell
	///</summary>
	public static Character FindByPosition(Point2 pos){
		List<Character> charas = new List<Character>();
		string[] rows = GameController.currentSave.map.Split('\n');
		for(int row = 0;row < rows.Length;row++){
			for(int x = 0;x < rows[row].Length;x++){
				char letter = rows[row][x];
				if(letter == '.'){
					continue;
				}
				Character chara = charas.Find(c=>c.letter == letter);
				if(chara == null){
					chara = new Character();
					chara.letter = letter;
					charas.Add(chara);
				}
				//the top row has the largest y, as Point2.up points up
				chara.cells.Add(new Point2(x,rows.Length - 1 - row));
			}
		}

		GameRecord record = GameController.currentSave.record;
		for(int i = 0;i < record.totalStep;i++){
			GameRecord.Step step = record.GetStep(i);
			Character moved = charas.Find(c=>c.cells.Contains(step.from));
			if(moved == null){
				continue;
			}
			Point2 to = GameRecord.SimulateNextPosition(step);
			Point2 offset = new Point2(to.x - step.from.x,to.y - step.from.y);
			for(int k = 0;k < moved.cells.Count;k++){
				moved.cells[k] += offset;
			}
		}
		return charas.Find(c=>c.cells.Contains(pos));
	}
}
