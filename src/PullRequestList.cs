using UnityEngine;

///<summary>
///Passes the two requests of the PullRequest beside it on as one event with a direction
///</summary>
public class PullRequestList:MonoBehaviour{
	public enum PullDirection{
		Front,
		Behind
	}

	public PullRequestEvent onRequestContent = new PullRequestEvent();

	void Awake(){
		PullRequest pull = GetComponent<PullRequest>();
		pull.onBeginRequestNext.AddListener(()=>onRequestContent.Invoke(PullDirection.Behind));
		pull.onBeginRequestPre.AddListener(()=>onRequestContent.Invoke(PullDirection.Front));
	}

	///<summary>
	///Ends the request, so the next drag asks again
	///</summary>
	public void Deactive(){
		GetComponent<PullRequest>().EndRequest();
	}
}
