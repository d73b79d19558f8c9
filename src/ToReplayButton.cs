using UnityEngine;

public class ToReplayButton:MonoBehaviour{
}
