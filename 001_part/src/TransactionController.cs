/*
 * Flies coin images from one UI element to another through a scene-wide singleton, launching them
 * at a rising rate. Transfer starts a coroutine that creates all the coins hidden under the
 * source. It then launches them one by one with a fade in and out and a move to the target. Each
 * arrival bounces the target, reports the running count and plays a sound. The launch rate comes
 * from a local speed tweened from 16 to 500 over 4 s, and onFinish fires one move duration after
 * the last launch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TransactionController : MonoBehaviour
{
    public static TransactionController Instance;

    public GameObject coinPrefab;

    private const float MinSpeed = 16;
    private const float MaxSpeed = 500;

    protected void Awake()
    {
        // Each new instance replaces the static reference, and OnDestroy sets it back to null.
        TransactionController.Instance = this;   
    }

    public void Transfer(RectTransform from, RectTransform to, int coins, System.Action<int> onRemoveCoin = null, System.Action<int> onReceiveCoin = null, Action onFinish = null)
    {
        // The Vector3 converts to Vector2, so the defaults are a 30x30 source window and a 20x20
        // target window.
        Transfer(from, to, Vector2.one * 30, Vector3.one * 20, coins, onRemoveCoin, onReceiveCoin, onFinish);
    }

    public void Transfer(RectTransform from, RectTransform to, Vector2 fromWindow, Vector2 toWindow, int coins, System.Action<int> onRemoveCoin = null, System.Action<int> onReceiveCoin = null, Action onFinish = null)
    {
        StartCoroutine(StartTransference(from, to, coins, onRemoveCoin, onReceiveCoin, onFinish, fromWindow, toWindow));
    }

    private List<Image> InstantiateCoins(int count, RectTransform parent)
    {
        var coinItems = new List<Image>();
        for (int i = 0; i < count; i++)
        {
            var coin = Instantiate(coinPrefab);
            coin.transform.MoveToParentAndReset(parent);
            // Zero scale and zero alpha keep waiting coins invisible until their turn comes.
            coin.transform.localScale = Vector3.zero;
            var image = coin.GetComponent<Image>();
            image.color = image.color.WithAlpha(0);
            coinItems.Add(image);
        }
        return coinItems;
    }
    private Vector3 GetRandomPosition(Vector2 window)
    {
        // Picks a point in a window centred on zero; a 30x30 window gives x and y in [-15, 15].
        return new Vector2(UnityEngine.Random.Range(-window.x*0.5f, window.x*0.5f), UnityEngine.Random.Range(-window.y*0.5f, window.y*0.5f));
    }

    private IEnumerator StartTransference(RectTransform from, RectTransform to, int coinCount, System.Action<int> onRemoveCoin, System.Action<int> onReceiveCoin, Action onFinish, Vector2 fromWindow, Vector2 toWindow)
    {
        var speed = MinSpeed;
        var coins = this.InstantiateCoins(coinCount, from);
        float moveDuration = 0.6f;

        DOTween.To(()=> MinSpeed, val=> speed = val, MaxSpeed, 4f).SetEase(Ease.InOutSine);

        var fromPosition = from.position;
        var toPosition = to.position;
        var repeatCount = 0;
        Tween destinAnim = null;

        while (coins.Count > 0)
        {
            // The count is 1-based: with 5 coins, the first launch reports 1 and the last reports
            // 5. The same value goes to onReceiveCoin when that coin lands.
            var transferCount = coinCount - coins.Count + 1;
            if (onRemoveCoin != null)
            {
                onRemoveCoin(transferCount);
            }
            var coin = coins[0];
            coin.transform.localScale = Vector3.one;

            var fade = DOTween.Sequence();

            // The fade timeline totals moveDuration (0.12 s in, 0.36 s hold, 0.12 s out), so the
            // coin is destroyed about when its move ends.
            fade.Append(coin.DOFade(1, moveDuration * 0.2f).SetEase(Ease.InOutCubic));
            fade.AppendInterval(moveDuration * 0.6f);
            fade.Append(coin.DOFade(0, moveDuration * 0.2f).SetEase(Ease.InOutCubic));
            fade.AppendCallback(() => Destroy(coin.gameObject));
            fade.Play();

            var fromPosOffset = GetRandomPosition(fromWindow);
            coin.rectTransform.position = fromPosition;
            // The coin is first placed at the source's world position, and the random offset is
            // then added in anchored units.
            coin.rectTransform.anchoredPosition += new Vector2(fromPosOffset.x, fromPosOffset.y);

            // DOMove takes world coordinates, and the target jitter is the window scaled by
            // 0.0074, so a 20x20 window gives at most ±0.074 per axis.
            coin.rectTransform.DOMove(toPosition + GetRandomPosition(toWindow * 0.0074f), moveDuration).SetEase(Ease.InCubic).OnComplete(() =>
            {
                if (destinAnim != null)
                {
                    // Killing the previous bounce stops rapid arrivals from stacking scale tweens
                    // on the target.
                    destinAnim.Kill();
                }
                var seq = DOTween.Sequence();


                seq.Append(to.DOScale(1.1f, 0.1f));
                seq.Append(to.DOScale(1f, 0.2f));

                destinAnim = seq;

                if (onReceiveCoin != null)
                {
                    onReceiveCoin(transferCount);
                }

                AudioManager.Instance.PlayEffect(AudioManager.COIN);
            });
            coins.RemoveAt(0);
            // Several coins can launch between waits. After each wait, repeatCount becomes
            // ceil(speed/60): speed 500 gives 9 coins per 1/500 s wait, while speed 16 gives 1
            // coin per 1/16 s wait.
            repeatCount--;
            if (repeatCount <= 0)
            {
                yield return new WaitForSeconds(1/speed);
                repeatCount = Mathf.CeilToInt(speed/60);
            }
        }

        // Waiting one move duration lets the last launched coin land before onFinish runs.
        yield return new WaitForSeconds(moveDuration);
        if (onFinish != null)
        {
            onFinish();
        }
    }

    private void OnDestroy()
    {
        TransactionController.Instance = null;
    }
}
