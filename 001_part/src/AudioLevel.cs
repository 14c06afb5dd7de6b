/*
 * Serializable record pairing a name with an AudioSource that is hidden from the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioLevel {
    public string name;

    [HideInInspector]
    public AudioSource source;
}
