using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A group of tweens where Reset kills whatever is still running, so a new animation never fights
/// the previous one. Each Create returns a separate group, so one object may keep several.
/// </summary>
public class UniqueAnimations
{
    private readonly List<Tween> tweens = new List<Tween>();

    private UniqueAnimations()
    {
    }

    public static UniqueAnimations Create(GameObject owner)
    {
        return new UniqueAnimations();
    }

    public void Add(Tween tween)
    {
        // Finished tweens are dropped here so the group does not grow between resets.
        tweens.RemoveAll(x => !x.IsActive());
        tweens.Add(tween);
    }

    /// <summary>
    /// Kills without completing, so completion callbacks (for example a Destroy at the end of a
    /// hide) never run for an interrupted animation.
    /// </summary>
    public void Reset()
    {
        foreach (var tween in tweens)
        {
            tween.Kill(false);
        }
        tweens.Clear();
    }

    public void Pause()
    {
        foreach (var tween in tweens)
        {
            tween.Pause();
        }
    }

    public void Resume()
    {
        foreach (var tween in tweens)
        {
            tween.Play();
        }
    }
}
