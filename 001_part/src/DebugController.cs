/*
 * Static logging entry points whose bodies are empty, so every message passed in is dropped.
 */
using UnityEngine;

public class DebugController
{
    public static bool ShouldLog = false;
    
    public static void Log(string message)
    {
    }

    public static void LogError(string message)
    {
    }

    public static void LogWarning(string message)
    {
    }
}
