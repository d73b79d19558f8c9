using UnityEngine;

public class RankItem:MonoBehaviour{
}
