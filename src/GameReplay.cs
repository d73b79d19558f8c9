/*
 * Plays back a GameRecord one step at a time with a cursor. It counts merged steps with the same
 * rule the record uses, so currentMergedStep reaches totalMergedStep at the end. ResetStep rewinds
 * the cursor and count before reuse.
 */
using UnityEngine;
using System;
public class GameReplay{
	int _currentStep = 0;
	GameRecord _record;

	public GameReplay(GameRecord record){
		_record = record;
	}

	public string Encode(){
		return _record.Encode ();
	}
	public int totalStep{
		get{
			return _record.totalStep;	
		}
	}
	public int totalMergedStep{
		get{
			return _record.mergedStepCount;
		}
	}

	public int currentMergedStep{
		get{

			return _currentMergedStepCount;
		}
	}
	public bool isEnd{
		get{
			return _currentStep >= _record.totalStep;
		}
	}
	public bool isValid{
		get{
			return _record.completed;
		}
	}
	public GameRecord.Step currentStep{
		get{
			if(_currentStep <0 || _currentStep >= totalStep){
				throw (new Exception("Out of Range, index = " + _currentStep + ",size = " + totalStep));
			}
			return _record.GetStep(_currentStep);
		}
	}
	int _currentMergedStepCount = 0;
	public void ResetStep(){
		_currentStep = 0;
		_currentMergedStepCount = 0;
	}

	/// <summary>
	/// Counts the current step unless it continues the previous one, then moves the cursor and
	/// returns the new current step, or null after the last one. The first call compares with index
	/// -1, which GetStep turns into null. Calling it again after null throws from currentStep.
	/// </summary>
	public GameRecord.Step NextStep(){

		if( ! GameRecord.CanIgnoreCount(_record.GetStep(_currentStep-1),currentStep)){
			_currentMergedStepCount++;
		}
		_currentStep++;

		if(isEnd){
			return null;
		}
		return currentStep;
	}
}
