/*
 * Staggers its child rows. Show reveals them top-down 0.15 s apart, and Hide hides them bottom-up
 * 0.1 s apart.
 */
using UnityEngine;
using DG.Tweening;

public class GameOverTable : MonoBehaviour
{
    GameOverTableRow[] rows;

	void Awake()
    {
        rows = GetComponentsInChildren<GameOverTableRow>();
	}

    public void Show(float delay = 0f)
    {
        float deltaDelay = 0.15f;

        for (int index = 0; index < rows.Length; index++)
            rows[index].Show(delay + deltaDelay * index);
    }

    public void Hide(float delay = 0f)
    {
        float deltaDelay = 0.1f;

        for (int index = 0; index < rows.Length; index++)
            rows[index].Hide(delay + deltaDelay * (rows.Length - index - 1));
    }
}
