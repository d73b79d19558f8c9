/*
 * A rank row with a play button: onClick exposes the button's click event, and clickable shows or
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelRankItem : RankItem {
	[SerializeField]
	Button _playBtn;
	//Use to open replay view
	public UnityEvent onClick{
		get{ 
			return _playBtn.onClick;
		}
	}
	public bool clickable{
		set{
			_playBtn.gameObject.SetActive (value);
		}
	}


}
