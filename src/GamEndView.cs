/*
 * Runs the end-of-level page. When its UIPage is shown, it plays the win sound, shows the share
 * board and starts a coroutine that tries an interstitial ad half a second later. The step setter
 * writes the localized pass message with the step count wrapped in a color tag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GamEndView:MonoBehaviour{
	[SerializeField]ShareBoard _shareBoard;
	[SerializeField]Text _step;

	public int step{
		set{
			_step.text = ULocalization.Localize.GetValue("pass_level_des",
				"<color=#FF0000FF>"+value+"</color>");
		}
	}
	public void Awake(){
		GetComponent<UIPage> ().onShow.AddListener (()=>{
			AudioController.Play("win",0.5f);
			_shareBoard.Show();
			StartCoroutine(ShowAd());
		});
	}

	IEnumerator ShowAd(){
		yield return new WaitForSeconds (0.5f);
		ADController.TryShowInterestitial ();
	}
	/// <summary>
	/// Opens ranking for the current level. With no stored user name it first opens the name input
	/// page additively; otherwise it goes straight to the rank page.
	/// </summary>
	public void TryToRank(){
		RankController.ID = GameController.currentSaveID;
		if(string.IsNullOrEmpty(GameController.userName)){
			UISceneManager.current.ToPageAdditive("PageInput");
		}
		else{
			UISceneManager.current.ToPage("PageRank");
		}
	}
}
