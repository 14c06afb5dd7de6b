/*
 * Empty base component from which PanGesture and TapGesture derive.
 */
using UnityEngine;

public class Gesture : MonoBehaviour
{
	
}
