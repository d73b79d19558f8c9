/*
 * Single global loading overlay. Awake registers the instance and hides it, and while shown a
 * coroutine spins the icon at 180 degrees per second. Show and Hide need Awake to have run.
 */
using UnityEngine;
using System.Collections;

public class LoadingView : MonoBehaviour {
	[SerializeField]private Transform _icon;
	static  LoadingView _instance;
	void Awake(){
		_instance= this;
		Hide ();
	}
	void OnEnable(){
		StartCoroutine (_Loop());
	}
	IEnumerator _Loop(){
		float angle = 0;
		while(true){
			_icon.localRotation = Quaternion.Euler(0,0,angle);
			angle += 180 * Time.deltaTime;
			yield return null;
		}
	}
	public static LoadingView Instance{
		get{
			return _instance;
		}
	}
	public static void Show(){

		Instance.gameObject.SetActive (true);
	}
	public static void Hide(){
		Instance.gameObject.SetActive (false);
	}
}
