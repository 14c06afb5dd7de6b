/*
 * Track picker. On Start it fetches a JSON list of kits, builds one row per kit with separators
 * between them, and shows the window. Pressing a row downloads that kit's zip and unpacks it under
 * persistentDataPath. It then loads mix.mp3 as an AudioClip and hands the kit and clip to
 * LevelBuilder, which rebuilds the track before the window hides. A failed zip or list download is
 * logged and leaves the window open.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shape of the list JSON: one audios array that JsonUtility fills with KitData entries.
/// </summary>
class LBTrackDownloaderData {
	public KitData[] audios = new KitData[0];
}

public class LBTrackDownloader : MonoBehaviour {

	public static LBTrackDownloader Instance;

	public Image background;
	public RectTransform window;
	public GameObject rowPrefab;
	public GameObject separatorPrefab;
	public Transform rowsContainer;
	CanvasGroup windowCanvasGroup;
	CanvasGroup canvasGroup;
	/// <summary>
	/// Empty until the list arrives, so no rows are built before then.
	/// </summary>
	KitData[] kits = new KitData[0];
	List<LBTrackDownloaderRow> rows = new List<LBTrackDownloaderRow>();

	#region LifeCycle

	void Awake() {
		Instance = this;
		windowCanvasGroup = window.GetComponent<CanvasGroup>();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void Start() {
		StartCoroutine(DownloadList());
		// Shows the window right away, so it can appear empty while the list downloads.
		Show();
	}

	#endregion

	void ReloadRows() {
		ClearRows();
		InstantiateRows();
	}

	void ClearRows() {
		// Destroy is deferred, so childCount does not shrink during the loop.
		for (int i = 0; i < rowsContainer.childCount; i++) {
			Destroy(rowsContainer.GetChild(i).gameObject);
		}
		rows.Clear();
	}

	void InstantiateRows() {
		for (int i = 0; i < kits.Length; i++) {
			// A separator goes before every row except the first, so n kits give n-1 separators.
			if (i != 0) {
				InstantiateSeparator();
			}
			InstantiateRow(kits[i]);
		}
	}

	void InstantiateSeparator() {
		GameObject clone = Instantiate(separatorPrefab);
		clone.transform.MoveToParentAndReset(rowsContainer);
	}

	void InstantiateRow(KitData data) {
		GameObject clone = Instantiate(rowPrefab);
		clone.transform.MoveToParentAndReset(rowsContainer);
		LBTrackDownloaderRow row = clone.GetComponent<LBTrackDownloaderRow>();
		row.kitData = data;
		row.onPress = OnRowPress;
		rows.Add(row);
	}

	void OnRowPress(LBTrackDownloaderRow row) {
		StartCoroutine(DownloadTrack(row.kitData));
	}

	IEnumerator DownloadTrack(KitData kitData) {
		AlertManager.Instance.ShowLoading("Baixando");
		// The kit id fills the folder slot of the download address.
		string urlFormat = "https://kits.example/LevelsAudios/Levels/{0}/audios.zip";
		string url = string.Format(urlFormat, kitData.id);
		string baseDirectory = Application.persistentDataPath + "/LevelBuilder";
		string zipPath = baseDirectory + "/track.zip";
		string unzipPath = baseDirectory + "/Track";

		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Download track error: " + www.error);
			AlertManager.Instance.HideLoading();
			yield break;
		}

		// Creates the folder before writing, because WriteAllBytes fails on a missing directory.
		// Each download overwrites track.zip.
		Directory.CreateDirectory(baseDirectory);
		File.WriteAllBytes(zipPath, www.bytes);
		ZipUtil.Unzip(zipPath, unzipPath);

		// Loads the unpacked mix through a file URL so WWW can decode it into a clip.
		www = new WWW("file://" + unzipPath + "/mix.mp3");
		yield return www;

		var audioClip = www.GetAudioClip();

		AlertManager.Instance.HideLoading();

		// Kit and clip are set before the rebuild so it sees them; LBTrack's beat count reads this
		// clip's length.
		LevelBuilder.Instance.kitData = kitData;
		LevelBuilder.Instance.audioClip = audioClip;
		LevelBuilder.Instance.RebuildTrack();
		LevelBuilder.Instance.LoadLevelIfExistsOnServer();
		Hide();
	}

	public void ReloadList() {
		AlertManager.Instance.ShowLoading("Buscando kits");
		StartCoroutine(DownloadList());
	}

	public IEnumerator DownloadList() {
		string url = "https://kits.example/LevelsAudios/Levels/audios.json";

		WWW www = new WWW(url);
		yield return www;

		// The loading alert is hidden before the error check, so it closes on both success and
		// failure.
		AlertManager.Instance.HideLoading();

		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogWarning("Error downloading tracks list: " + www.error);
			yield break;
		}

		string contents = www.text;

		// JsonUtility cannot parse a top-level array, so the list is read into the wrapper class.
		var data = JsonUtility.FromJson<LBTrackDownloaderData>(contents);
		kits = data.audios;
		ReloadRows();
	}

	public void Hide() {
		// Turning off blocksRaycasts lets input pass through while the window fades and shrinks to
		// 0.8 scale.
		canvasGroup.blocksRaycasts = false;
		background.raycastTarget = false;
		background.DOFade(0f, 0.4f).SetEase(Ease.OutCubic);
		windowCanvasGroup.DOFade(0f, 0.4f).SetEase(Ease.OutCubic);
		window.DOScale(Vector3.one * 0.8f, 0.4f).SetEase(Ease.OutCubic);
	}

	public void Show() {
		canvasGroup.blocksRaycasts = true;
		background.raycastTarget = true;
		background.DOFade(0.8f, 0.4f).SetEase(Ease.OutCubic);
		windowCanvasGroup.DOFade(1f, 0.4f).SetEase(Ease.OutCubic);
		window.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutCubic);
	}

	void OnDestroy() {
		Instance = null;
	}

}
