using UnityEngine.UI;

public class PageDialog:UIPage{
	public Text text;
}
