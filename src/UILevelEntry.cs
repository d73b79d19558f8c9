using UnityEngine;
using UnityEngine.UI;
using System;

///<summary>
///One level in the LevelBox; pressing it calls onClick unless it is locked
///</summary>
public class UILevelEntry:MonoBehaviour{
	[SerializeField]Text _level;
	[SerializeField]Text _title;
	[SerializeField]Text _best;
	[SerializeField]GameObject _lock;
	[SerializeField]Button _button;
	int _levelIndex;

	public Action onClick;

	void Awake(){
		_button.onClick.AddListener(()=>{
			if(onClick != null){
				onClick();
			}
		});
	}

	public int level{
		get{
			return _levelIndex;
		}
		set{
			_levelIndex = value;
			_level.text = (value + 1).ToString();
		}
	}
	public string title{
		set{
			_title.text = value;
		}
	}
	public int best{
		set{
			_best.text = value > 0 ? "best " + value : "best -";
		}
	}
	public bool isLock{
		set{
			_lock.SetActive(value);
			_button.interactable = !value;
		}
	}
}
