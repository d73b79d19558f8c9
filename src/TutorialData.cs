///<summary>
///The moves the tutorial shows on level 0, each legal on the board the ones before it leave
///</summary>
public class TutorialData{
	public static GameRecord.Step[] steps = {
		Step(1,1,Direction.Down),
		Step(2,1,Direction.Down),
		Step(1,3,Direction.Down),
		Step(1,2,Direction.Down)
	};

	static GameRecord.Step Step(int x,int y,Direction dir){
		GameRecord.Step step = new GameRecord.Step();
		step.from = new Point2(x,y);
		step.dir = dir;
		return step;
	}
}
