// Stand-in for Unity's standard-asset CombineChildren mesh batcher: added to terrain containers, combines nothing (nothing is drawn).
using UnityEngine;

public class CombineChildren : MonoBehaviour
{
}
