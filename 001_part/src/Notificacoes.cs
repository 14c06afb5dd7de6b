/*
 * Start, Awake and Update are all empty, so this component does nothing at runtime.
 */
using UnityEngine;

public class Notificacoes : MonoBehaviour
{	
	void Start ()
	{	
		
	}
	
	void Awake()
	{
	}
	
	void Update ()
	{
	}
}
