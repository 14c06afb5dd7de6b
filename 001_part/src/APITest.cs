/*
 * Drives a test screen for the shared request controller. Buttons send a ping, a GET request or a
 * form POST, or flip the controller's pause flag. Update shows the pause state and the queued
 * request count on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class APITest : MonoBehaviour
{
    public Text pauseLabel;
    public Text logLabel;
    public Text queueCountLabel;

    public void Ping() {
        logLabel.text = "PING SENT!";
        // The label keeps the sent message until the callback overwrites it with the result, so a
        // ping that never answers leaves the sent text showing.
        APIRequestsController.Instance.Ping((bool success) => {
            logLabel.text = "PING RESULT = " + success;
        });
    }

    

    void Update()
    {
        pauseLabel.text = APIRequestsController.Instance.isPaused ? "PAUSED" : "RUNNING";
        queueCountLabel.text = "QUEUE SIZE = " + APIRequestsController.Instance.Requests.Count;
    }

    public void SendGetRequest()
    {
        StartCoroutine(APIBase.BaseWWW<bool>("http://tiles.example"));
    }

    public void SendPostRequest()
    {
        APIRequestForm form = new APIRequestForm();
        form.AddField("email", "test.user@example.com");
        form.AddField("password", "YOUR_PASSWORD");

        StartCoroutine(APIBase.BaseWWW<bool>("http://tiles.example/api/accounts/login", form));
    }
    public void TogglePause()
    {
        APIRequestsController.Instance.isPaused = !APIRequestsController.Instance.isPaused;
    }
}
