/*
 * Thin view wrapper: setters push the title text and the replay button's visibility into
 * serialized UI objects, and Show and Hide toggle the whole object.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameModeUI:MonoBehaviour{
	[SerializeField]private Text _title;
	[SerializeField]private ToReplayButton _replayButton;
	public bool isReplayVisible{
		set{
			_replayButton.gameObject.SetActive(value);
		}
	}
	public string title{
		set{
			_title.text = value;
		}
	}
	public void Show(){
		gameObject.SetActive(true);
	}
	public void Hide(){
		gameObject.SetActive (false);
	}
}
