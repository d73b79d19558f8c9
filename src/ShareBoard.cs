using UnityEngine;

public class ShareBoard:MonoBehaviour{
	public void Show(){
		gameObject.SetActive(true);
	}
}
