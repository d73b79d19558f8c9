using UnityEngine;

///<summary>
///The pages are the child objects with a UIPage
///</summary>
public class UIScene:MonoBehaviour{
	public enum PageMode{
		Single,
		Additive
	}

	void Awake(){
		UISceneManager.current = this;
	}

	public GameObject FindUIByName(string name){
		Transform ui = transform.Find(name);
		if(ui == null){
			return null;
		}
		return ui.gameObject;
	}

	public void ToPageAdditive(string name){
		ToPage(name,PageMode.Additive);
	}

	///<summary>
	///Single hides the other pages; the page is activated, then its onShow fires
	///</summary>
	public void ToPage(string name,PageMode mode = PageMode.Single){
		UIPage page = FindUIByName(name).GetComponent<UIPage>();
		if(mode == PageMode.Single){
			for(int i = 0;i < transform.childCount;i++){
				UIPage other = transform.GetChild(i).GetComponent<UIPage>();
				if(other != null && other != page){
					other.gameObject.SetActive(false);
				}
			}
		}
		page.gameObject.SetActive(true);
		page.onShow.Invoke();
	}
}
