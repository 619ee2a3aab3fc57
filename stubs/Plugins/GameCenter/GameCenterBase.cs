// Stand-in for the Game Center plug-in base class: a plain MonoBehaviour.
using UnityEngine;

public class GameCenterBase : MonoBehaviour
{
}
