// Stand-in for Unity's standard-asset water PlanarReflection: a component that can be enabled/disabled, renders nothing.
using UnityEngine;

public class PlanarReflection : MonoBehaviour
{
}
