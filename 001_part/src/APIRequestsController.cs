using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Persistent singleton keeping the requests that failed with enqueueOnFail (the scores) and
/// sending them again, in order, once the server answers a ping. Nothing is sent while paused.
/// </summary>
public class APIRequestsController : MonoBehaviour
{
    public static APIRequestsController Instance;

    public bool isPaused;

    [SerializeField] private float retryInterval = 10f;

    private List<APIRequest> requests = new List<APIRequest>();

    public List<APIRequest> Requests
    {
        get { return requests; }
    }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator Start()
    {
        while (true)
        {
            // Real time, so a paused game (time scale 0) does not stop the retries.
            yield return new WaitForSecondsRealtime(retryInterval);

            if (!isPaused && requests.Count > 0)
                yield return SendQueue();
        }
    }

    public void AddToQueue(APIRequest request)
    {
        requests.Add(request);
    }

    public void Ping(Action<bool> result)
    {
        StartCoroutine(PingCoroutine(result));
    }

    private IEnumerator PingCoroutine(Action<bool> result)
    {
        var request = new UnityWebRequest(APIBase.API_BASE_URL);
        yield return request.SendWebRequest();

        // Any HTTP answer, error statuses included, means the server is reachable.
        result(request.responseCode > 0);
    }

    private IEnumerator SendQueue()
    {
        bool online = false;
        yield return PingCoroutine(success => online = success);
        if (!online)
            yield break;

        foreach (APIRequest request in requests.ToArray())
        {
            if (isPaused)
                yield break;

            // A failed request stays queued for the next round. Status -1 means the server took it
            // but its answer did not parse as the result type, so it is not sent again.
            bool sent = false;
            yield return APIBase.ExecuteRequest<bool>(request, false,
                _ => sent = true,
                error => sent = error != null && error.statusCode == -1);

            if (sent)
                requests.Remove(request);
        }
    }
}
