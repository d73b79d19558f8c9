/*
 * Stores a level's move list and a completed flag, and keeps a merged step count in which a move
 * that starts where the previous move ended adds nothing. AddStep updates that count
 * incrementally, while Clone and Decode recompute it from scratch. Encode writes the flag on the
 * first line and then one "x,y,dir" line per move, which Decode reads back.
 */
using System.Collections.Generic;
using System.Text;
using System;
public class GameRecord{
	public GameRecord Clone(){
		GameRecord record= new GameRecord ();
		for(int i = 0;i < _steps.Count;i++){
			Step step = new Step ();
			step.from = _steps [i].from;
			step.dir = _steps [i].dir;
			record._steps.Add (step);
		}
		record._completed = _completed;
		record.CalculateMergedStepCount ();
		return record;
	}


	bool _completed;
	public bool completed{
		get{
			return _completed;
		}
		set{
			_completed = value;
		}
	}
	/// <summary>
	/// A negative index gives null, which CanIgnoreCount treats as "no previous step". An index at
	/// or past the count throws from the list.
	/// </summary>
	public Step GetStep(int index){
		if(index<0){
			return null;
		}
		return _steps[index];
	}
	List<Step> _steps = new List<Step>();
	Step lastStep{
		get{
			if(_steps.Count == 0){
				return null;
			}
			return _steps[_steps.Count - 1];
		}
	}
	int _mergedStepCount = 0;

	/// <summary>
	/// Example: if the first step's start plus the offset for its direction equals the second
	/// step's start, and the third starts elsewhere, three steps count as 2.
	/// </summary>
	int CalculateMergedStepCount(){
		_mergedStepCount = 0;
		for(int i = 0;i < _steps.Count;i++){
			
			if(i == 0){
				_mergedStepCount++;
			}
			else{
				if( CanIgnoreCount(GetStep(i-1),GetStep(i))){
					continue;
				}
				_mergedStepCount++;
			}
		}



		return _mergedStepCount;
	}

	public int mergedStepCount{
		get{
			return _mergedStepCount;
		}
	}

	/// <summary>
	/// Returns the cell a step lands on: its start plus the unit offset for its direction. Any
	/// other direction gives Point2.zero.
	/// </summary>
	public static Point2 SimulateNextPosition(Step step){
		switch(step.dir){
		case Direction.Up:
			{
				return step.from + Point2.up;
			}
		case Direction.Down:
			{
				return step.from + Point2.down;
			}
		case Direction.Right:
			{
				return step.from + Point2.right;
			}
		case Direction.Left:
			{
				return step.from + Point2.left;
			}
		default:
			{
				return Point2.zero;
			}
		}
	}

	/// <summary>
	/// True when nextStep begins where lastStep would end. A null lastStep, as for the first move,
	/// always counts.
	/// </summary>
	public static bool CanIgnoreCount(Step lastStep,Step nextStep){

		if(lastStep !=null && SimulateNextPosition (lastStep) == nextStep.from){
			return true;
		}
		return false;
	}
	public void AddStep(Point2 position,Direction dir){
		
		Step step = new Step ();
		step.from = position;
		step.dir = dir;
		if(!CanIgnoreCount(lastStep,step)){
			_mergedStepCount++;
		}

		_steps.Add (step);
	}
	public class Step{
		public Point2 from;
		public Direction dir;					
	}

	public string Encode(){
		StringBuilder builder = new StringBuilder ();
		builder.Append (_completed);
		builder.Append ('\n');
		for(int i = 0;i < _steps.Count;i++){
			Point2 from = _steps [i].from;
			Direction dir = _steps [i].dir;
			builder.Append (from.x);
			builder.Append (',');
			builder.Append (from.y);
			builder.Append (',');
			builder.Append ((int)dir);
			builder.Append ('\n');
		}
		return builder.ToString();
	}

	/// <summary>
	/// Replaces the moves. bool.TryParse sets the flag to false when the first line isn't a
	/// boolean, and that line is then read as a move.
	/// </summary>
	public void Decode(string text){
		_steps.Clear ();

		text = text.Trim();
		if(string.IsNullOrEmpty(text)){
			return;
		}
		string[] split  = text.Split(new char[]{'\n'});

		int startIndex = 0;
		//the first line is whether the game is completed
		if(bool.TryParse(split[0],out _completed)){
			startIndex = 1;
		}
		for (int index = startIndex; index < split.Length; index ++) {
			string line = split [index];

			// Reading stops at the first line without exactly three fields, and non-numeric fields
			// throw from int.Parse. The direction is its integer value, matching the cast in
			// Encode.
			string[] fields = line.Split (new char[]{ ',' });
			if (fields.Length != 3) {
				break;
			}

			Step step = new Step ();
			step.from = new Point2 ();

			step.from.x = int.Parse (fields [0]);
			step.from.y = int.Parse (fields [1]);


			step.dir = (Direction)int.Parse (fields [2]);

			_steps.Add (step);
		}

		CalculateMergedStepCount ();
	}


	public int totalStep{
		get{
			return _steps.Count;
		}
	}
}
