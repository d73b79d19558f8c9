using UnityEngine;
using UnityEngine.Events;

public class UIPage:MonoBehaviour{
	public UnityEvent onShow = new UnityEvent();
}
