public class UISceneManager{
	//set by the UIScene when it wakes
	public static UIScene current;
}
