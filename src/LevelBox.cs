/*
 * Scrolling level list that shows ten entries starting from a saved position. It adds ten more at
 * either end when the pull component asks. After adding entries it waits a frame for layout, then
 * moves the content pivot so the visible entries stay in place while the content grows. It follows
 * best-step and unlock events from GameController, and on disable stores the fractional level at
 * the top of the view for the next Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
public class LevelBox:MonoBehaviour{
	public UILevelEntry PrefabItem;
	public ScrollRect scroll;
	List<UILevelEntry> _levels = new List<UILevelEntry>();
	void Start(){

		// Clamps the saved top level so a full page of ten fits. For example, with 50 levels a
		// saved 45.3 becomes 40. NaN fails both comparisons, hence the separate check.
		if(progress > MapSaveManager.count - 10){
			progress =  MapSaveManager.count - 10;
		}
		if(progress < 0){
			progress = 0;
		}

		if(float.IsNaN(progress)){
			progress = 0;
		}
		GenerateItems((int)progress,10);

		scroll.GetComponent<PullRequestList> ().onRequestContent.AddListener (dir => {
			if(dir == PullRequestList.PullDirection.Behind){
				StartCoroutine(AppendItems(10));
			}else{
				StartCoroutine(InsertFront(10));	
			}
		});

		GameController.onBestStepUpdate += OnBestStepUpdate;
		GameController.onLevelUnlocked +=OnLevelUnlocked;
	}
	void GenerateItems(int from,int length){
		scroll.content.pivot = new Vector2 (0,1);
		for(int i = from;i< from + length;i++){
			MapSave save = MapSaveManager.Load(i);
			if(save == null){
				Debug.LogError("save is null");
				break;
			}
			UILevelEntry level = CreateItem (i, save.title, save.bestMergedStep);
			_levels.Add (level);
		}
		scroll.verticalNormalizedPosition = 1;
	}
	/// <summary>
	/// Adds up to count levels before the first entry, each moved to the top of the content, and
	/// stops below level 0.
	/// </summary>
	IEnumerator InsertFront(int count){
		int start = _levels[0].level-1;
		float beforeHeight = scroll.content.rect.height;
		// Keeps the pivot's distance from the content bottom in pixels. For example, pivot 0.5 on
		// 1000 px is 500 px; after growth to 1500 px the pivot becomes 500/1500, so the existing
		// entries don't jump.
		float beforePivot = scroll.content.pivot.y * beforeHeight;

		for (int i = start; i > start -count; i --) {
			if(i<0){
				break;
			}
			MapSave save = MapSaveManager.Load(i);
			UILevelEntry level = CreateItem (i, save.title, save.bestMergedStep);
			level.transform.SetAsFirstSibling();
			_levels.Insert(0,level);
		}

		yield return new WaitForEndOfFrame ();
		float afterHeight = scroll.content.rect.height;

		scroll.content.pivot = new Vector2(0,beforePivot/afterHeight);

		scroll.GetComponent<PullRequestList> ().Deactive ();

	}



	IEnumerator AppendItems(int count){

		float beforeHeight = scroll.content.rect.height;
		float beforePivot = scroll.content.pivot.y * beforeHeight;
		int start = 0;
		if(_levels.Count >0){
			start = _levels[_levels.Count -1].level +1;
		}
		for(int i = start;i< start + count;i++){
			MapSave save = MapSaveManager.Load(i);
			if(save == null){
				break;
			}
			UILevelEntry lv = CreateItem(i,save.title,save.bestMergedStep);
			_levels.Add(lv);
		};

		yield return new WaitForEndOfFrame ();
		float afterHeight = scroll.content.rect.height;


		// New items grow the bottom, so the pivot keeps its distance from the top. The new
		// distance from the bottom is the old one plus the added height.
		scroll.content.pivot = new Vector2(0,(afterHeight - beforeHeight + beforePivot)/afterHeight);
		scroll.GetComponent<PullRequestList> ().Deactive ();
	}

	/// <summary>
	/// Locks every entry above the level after the current one.
	/// </summary>
	void OnLevelUnlocked(){
		int unlockIndex = GameController.currentSaveIndex + 1;
		for(int i = 0;i < _levels.Count;i++){
			_levels[i].isLock = _levels[i].level > unlockIndex;
		}
	}
	void OnBestStepUpdate(int level,int step){
		for(int i = 0;i < _levels.Count;i++){
			if(_levels[i].level == level){
				_levels[i].best = step;
				break;
			}
		}
	}

	void OnDestroy(){
		GameController.onBestStepUpdate -= OnBestStepUpdate;
		GameController.onLevelUnlocked -= OnLevelUnlocked;
	}
	public UILevelEntry CreateItem(int level,string title,int best){
		
		UILevelEntry lv = Object.Instantiate (PrefabItem);
		lv.transform.SetParent (scroll.content.transform, false);
		lv.title = title;
		lv.best = best;
		lv.level = level;
		lv.isLock = level > GameController.unlockLevel;

		lv.onClick = ()=>{
			GameController.LoadSave(level);
			UISceneManager.current.ToPage("PageMain");
		};

		return lv;
	}


	float progress{
		get{
			return PlayerPrefs.GetFloat("levelbox_progress",0);
		}
		set{
			PlayerPrefs.SetFloat("levelbox_progress",value);
		}
	}

	public void OnEnable(){
		RestoreNormalizedPosition ();
	}

	void RestoreNormalizedPosition(){
	}

	/// <summary>
	/// Estimates the level index at the top of the viewport from the content offset. It assumes
	/// every entry shares one height, the content height divided by the entry count.
	/// </summary>
	public void OnDisable(){
		if(_levels.Count == 0){
			return;
		} 

		int firstLevel = _levels[0].level; 
		float contentHeight = scroll.content.rect.height; 
		float itemHeight = contentHeight/_levels.Count;

		float viewH = scroll.viewport.rect.height;
		float offset = scroll.content.anchorMax.y * scroll.viewport.rect.height + scroll.content.offsetMax.y;
		float begin = firstLevel + (offset - viewH)/itemHeight;
		progress = begin;
	}
}
