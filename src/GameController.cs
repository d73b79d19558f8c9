/*
 * Static hub for the current level session. It holds the active MapSave and, in replay mode, a
 * GameReplay, and relays moves, completion and settings changes to listeners through static
 * events. LoadSave starts normal play from the cached save, while both LoadReplay overloads start
 * from a fresh clone of the level and advance the replay through NextStep. Player moves enter
 * through AddStep, and PassGame handles completion: best update, score posting, unlocking and the
 * end page. NextSave and PreSave save before switching level, and settings, user name and unlock
 * progress live in PlayerPrefs.
 */
using UnityEngine;
using System;

public class GameController {

	private static MapSave _save;
	private static GameReplay _replay;

	public static event Action<int> onStepUpdate;
	public static event Action onRefresh;
	public static event Action<int,int> onBestStepUpdate;
	public static event Action onLevelUnlocked;
	public static event Action onLevelPass;
	public static Action<int> onTutorialStepUpdate;
	public static Action<bool> onMusicGateUpdate;
	public static Action<bool> onSoundGateUpdate;
	#region index of level
	/// <summary>
	/// Normal play uses the save that MapSaveManager caches for this index. It also clears any
	/// replay. An index outside MapSaveManager.count leaves _save null.
	/// </summary>
	public static void LoadSave(int index){
		_save = MapSaveManager.Load(index);
		_replayMode = false;
		_replay = null;
	}

	/// <summary>
	/// Plays a received recording on a fresh copy of the level, so the player's own cached save is
	/// left untouched. The replay cursor is rewound first.
	/// </summary>
	public static void LoadReplay(GameReplay replay,int level, string playerName){
		_replay = replay;
		_save = MapSaveManager.LoadNew(level);
		_replayMode = true;
		_replay.ResetStep();
		replayUserName = playerName;
	}

	/// <summary>
	/// Replays the player's own best recording for this level, again on a fresh board copy, and
	/// credits it to the stored user name.
	/// </summary>
	public static void LoadReplay(int index){

		_replay = MapSaveManager.Load(index).bestReplay;
		_save = MapSaveManager.LoadNew(index);
		_replayMode = true;
		_replay.ResetStep();
		replayUserName = userName;
	}

	public static string replayUserName{get;set;}

	public static bool isReplayMode{
		get{
			return _replayMode;
		}
	}
	public static GameReplay replay{
		get{
			return _replay;
		}
	}
	public static MapSave currentSave{
		get{
			return _save;
		}
	}

