using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The source of one ranking list (a season, a kit's global or friends ranking). The RankController
/// runs RequestRanking and shows what it returns.
/// </summary>
public abstract class RankContentController : MonoBehaviour
{
    public RankController rankController;

    public abstract IEnumerator RequestRanking(Action<RankingData> success, Action<APIError> error);
}
