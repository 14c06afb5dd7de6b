/*
 * Removes its GameObject on Awake unless SuperTiles.IsDebug is true.
 */
using UnityEngine;

public class DestroyIfRelease : MonoBehaviour
{
    private void Awake()
    {
        if (!SuperTiles.IsDebug) 
          Destroy(gameObject);
    }   
}
