/*
 * Runs a level editor track for one kit. It plays the kit's audio clip, advances musicTime each
 * frame and maps that time to track lines. While recording, pad taps become pads on LBTrack, and a
 * tap sound plays as playback passes lines with notes. It also loads existing level data from two
 * remote locations in turn and exports the track as a zip uploaded to S3. RebuildTrack has to run
 * before playing, because audioSource is created only inside PrepareAudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using Amazon.CognitoIdentity;

public class LevelBuilder : MonoBehaviour
{
	public static LevelBuilder Instance;

	// BPM
	public float BPM
	{
		// Returns 0 while no kit data is assigned.
		get { return kitData != null ? kitData.bpm : 0; }
	}

	// audio to be played
	[Header("About track")]
	public AudioClip audioClip;
	public KitData kitData;

	// audio source with track song
	private AudioSource audioSource;

	[Header("Configurations")]
	// container to all tehe tiles/tracks
	public Transform trackContainer;

	// audio source with sound effect of pressing the tile
	public AudioSource tapSource;

	// recording state
	private bool isRecording;

	// tracking of music time
	private float musicTime;


	/// <summary>
	/// The last line already checked for notes in Update, so each line is scanned at most once as
	/// time moves forward.
	/// </summary>
	private int lastPlayedLine;

	public float CalibrationDelay
	{
		get {
			return LBSettings.Delay;

		}
	}

	public float CalibratedTime
	{
		get {
			return musicTime + CalibrationDelay;
		}
	}

	/// <summary>
	/// Recording always includes playback. Setting true hides the seek bar, shows the record panel
	/// and starts playing; setting false reverses all three.
	/// </summary>
	public bool IsRecording 
	{
		get { return isRecording; }
		set
		{
			if (isRecording == value)
				return;

			isRecording = value;
			if (isRecording)
				StartRecording();
			else
				StopRecording();
		}
	}

	private bool isPlaying;
	/// <summary>
	/// The setter does not store the value itself; StartPlaying and StopPlaying set isPlaying.
	/// </summary>
	public bool IsPlaying
	{
		get { return isPlaying; }
		set
		{
			if (isPlaying == value)
				return;

			if (value)
				StartPlaying();
			else
				StopPlaying();
		}
	}

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Resets music time, track time and seek slider to zero, primes the audio source and rebuilds
	/// the track.
	/// </summary>
	public void RebuildTrack()
	{
		musicTime = 0;
		LBTrack.Instance.TrackTime = 0;
		LBTrackSeek.Instance.slider.value = 0;

		StartCoroutine(PrepareAudioSource());
		LBTrack.Instance.RebuildTrack();
	}

	/// <summary>
	/// Plays the clip at almost no volume until its time moves off zero, so the clip has really
	/// started. It then stops the clip and restores full volume.
	/// </summary>
	private IEnumerator PrepareAudioSource()
	{
		if(audioSource == null)
			audioSource = gameObject.AddComponent<AudioSource>();

		audioSource.clip = audioClip;
		audioSource.volume = 0.01f;
		audioSource.Play();

		while(audioSource.time == 0)
		{
			yield return null;
		}

		// Unless playing or recording started meanwhile.
		if (!isPlaying)
			audioSource.Stop();
		audioSource.volume = 1;
	}

	void Start ()
	{
		// initialize the AWS part 
		UnityInitializer.AttachToGameObject(this.gameObject);
		AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;

		// local reference to scaler
		var scaler = FindObjectOfType<CanvasScaler>();

		// get the scaling factor
		var normalScale = scaler.referenceResolution.x / scaler.referenceResolution.y;
		// Fits the track to the screen relative to the canvas reference aspect. For example, with
		// a 1080x1920 reference and a 1080x2340 screen: normalScale is 0.5625, 2340 × 0.5625 =
		// 1316.25, and the scale is 1080 / 1316.25 ≈ 0.82.
		var localScreenHeightRes = Screen.height * normalScale;
		var scaleFactor = (float)Screen.width / localScreenHeightRes;

		// do scale 
		trackContainer.localScale = Vector3.one * scaleFactor;
	}

	private void StartRecording()
	{
		LBTrackSeek.Instance.Hide();
		LBRecordPanel.Instance.Show();
		StartPlaying();
	}

	private void StopRecording()
	{
		LBTrackSeek.Instance.Show();
		LBRecordPanel.Instance.Hide();
		StopPlaying();
	}
	
	/// <summary>
	/// Playback always restarts from the start of the track, and the seek slider is locked while it
	/// runs.
	/// </summary>
	private void StartPlaying()
	{
		// reset local music time to the beggining of the track
		musicTime = 0;

		isPlaying = true;
		LBHeader.Instance.Collapse();
		LBTrackSeek.Instance.slider.interactable = false;
		audioSource.Play();
	}

	private void StopPlaying()
	{
		isPlaying = false;
		LBHeader.Instance.Expand();
		LBTrackSeek.Instance.slider.interactable = true;
		audioSource.Stop();
	}

	public void RecordPad(int column)
	{
		if (!IsRecording)
			return;
		
		// Taps arrive late by the calibration delay, so the delay is subtracted here;
		// CalibratedTime adds it instead. The style is a random value from 0 to 3, because the
		// integer Random.Range excludes its maximum.
		var time = musicTime - LBSettings.Delay;
		var line = GetTrackLine(time);
		var style = (Pad.Style)Random.Range(0, 4);
		LBTrack.Instance.SetPad(line, column, style);
	}

	public int GetTrackLine(float time)
	{
		var beatDuration = LBTrack.Instance.BeatDuration;
		var lineDuration = beatDuration / 8;
		var line = Mathf.RoundToInt(time / lineDuration);

		return Mathf.Clamp(line, 0, LBTrack.Instance.LineCount - 1);
	}

	/// <summary>
	/// musicTime grows by frame delta and not from audioSource.time; it only starts counting once
	/// the source reports a non-zero time. The seek percentage is musicTime divided by the clip
	/// length.
	/// </summary>
	private void Update()
	{
		// only gets the time of track if is playing and the audio source have started
		if(isPlaying && !Mathf.Approximately(audioSource.time, 0))
		{
			musicTime += Time.deltaTime;

			// update track seek bar
			var percentage = musicTime/audioClip.length;
			LBTrack.Instance.TrackTime = percentage;
			LBTrackSeek.Instance.slider.value = percentage;
		}

		// return if we are not playing the minigame on background or not wants effects from classic pads
		if(!LBSettings.WantsPadEffects || !isPlaying)
			return;

		// calculate the line according to the time
		var line = GetTrackLine(musicTime);
		var lineHaveNotes = false;
		// Scans every line passed since the previous frame across the four columns and stops at
		// the first non-empty pad. The tap sound therefore plays at most once per frame, even when
		// several lines were crossed.
		for(var i = lastPlayedLine + 1; !lineHaveNotes && i <= line; i++)
		{
			for(var j = 0; !lineHaveNotes && j < 4; j++)
			{
				var pad = LBTrack.Instance.GetPad(i, j);
				lineHaveNotes = !pad.IsEmpty;
			}
		}

		if(lineHaveNotes)
			tapSource.Play();

		// update last line played
		lastPlayedLine = line;
	}

	/// <summary>
	/// Tries the LevelBuilder zip first and falls back to the older JSON location only if that
	/// request fails. The loading alert is hidden in OnLoadLevelFinish.
	/// </summary>
	public void LoadLevelIfExistsOnServer()
	{
		AlertManager.Instance.ShowLoading("Buscando dados existentes", false, null);
		StartCoroutine(LoadLevelFromLevelBuilderStorage(null, () => 
		{ 
			StartCoroutine(LoadLevelFromOlderStorage()); 
		}));
	}

	/// <summary>
	/// On success, the zip is written under the temporary cache path, unzipped into a folder named
	/// after the kit id, and its level.json is parsed.
	/// </summary>
	IEnumerator LoadLevelFromLevelBuilderStorage(System.Action successCallback = null, System.Action errorCallback = null)
	{
		Debug.Log ("Looking for level data on LevelBuilder storage...");

		var urlFormat = "https://storage.example/LevelBuilder/{0}.zip";
		var url = string.Format (urlFormat, kitData.id);

		var www = new WWW (url);
		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {
			OnLoadLevelFinish (null);

			if (errorCallback != null)
				errorCallback ();

			yield break;
		}

		var zipDirectory = Application.temporaryCachePath + "/LevelBuilder";
		Directory.CreateDirectory (zipDirectory);
		var zipPath = zipDirectory + "/" + kitData.id + ".zip";
		var unzipPath = zipDirectory + "/" + kitData.id;

		File.WriteAllBytes (zipPath, www.bytes);
		ZipUtil.Unzip (zipPath, unzipPath);

		var jsonPath = unzipPath + "/level.json";
		var contents = File.ReadAllText (jsonPath);

		var data = JsonUtility.FromJson<LevelData> (contents);
		OnLoadLevelFinish (data);

		if (successCallback != null)
			successCallback ();
	}

	IEnumerator LoadLevelFromOlderStorage(System.Action successCallback = null, System.Action errorCallback = null)
	{
		Debug.Log ("Lokking for level data on older storage...");

		var urlFormat = "https://storage.example/CreatorLevelsAudios/{0}.json";
		var url = string.Format (urlFormat, kitData.id);

		var www = new WWW (url);
		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {
			OnLoadLevelFinish (null);

			if (errorCallback != null)
				errorCallback ();
			
			yield break;
		}

		var data = JsonUtility.FromJson<LevelData> (www.text);
		OnLoadLevelFinish (data);

		if (successCallback != null)
			successCallback ();
	}

	/// <summary>
	/// Always hides the loading alert. With null data nothing else changes. Otherwise the track is
	/// rebuilt and each tile colors the pad with the same beat, position and column; tiles with no
	/// matching pad are skipped.
	/// </summary>
	private void OnLoadLevelFinish(LevelData data)
	{
		AlertManager.Instance.HideLoading ();

		if (data == null) {
			Debug.Log ("No level data was found.");
			return;
		}
		
		RebuildTrack ();

		foreach (var tile in data.tiles) {
			var tileData = tile;
			var pad = LBTrack.Instance.Pads.Find (x => x.Beat == tileData.beat && x.Position == tileData.position && x.column == tileData.column);
			if (pad == null)
				continue;
						
			pad.SetColor (tile.color);
		}

		Debug.Log ("Level data found: " + data.tiles.Count + " tiles loaded.");
	}

	/// <summary>
	/// Writes the BPM and only the non-empty pads as pretty-printed JSON.
	/// </summary>
	private void ExportLevelJson(string path)
	{
		LevelData data = new LevelData ();
		data.bpm = BPM;
		data.tiles = new List<TileData>();

		foreach (var pad in LBTrack.Instance.Pads) {
			if (pad.IsEmpty)
				continue;

			var tile = pad.CreateTileData ();
			data.tiles.Add (tile);
		}

		var json = JsonUtility.ToJson (data, true);
		Debug.Log (json);
		File.WriteAllText (path, json);
	}

	/// <summary>
	/// Zips front.mp3, back.mp3 and the new level.json from the persistent LevelBuilder/Track
	/// folder, so both audio files are expected to be there already. The upload is asynchronous and
	/// its callback hides the loading alert, while the settings panel is hidden at once.
	/// </summary>
	public void ExportKit()
	{
		AlertManager.Instance.ShowLoading ("Exportando", false, null);

		var exportDirectory = Application.persistentDataPath + "/LevelBuilder/Track";
		var levelPath = exportDirectory + "/level.json";
		ExportLevelJson (levelPath);

		var files = new string[] { 
			exportDirectory + "/front.mp3", 
			exportDirectory + "/back.mp3", 
			levelPath
		};

		var zipPath = exportDirectory + "/export.zip";

		ZipUtil.Zip (zipPath, files);

		SendKitToS3 (zipPath);

		LBSettings.Instance.Hide ();
	}

	/// <summary>
	/// The object key has the same LevelBuilder/&lt;id&gt;.zip shape that
	/// LoadLevelFromLevelBuilderStorage reads. The callback reports success or failure through
	/// AlertManager.
	/// </summary>
	void SendKitToS3(string filePath)
	{
		CognitoAWSCredentials credentials = new CognitoAWSCredentials (
			"YOUR_COGNITO_IDENTITY_POOL_ID", RegionEndpoint.USEast1);

		AmazonS3Client client = new AmazonS3Client (credentials, 
			RegionEndpoint.GetBySystemName (RegionEndpoint.SAEast1.SystemName));  

		FileStream fileStream = new FileStream (filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		PutObjectRequest request = new PutObjectRequest ();
		request.BucketName = "example-bucket";
		request.Key = "LevelBuilder/" + kitData.id + ".zip";
		request.InputStream = fileStream;
		request.CannedACL = S3CannedACL.Private;

		var callback = new AmazonServiceCallback<PutObjectRequest, PutObjectResponse>((response) => {
			AlertManager.Instance.HideLoading ();

			if (response.Exception == null) {
				AlertManager.Instance.ShowMessage ("Kit enviado", "O kit foi enviado para o servidor.", null, null);
			} else {
				AlertManager.Instance.ShowMessage ("Erro ao enviar", "O kit não pode ser enviado para o servidor.", null, null);
			}
		});

		client.PutObjectAsync (request, callback);
	}

	private void OnDestroy()
	{
		Instance = null;
	}
}
