public class RankController{
	//id of the level whose ranks are shown
	public static string ID;
}
