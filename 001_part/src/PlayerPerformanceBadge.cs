using System;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's live badge in a multiplayer round: picture, score, and the special or power-up in use.
/// The main player's badge follows the points counter; an opponent's replays the performance
/// recorded with its score against the music time.
/// </summary>
public class PlayerPerformanceBadge : MonoBehaviour
{
    public static PlayerPerformanceBadge Main;

    [SerializeField] bool isMainPlayer;

    public WebImage picture;
    public TextMeshProUGUI scoreLabel;
    public GameObject specialIndicator;
    public Image powerUpIcon;

    [NonSerialized]
    public UserScoreData scoreData;

    private int nextSpecial;
    private int nextPowerUp;

    /// <summary>
    /// An opponent without a recorded performance earns its final score evenly along the level.
    /// </summary>
    public int CurrentScore
    {
        get
        {
            if (isMainPlayer)
                return PointsCounterUI.Instance.GetPoints();

            var performance = scoreData.performance;
            if (performance == null || performance.scores == null || performance.scores.Count == 0)
                return Mathf.RoundToInt(scoreData.score * LevelController.Instance.Progress);

            float time = LevelController.Instance.MusicTime;
            var reached = performance.scores.LastOrDefault(x => x.time <= time);
            return reached == null ? 0 : reached.score;
        }
    }

    void Awake()
    {
        if (isMainPlayer)
            Main = this;

        transform.localScale = Vector3.zero;
        specialIndicator.SetActive(false);
        powerUpIcon.gameObject.SetActive(false);
    }

    void Start()
    {
        if (isMainPlayer)
        {
            var user = LoginManager.Instance.UserData;
            picture.Url = user == null ? null : user.imageUrl;
        }
        else
        {
            picture.Url = scoreData.user == null ? null : scoreData.user.imageUrl;
        }
    }

    public void Show()
    {
        transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
    }

    void Update()
    {
        scoreLabel.text = CurrentScore.ToScoreString();

        if (!isMainPlayer && scoreData.performance != null)
            Replay(scoreData.performance);
    }

    /// <summary>
    /// Fires the opponent's specials and power-ups once the music reaches the time they were used.
    /// </summary>
    void Replay(PerformanceData performance)
    {
        float time = LevelController.Instance.MusicTime;

        while (performance.specials != null && nextSpecial < performance.specials.Count && performance.specials[nextSpecial].time <= time)
        {
            ActivateSpecial(performance.specials[nextSpecial].duration);
            nextSpecial++;
        }

        while (performance.powerUps != null && nextPowerUp < performance.powerUps.Count && performance.powerUps[nextPowerUp].time <= time)
        {
            var powerUp = PowerUpsManager.Instance.GetActive(performance.powerUps[nextPowerUp].id);
            if (powerUp != null)
                ActivatePowerUp(powerUp);
            nextPowerUp++;
        }
    }

    public void ActivateSpecial(float duration)
    {
        specialIndicator.SetActive(true);
        CancelInvoke(nameof(DeactivateSpecial));
        Invoke(nameof(DeactivateSpecial), duration);
    }

    void DeactivateSpecial()
    {
        specialIndicator.SetActive(false);
    }

    public void ActivatePowerUp(PowerUpActive powerUp)
    {
        powerUpIcon.sprite = powerUp.inventorySprite;
        powerUpIcon.gameObject.SetActive(true);
        CancelInvoke(nameof(DeactivatePowerUp));
        Invoke(nameof(DeactivatePowerUp), powerUp.activeDuration);
    }

    void DeactivatePowerUp()
    {
        powerUpIcon.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (Main == this)
            Main = null;
    }
}