	public static string UUID{
		get{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}
	public static string userName{
		get{
			return PlayerPrefs.GetString("user_name",string.Empty);
		}
		set{
			PlayerPrefs.SetString("user_name",value);
		}
	}
	#endregion

	public static int tutorialStep = 0;
	private static bool _replayMode = false;
	#region Game Logic
	/// <summary>
	/// Listeners hear only when the merged count changes. A move that starts where the previous
	/// move ended is merged into it, so continuing with the same piece fires the event once.
	/// </summary>
	public static void AddStep(Point2 pos,Direction dir ){
		int beforeStepCount = currentSave.record.mergedStepCount;

		currentSave.AddStep(pos,dir);

		int afterStepCount = currentSave.record.mergedStepCount;

		if(beforeStepCount != afterStepCount && onStepUpdate != null){
			onStepUpdate(afterStepCount);
		}
	}

	/// <summary>
	/// Advances the replay and reports its merged count even when the step was merged. Returns null
	/// once the replay has passed its last step.
	/// </summary>
	public static GameRecord.Step NextStep(){
		GameRecord.Step step = replay.NextStep();
		if(onStepUpdate != null){
			onStepUpdate(replay.currentMergedStep);
		}
		return step;
	}
	/// <summary>
	/// Returns 0 with no level loaded. In replay mode it is the count reached so far in the replay;
	/// otherwise it is the save's own merged count.
	/// </summary>
	public static int currentStep{
		get{
			if(currentSave == null){
				return 0;
			}
			if (_replayMode) {
				return replay.currentMergedStep;
			}
			return currentSave.mergedStep;
		}
	}
	public static int bestStep{
		get{
			if (currentSave == null) {
				return 0;
			}
			// In replay mode the replay's full merged count stands in as the best to beat.
			if (_replayMode) {
				return replay.totalMergedStep;
			}
			return currentSave.bestMergedStep;
		}
	}
	public static void SaveGame(){
		if(currentSave == null){
			return;
		}
		// Replays never write to disk, since their board is a fresh clone rather than the cached
		// save.
		if(isReplayMode){
			return;
		}
		Debug.Log ("SaveGame");
		currentSave.Save ();
	}
	#endregion
	#region GameFlow
	private static void PostRecord(){
		if(Social.Active.localUser.authenticated){
			Social.ReportScore(unlockLevel,"Klotski_TotalPass",(obj)=>{
			});
		}
	}

	/// <summary>
	/// Uploads the best replay of a completed level with the device id, user name and merged step
	/// count. Returns null when the level isn't completed, has no best replay or no user name
	/// exists yet; callers can attach to onCompleted on the returned request.
	/// </summary>
	public static CloudSocial.PostRequest PostLevelReplay(){
		Debug.Log ("PostLevelReplay");
		if(!currentSave.record.completed){
			return null;
		}
		GameReplay replay = currentSave.bestReplay;
		if(replay == null){
			Debug.LogError( "There is no best replay for this level");
			return null;
		}
		if (string.IsNullOrEmpty (userName)) {
			return null;
		}
		CloudSocial.PostRequest postReq = CloudSocial.PostScore ("A_5_KL_Level_"+currentSaveID,UUID,userName,replay.totalMergedStep,true,replay.Encode());
		postReq.onCompleted +=()=>{
			Debug.Log("PostLevelReplay completed");
			if(!postReq.success){
				Debug.LogError(postReq.error);
			}

		};
		return postReq;
	}

	/// <summary>
	/// Marks the level completed. When this run beats the best, or no best exists yet (stored as
	/// 0), it stores the new best, notifies listeners and uploads it. Then it shows the end page
	/// with this run's merged steps.
	/// </summary>
	public static void PassGame(){
		currentSave.record.completed = true;
		if(currentSave.mergedStep< currentSave.bestMergedStep ||currentSave.bestMergedStep == 0){
			currentSave.UpdateBest();
			if(onBestStepUpdate != null){
				onBestStepUpdate(
					currentSave.index,
					currentSave.bestMergedStep);
			}
			PostLevelReplay ();
		}

		// Passing the frontier level raises unlockLevel, whose setter fires onLevelUnlocked, and
		// reports the new total. For example, with unlockLevel 3, passing level 3 raises it to 4,
		// while passing level 1 leaves it at 3.
		if(currentSave.index>= unlockLevel){
			unlockLevel ++;
			PostRecord ();
		}
		GamEndView end = UISceneManager.current.FindUIByName("PageEnd").GetComponent<GamEndView>();
		end.step = currentSave.mergedStep;
		UISceneManager.current.ToPage ("PageEnd",UIScene.PageMode.Additive);

		if (onLevelPass != null) {
			onLevelPass ();
		}

		if (iRate.shouldPromptForRating) {
			iRate.PromptForRating ();
		}
	}

	public static string PAID_VERSION_DOWNLOAD_URL = iOSUtils.GetAppDownloadUrl("YOUR_PAID_APP_ID");
	public static string FREE_VERSION_DOWNLOAD_URL = iOSUtils.GetAppDownloadUrl("YOUR_FREE_APP_ID");

	public static string iOSDownloadUrl = FREE_VERSION_DOWNLOAD_URL;
	/// <summary>
	/// Restarts the current level. MapSaveManager.Reset swaps in a fresh copy that keeps the best
	/// replay, and the tutorial starts again from step 0.
	/// </summary>
	public static void Refresh(){
		tutorialStep = 0;
		_save = MapSaveManager.Reset (_save.index);
		if(onRefresh != null){
			onRefresh();
		}
	}

	/// <summary>
	/// Gives the piece standing at the recorded start of the current tutorial step. tutorialStep
	/// must be within TutorialData.steps.
	/// </summary>
	public static Character currentTutorialChara{
		get{
			GameRecord.Step step = TutorialData.steps[tutorialStep];

			return CharacterManager.FindByPosition(step.from);
		}
	}
	public static Direction currentTutorialDir{
		get{
			GameRecord.Step step = TutorialData.steps[tutorialStep];
			return step.dir;
		}
	}

	#endregion
	#region Info
	/// <summary>
	/// The tutorial runs only on the first level and only before any move has been recorded.
	/// </summary>
	public static bool shouldEnableTutorial{
		get{
			return currentSaveIndex == 0 &&currentSave.record.totalStep ==0;
		}
	}
	public static bool isInTutorial{
		get;
		set;
	}
	public static void NextTutorialStep(){
		tutorialStep ++;
		if (onTutorialStepUpdate != null) {
			onTutorialStepUpdate (tutorialStep);
		}
	}
		
	public static int currentSaveIndex{
		get{
			return currentSave.index;
		}
	}

	public static string currentSaveID{
		get{
			return currentSave.id;
		}
	}

	public static MapSave NextSave(){
		SaveGame ();
		LoadSave (currentSaveIndex + 1);
		return currentSave;
	}
	/// <summary>
	/// Clamps at level 0, so calling it on the first level saves and reloads that same level.
	/// </summary>
	public static MapSave PreSave(){
		SaveGame ();
		int index = currentSaveIndex > 0?  currentSaveIndex - 1:0;
		LoadSave (index);
		return currentSave;
	}

	/// <summary>
	/// Holds the index of the highest unlocked level in PlayerPrefs. Every set fires
	/// onLevelUnlocked, whether or not the value changed.
	/// </summary>
	public static int unlockLevel{
		get{
			return PlayerPrefs.GetInt("UnlockLevel",0);
		}
		set{
			PlayerPrefs.SetInt("UnlockLevel",value);

			if(onLevelUnlocked != null){
				onLevelUnlocked();
			}
		}
	}

	public static int openCount{
		get{
			return PlayerPrefs.GetInt("open_count",0);
		}
		set{
			PlayerPrefs.SetInt("open_count",value);
		}
	}

	/// <summary>
	/// Music and sound default to on (1) when never set. Each setter notifies its matching gate
	/// listener.
	/// </summary>
	public static bool isMusicOn{
		get{
			return PlayerPrefs.GetInt("music_on",1) == 1;
		}
		set{
			PlayerPrefs.SetInt("music_on",value?1:0);
			if(onMusicGateUpdate != null){
				onMusicGateUpdate(value);
			}
		}
	}
	public static bool isSoundOn{
		get{
			return PlayerPrefs.GetInt("sound_on",1) == 1;
		}
		set{
			PlayerPrefs.SetInt("sound_on",value?1:0);
			if(onSoundGateUpdate != null){
				onSoundGateUpdate(value);
			}
		}
	}
	#endregion
}
