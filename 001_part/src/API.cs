/*
 * Wraps a game backend's HTTP endpoints as Unity coroutines that report through optional result
 * and error callbacks. Each endpoint method builds a URL from the base chosen by
 * SuperTiles.IsDebug, adds query parameters and optionally a form or JSON payload, and passes an
 * APIRequest to APIBase.ExecuteRequest. ExecuteRequest sends it, parses the JSON body with
 * JsonUtility into the requested type, and on failure parses an error envelope and can hand the
 * request to APIRequestsController's queue. Requests that need a token read the token stored in
 * UserPreferences at send time, and JWT-flagged requests post an HS512-signed token of their
 * payload instead of plain fields. A picture update runs in steps: fetch a signed upload URL, PUT
 * the JPEG there, then save the returned path on the account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

using UnityEngine.JWT;

/// <summary>
/// Error responses are read as an object whose "error" member holds the details; ExecuteRequest
/// parses failed bodies into this wrapper.
/// </summary>
[Serializable]
public class WrapperAPIError {
	public APIError error;
}

[Serializable]
public class APIError {
	/// <summary>
	/// ExecuteRequest overwrites this with the HTTP response code, or sets -1 when parsing a
	/// successful body throws.
	/// </summary>
	public long statusCode;
	public string name;
	public string[] messages;
	public string code;
}

public class API : APIBase {
	
	/// <summary>
	/// Posts to an auth callback URL outside API_BASE_URL, picking the staging or production host
	/// by the same debug flag, with the given token as the access_token query value.
	/// </summary>
	public static IEnumerator FacebookLoginWithToken(string token, Action<APITokenResult> result = null, Action<APIError> error = null) {
		
		string baseUrl = "https://next.api.tiles.example/auth/facebook-token/callback";
		string prodUrl = "https://api.tiles.example/auth/facebook-token/callback";
		string url = SuperTiles.IsDebug ? baseUrl : prodUrl;
		var param = new Dictionary<string, List<string>>();
		param.Add("access_token", new List<string>(){ token });
		
		// addToken is false, so no stored user token is added to the URL; only the passed token is
		// sent.
		return BaseWWW<APITokenResult>(url, paramns: param, addToken: false, result: result, error: error);
	}
	
	/// <summary>
	/// Runs two steps in order: request a signed upload URL, then upload and save the picture. If
	/// the first step fails, its error callback reports false and the coroutine stops.
	/// </summary>
	public static IEnumerator UpdatePicture(Texture2D texture, Action<bool> result) {
		PictureUpdateUrlResponse uploadPath = null;
		yield return GetPictureUpdateUrl(response => {
			uploadPath = response;
		}, error => {
			result(false);
		});
		
		// Also stops when the URL request fails. result(false) has already been called by the
		// error lambda, so the caller gets one report.
		if (uploadPath == null)
			yield break;
		
		yield return UpdatePicture(uploadPath, texture, result);
	}

	/// <summary>
	/// JsonUtility takes JSON keys from field names, so this serializes as {"imageUrl": path}.
	/// </summary>
	[Serializable] private class UpdatePicturePayload
	{
		public string imageUrl;
	}
	
	/// <summary>
	/// Resizes the texture with ResizeAsRect(100), encodes it as JPEG and PUTs the bytes to the
	/// signed URL. Only after a 200 from that upload does it PUT the stored path to the account.
	/// result is true only if both steps return 200.
	/// </summary>
	private static IEnumerator UpdatePicture(PictureUpdateUrlResponse updateData, Texture2D texture, Action<bool> result) {
		var headers = new Dictionary<string, string>() {
			{ "Content-Type", "image/jpeg" }
		};
		
		bool uploaded = false;
		
		byte[] bytes = texture.ResizeAsRect(100).EncodeToJPG();
		yield return SendS3File(url: updateData.signedUrl, data: bytes, headers: headers, result: success => {
			uploaded = success;
		});
		
		if (!uploaded) {
			result(false);
			yield break;
		}
		
		// Builds this URL by hand instead of through APIRequest, so it gets no Version header. It
		// reads UserToken at this moment, which is why Register swaps the token in before calling.
		string url = API_BASE_URL + "/accounts/me/edit?access_token=" + UserToken;
		string content = JsonUtility.ToJson(new UpdatePicturePayload() {
			imageUrl = updateData.path
		});
		
		var request = UnityWebRequest.Put(url, content);
		request.SetRequestHeader("Content-Type", "application/json");
		yield return request.SendWebRequest();
		
		result(request.responseCode == 200);
		request.Dispose();
	}
	
	/// <summary>
	/// Asks the backend where to upload. The response gives a signed URL for the PUT and the path
	/// that is saved on the account afterwards.
	/// </summary>
	private static IEnumerator GetPictureUpdateUrl(Action<PictureUpdateUrlResponse> result, Action<APIError> error = null) 
	{
		string url = API_BASE_URL + "/storage-credential/user-profile";
		return BaseWWW<PictureUpdateUrlResponse>(url, result: result, error: error);
	}

	public static IEnumerator GetClientData(Action<ClientData> result, Action<APIError> error = null)
	{
		string url = API_BASE_URL + "/accounts/me/client-data";
		return BaseWWW<ClientData>(url, result: result, error: error);
	}

	/// <summary>
	/// Serializes the data with DefaultJsonSerializer and sends it as a signed JWT. The parsed bool
	/// is discarded, and result fires only when the response parses without an exception.
	/// </summary>
	public static IEnumerator PostClientData(ClientData data, Action result, Action<APIError> error = null)
	{
		string url = API_BASE_URL + "/accounts/me/client-data";
		var jsonSerializer = new DefaultJsonSerializer();
		var jsonData = jsonSerializer.Serialize(data);
		return BaseWWW<bool>(url, result: _ => { result(); }, error: error, jwt: true, jwtPayload: jsonData);
	}
	
	/// <summary>
	/// Registers the account, logs in with the same credentials to get the new account's token, and
	/// uploads the picture under that token. Analytics.AccountCreated runs only after the
	/// registration call succeeds.
	/// </summary>
	public static IEnumerator Register(string name, string email, string password, Texture2D picture, Action<RegistrationResult> result, Action<APIError>error = null) {
		string url = API_BASE_URL + "/accounts/register";
		
		var form = new APIRequestForm();
		form.AddField("name", name);
		form.AddField("email", email);
		form.AddField("password", password);
		
		APIError apiError = null;
		bool success = false;
		
		// success turns true only if the response parses. Either a server error or a parse failure
		// takes the early exit, and error receives the APIError, which may be null.
		yield return BaseWWW<bool>(url, form, result: _ => { success = true; }, error: (APIError e) => { apiError = e; });
		if (apiError != null || !success) {
			if (error != null)
				error(apiError);
			yield break;
		}

		// success is reused to track the login. The login's error callback resets it, and the
		// login result's id field becomes the new token.
		var token = string.Empty;
		success = true;
		Analytics.AccountCreated();
		yield return LoginWithEmail(email, password,
			(EmailLoginResult res) => { token = res.id; },
			_ => { success = false; });
		
		// RegistrationResult(false) here means no image was uploaded, covering both a missing
		// picture and a failed login. The account itself already exists.
		if (picture == null || !success) {
			result(new RegistrationResult(false));
			yield break;
		}
		
		// Temporarily replaces the stored token so UpdatePicture authenticates as the new account.
		// The callback restores the previous token before reporting.
		string oldToken = UserToken;
		UserToken = token;
		
		yield return UpdatePicture(picture, ok => { 
			UserToken = oldToken;
			result(new RegistrationResult(ok)); 
		});
		
	}
	
	public static IEnumerator GetStorePricing(Action<StorePricingData> result, Action<APIError>error = null) {
		string url = API_BASE_URL + "/store";
		return BaseWWW<StorePricingData>(url, result: result, error: error);
	}

	/// <summary>
	/// Sends the score as a JWT-signed JSON body through BaseWWWEnqueue. There are no callbacks,
	/// and a failed send is queued for retry. The user field of UserScoreData is left unset.
	/// </summary>
	public static IEnumerator SendScore(int kitId, int score, float hits, int difficult, PerformanceData performance) {
		string url = API_BASE_URL + "/accounts/me/scores/save";

		var data = new UserScoreData() {
			kitId = kitId,
			score = score,
			hits = hits,
			difficult = difficult,
			performance = performance,
		};
		var json = JsonUtility.ToJson(data);
		return BaseWWWEnqueue(url, jwt: true, jwtPayload: json);
	}

	/// <summary>
	/// The enum is sent by its integer value; for example, a difficulty whose value is 2 becomes
	/// "difficult=2" in the query string.
	/// </summary>
	public static IEnumerator GetMultiplayerMatch(int kitId, GameDifficulty difficulty, Action<MultiplayerMatchData> result, Action<APIError> error = null) {
		string url = API_BASE_URL + "/kits/" + kitId + "/matches";
		var paramns = new Dictionary<string, List<string>>();
		paramns.Add("difficult", new List<string>() { ((int)difficulty).ToString() });
		return BaseWWW(url, result: result, error: error, paramns: paramns);
	}

	public static IEnumerator LoginWithEmail(string email, string password, Action<EmailLoginResult> result = null, Action<APIError> error = null) {
		string url = API_BASE_URL + "/accounts/login";
		var form = new APIRequestForm();
		form.AddField("email", email);
		form.AddField("password", password);
		return BaseWWW<EmailLoginResult>(url, form: form, result: result, error: error);
	}

	/// <summary>
	/// Query becomes "?access_token=&lt;token&gt;&amp;timestamp=&lt;value&gt;" when a token is
	/// stored, or just "?timestamp=&lt;value&gt;" when it is not.
	/// </summary>
	public static IEnumerator GetStats(long timestamp, Action<StatsData> result = null, Action<APIError> error = null) {
		string url = API_BASE_URL + "/stats";
		var paramns = new Dictionary<string, List<string>>();
		paramns.Add("timestamp", new List<string>() { timestamp.ToString() });
		yield return BaseWWW(url, paramns: paramns, result: result, error:error);
	}
	
	public static IEnumerator GetKitsList(long timestamp, int difficulty, Action<GetKitsData> result, Action<APIError> error = null)
	{
		string url = API_BASE_URL + "/v3/fetch";
		var paramns = new Dictionary<string, List<string>>();
		paramns.Add("timestamp", new List<string>() { timestamp.ToString() });
		paramns.Add("difficult", new List<string>() {difficulty.ToString()});
		// Parses into KitsListData and wraps it in GetKitsData before reporting. result is invoked
		// without a null check, so it must be supplied.
		yield return BaseWWW<KitsListData>(url, paramns: paramns, result: (KitsListData res) =>
		{
			var kds = new GetKitsData(res);
			result(kds);
		}, error: error);
	}

	/// <summary>
	/// No form is attached, so this is sent as a GET with the coin count in the query string.
	/// </summary>
	public static IEnumerator PatchUserCoins(int coins, Action<UserData> result = null, Action<APIError> error = null) {
		string url = API_BASE_URL + "/accounts/me/coins";
		var paramns = new Dictionary<string, List<string>>() {
			{ "id", new List<string>() { "me" } },
			{ "coins", new List<string>() { coins.ToString() } },
		};
		return BaseWWW<UserData>(url, paramns: paramns, result: result, error: error);
	}
	
	/// <summary>
	/// The form makes this a POST. The result value is whatever JsonUtility parses from the body as
	/// a bool.
	/// </summary>
	public static IEnumerator PostForgotPassword(string email, Action<bool> result = null, Action<APIError> error = null) {
		string url = API_BASE_URL + "/accounts/reset";
		var form = new APIRequestForm();
		form.AddField("email", email);
		return BaseWWW<bool>(url, form: form, result: result, error: error);
	}
	
	public static IEnumerator GetUserData(Action<UserData> result = null, Action<APIError> error = null) {
		string url = API_BASE_URL + "/accounts/me";
		var paramns = new Dictionary<string, List<string>>() {
			{ "id", new List<string>() { "me" } },
		};
		return BaseWWW<UserData>(url, paramns: paramns, result: result, error: error);
	}

	/// <summary>
	/// With the default empty timestamp, the URL still carries "timestamp=" with no value.
	/// </summary>
	public static IEnumerator GetPurchasesList(string timestamp = "", Action<PurchaseListData> result = null, Action<APIError> error = null){
		string url = API_BASE_URL + "/accounts/me/purchases/list";
		var paramns = new Dictionary<string, List<string>>() {
			{ "id", new List<string>() { "me" } },
			{ "timestamp", new List<string>() { timestamp } },
		};
		return BaseWWW<PurchaseListData>(url, paramns: paramns, result: result, error: error);
	}

	/// <summary>
	/// Combines a POST form holding the kit id with query parameters. The form decides the method,
	/// while the parameters and token go into the URL.
	/// </summary>
	public static IEnumerator PostPurchase(int kitId, Action<PurchaseData> result = null, Action<APIError> error = null){
		string url = API_BASE_URL + "/accounts/me/purchases";
		var form = new APIRequestForm();
		form.AddField("kitId", kitId);
		var paramns = new Dictionary<string, List<string>>() {
			{ "id", new List<string>() { "me" } },
		};
		return BaseWWW<PurchaseData>(url, form: form, paramns: paramns, result: result, error: error);
	}
	
	public static IEnumerator GetFriendsRanking(int kitId, int difficult, Action<RankingData> result, Action<APIError> error = null) {
		string url = API_BASE_URL + "/kits/" + kitId + "/ranking/friends";
		var paramns = new Dictionary<string, List<string>>();
		paramns.Add("difficult", new List<string>() {difficult.ToString()});
		return BaseWWW<RankingData>(url, paramns: paramns, result: result, error: error);
	}
	
	/// <summary>
	/// skip is passed as a query parameter for paging through the season ranking.
	/// </summary>
	public static IEnumerator GetSeasonRanking(int skip, Action<SeasonRankingData> result, Action<APIError> error = null) {
		string url = API_BASE_URL + "/seasons/ranking";
		var paramns = new Dictionary<string, List<string>>();
		paramns.Add("skip", new List<string>() {skip.ToString()});
		return BaseWWW<SeasonRankingData>(url, paramns: paramns, result: result, error: error);
	}
	
	public static IEnumerator GetGlobalRanking(int kitId, int difficult, Action<RankingData> result, Action<APIError> error = null) {
		string url = API_BASE_URL + "/kits/" + kitId + "/ranking";
		var paramns = new Dictionary<string, List<string>>();
		paramns.Add("difficult", new List<string>() {difficult.ToString()});
		return BaseWWW<RankingData>(url, paramns: paramns, result: result, error: error);
	}

	#region testUrl

	/// <summary>
	/// Appends the path to whichever base URL the debug flag currently selects.
	/// </summary>
	public static string URL()
	{
		return API_BASE_URL + "/api/";
	}

	#endregion
}

/// <summary>
/// Holds the shared request machinery: base URL selection, the stored user token, and the send,
/// parse and queue logic that all API calls go through.
/// </summary>
public class APIBase {

	public const string API_STAGING_URL    = "https://next.api.tiles.example/api";
	public const string API_PRODUCTION_URL = "https://api.tiles.example/api";
	
	/// <summary>
	/// Evaluated on every access, so a change to SuperTiles.IsDebug affects the next URL built.
	/// </summary>
	public static string API_BASE_URL { 
		get {
			return SuperTiles.IsDebug ? API_STAGING_URL : API_PRODUCTION_URL;
		}
	}
	
	/// <summary>
	/// HMAC key used by ExecuteRequest to sign every JWT request body.
	/// </summary>
	private static string JWTSecret = "YOUR_JWT_SECRET";
	
	/// <summary>
	/// Reads and writes the "user_token" preference; assigning null deletes the key, so the getter
	/// then returns null and FullUrl adds no access_token.
	/// </summary>
	public static string UserToken {
		get {
			return UserPreferences.GetString("user_token", null);
		}
		set {
			if (value == null)
				UserPreferences.DeleteString("user_token");
			else
				UserPreferences.SetString("user_token", value);
		}
	}
	
	/// <summary>
	/// Packs its arguments into an APIRequest and delegates to ExecuteRequest. queueIfFailed
	/// decides whether a failed request is handed to the retry queue.
	/// </summary>
	public static IEnumerator BaseWWW<T>(string url, APIRequestForm form = null,
		Dictionary<string, string> headers = null, Dictionary<string, List<string>> paramns = null, bool addToken = true,
		bool queueIfFailed = false, Action<T> result = null, Action<APIError> error = null, bool jwt = false, string jwtPayload = null) 
	{
		var request = new APIRequest(url: url, needsToken: addToken) {
			form = form,
			headers = headers, 
			paramns = paramns,
			usesJWT = jwt,
			jwtPayload = jwtPayload
		};
		yield return ExecuteRequest(request, queueIfFailed, result, error);
	}
	
	/// <summary>
	/// Fire-and-forget variant: no callbacks, the response is parsed as bool and ignored, and any
	/// failure queues the request.
	/// </summary>
	public static IEnumerator BaseWWWEnqueue(string url, APIRequestForm form = null, 
		Dictionary<string, string> headers = null,
		Dictionary<string, List<string>> paramns = null, bool addToken = true,
		bool jwt = false, string jwtPayload = null) {
		var request = new APIRequest(url: url, needsToken: addToken) {
			form = form,
			headers = headers,
			paramns = paramns,
			usesJWT = jwt,
			jwtPayload = jwtPayload
		};
		yield return ExecuteRequest<bool>(request, true);
	}

	public static IEnumerator ExecuteRequest<T>(APIRequest request, bool enqueueOnFail, Action<T> result = null, Action<APIError> error = null) {
		UnityWebRequest www = null;

		if (request.usesJWT)
		{
			// When no payload is given, builds a flat JSON object from the form items. Values for
			// which IsNumber reports true are left unquoted, so email=a and kitId=5 become
			// {"email":"a","kitId":5}. This branch reads request.form, so a JWT request needs
			// either a payload or a form.
			if (string.IsNullOrEmpty(request.jwtPayload))
			{
				request.jwtPayload = "{";

				for (int i = 0; i < request.form.items.Count; i++)
				{
					var item = request.form.items[i];

					var itemvalue = item.value.IsNumber() ? item.value : $"\"{item.value}\"";
					
					var fieldJson = $"\"{item.key}\":{itemvalue}";
					if (i > 0)
						request.jwtPayload += ",";
					request.jwtPayload += fieldJson;
				}

				request.jwtPayload += "}";
			}
			// The request carries only one form field, "encrypted", holding the signed token,
			// posted to FullUrl so the access token and query parameters still go in the URL.
			var jwt = JsonWebToken.Encode(request.jwtPayload, JWTSecret, JwtHashAlgorithm.HS512);
			
			WWWForm wwwF = new WWWForm();
			wwwF.AddField("encrypted", jwt);
			www = UnityWebRequest.Post(request.FullUrl, wwwF);
		}
		else
		{
			www = request.CreateWebRequest();
		}

		// The log text is in Portuguese and says a request is starting.
		if (SuperTiles.IsDebug) {
			Debug.Log("-> Inicando requisição: " + request.Method + " " + request.url);
		}
		
		yield return www.SendWebRequest();
		
		// A 301 shows a cancelable alert pointing to the app store, but processing goes on. The
		// response is still handled as success or failure below.
		if (www.responseCode == 301) {
			AlertManager.Instance.ShowCancelable(LanguageManager.GetText("app_api_old_alert_title"), LanguageManager.GetText("app_api_old_alert_message"), LanguageManager.GetText("app_api_old_alert_update_btn"), null, MainManager.OpenAppStore);
		}
		
		if (string.IsNullOrEmpty(www.error)) {
			
			string data = www.downloadHandler.text;
			Debug.Log("-> Requisição terminada: " + data);
			
			// A body JsonUtility cannot parse as T goes to error with statusCode -1 and the
			// exception text, and result is not called.
			try {
				T tSerial = JsonUtility.FromJson<T>(data);
				if (result != null)
					result(tSerial);
			} catch (Exception ex) {
				APIError apiError = new APIError();
				apiError.statusCode = -1;
				apiError.messages = new string[] {"An exception has occured: " + ex};

				if (error != null) 
					error(apiError);
			}

			www.Dispose();
			yield break;
		}

		// Logs the status code, the error and the raw body. The text is Portuguese for a request
		// error.
		Debug.LogError("-> Erro na requisição (" + www.responseCode + " - " + www.error + "):\n" + www.downloadHandler.text);

		WrapperAPIError errorObj = null;
		try {
			errorObj = JsonUtility.FromJson<WrapperAPIError>(www.downloadHandler.text);
		} catch (Exception) {
			// A body that is no JSON (an error page) leaves the error empty.
		}
		// The parsed code from the body is replaced by the actual HTTP status.
		if (errorObj != null && errorObj.error != null) {
			errorObj.error.statusCode = www.responseCode;
		}
		www.Dispose();
		
		// error receives null when the body could not be parsed into the wrapper or had no error
		// member.
		if (error != null)
			error(errorObj == null ? null : errorObj.error);

		// Queued after the error callback has already run, so callers learn of the failure even if
		// a later retry succeeds.
		if (enqueueOnFail) {
			APIRequestsController.Instance.AddToQueue(request);
		}
	}
	
	/// <summary>
	/// PUTs raw bytes to a presigned URL with optional headers. Success means exactly HTTP 200.
	/// </summary>
	public static IEnumerator SendS3File(string url, byte[] data, Dictionary<string, string> headers = null, Action<bool> result = null, Action<float> onUploadProgress = null) {
		UnityWebRequest request = UnityWebRequest.Put(url, data);
		
		if (headers != null)
			foreach (string key in headers.Keys) {
				request.SetRequestHeader(key, headers[key]);			
			}
		
		var operation = request.SendWebRequest();
		
		// Polls progress once per frame only when a progress callback is given. Otherwise it just
		// waits on the operation.
		if (onUploadProgress != null)
			while (!request.isDone) {
				onUploadProgress(request.uploadProgress);
				 yield return null;
			}
		
		yield return operation;
		
		Debug.Log("S3 url = " + url);
		Debug.Log("Upload image to S3 response = " + request.responseCode);
		
		var code = request.responseCode;
		request.Dispose();
		if (result != null)
			result(code == 200);
	}
	
}

#region API Data

#region API Request

/// <summary>
/// Describes one call: the URL, query parameters, an optional form or JWT payload, and extra
/// headers. It can be rebuilt into a web request any number of times, which the retry queue relies
/// on.
/// </summary>
[Serializable]
public class APIRequest {

	public readonly string url;
	
	/// <summary>
	/// When false, FullUrl never adds access_token, even if a user token is stored.
	/// </summary>
	public readonly bool needsToken = true;

	public APIRequestForm form;
	public Dictionary<string, string> headers;
	public Dictionary<string, List<string>> paramns;
	public bool usesJWT;
	public string jwtPayload;
	
	public APIRequest(string url, bool needsToken) {
		this.url = url;
		this.needsToken = needsToken;
	}

	/// <summary>
	/// Reports POST for a form or a JWT payload. CreateWebRequest itself looks only at form, and
	/// the JWT path is built in ExecuteRequest.
	/// </summary>
	public string Method {
		get {
			if (form != null || usesJWT)
				return "POST";
			return "GET";
		}
	}
	
	/// <summary>
	/// Returns a fresh copy each time so the caller's dictionary is not modified. Because Add
	/// throws on duplicate keys, callers must not pass their own "Version" header.
	/// </summary>
	public Dictionary<string, string> Headers {
		get {
			Dictionary<string, string> h;
			if (headers != null)
				h = new Dictionary<string, string>(headers);
			else 
				h = new Dictionary<string, string>();
			h.Add("Version", "2");
			return h;
		}
	}

	/// <summary>
	/// Starts with "?" and switches to "&amp;" after the first pair. For example, url "/stats",
	/// token "abc" and timestamp=5 give "/stats?access_token=abc&amp;timestamp=5". Values are
	/// appended as given, without escaping.
	/// </summary>
	public string FullUrl {
		get {
			
			string url = this.url;
			string separator = "?";
			
			if (needsToken) {
				string token = APIBase.UserToken;
				if (token != null) {
					url += separator + "access_token=" + token;
					separator = "&";
				}
			}

			// Each value in a key's list becomes a separate "key=value" pair, so repeated keys are
			// possible.
			if (paramns != null) {
				foreach (string key in paramns.Keys) {
					foreach (string value in paramns[key]) {
						url += separator + key + "=" + value;
						separator = "&";
					}
				}
			}
			
			return url;
		}
	}

	/// <summary>
	/// Builds a legacy WWW request: a POST with the form bytes and headers when a form exists,
	/// otherwise a plain GET with no extra headers.
	/// </summary>
	public WWW CreateWWW() {
		string url = FullUrl;
		if (form != null) {
			var bytes = CreateWWWForm().data;
			return new WWW(url, bytes, Headers);
		}
		return new WWW(url);
	}
	
	private UnityWebRequest CreateGETRequest()
	{
		// The bare constructor issues a GET, and PrepareRequest attaches the buffer needed to read
		// the response text.
		var req = new UnityWebRequest(FullUrl);
		PrepareRequest(req);
		return req;
	}

	private UnityWebRequest CreatePOSTRequest()
	{
		var form = CreateWWWForm();
		var req = UnityWebRequest.Post(FullUrl, form);
		PrepareRequest(req);
		return req;
	}

	/// <summary>
	/// Installs a buffer download handler so ExecuteRequest can read downloadHandler.text, then
	/// copies in the headers, including the Version header.
	/// </summary>
	private void PrepareRequest(UnityWebRequest request)
	{
		request.downloadHandler = new DownloadHandlerBuffer();
		foreach (var h in Headers)
		{
			request.SetRequestHeader(h.Key, h.Value);
		}
	}

	public UnityWebRequest CreateWebRequest()
	{
		if (form != null)
			return CreatePOSTRequest();
		return CreateGETRequest();
	}

	/// <summary>
	/// Copies each form item as a string field into a WWWForm. Must be called only when form is
	/// set.
	/// </summary>
	private WWWForm CreateWWWForm() {
		var form = new WWWForm();
		foreach (APIRequestFormItem f in this.form.items) {
			form.AddField(f.key, f.value);
		}
		return form;
	}
	
}

[Serializable]
public class APIRequestFormItem {
	public string key;
	public string value;
}

#endregion

# region API data

/// <summary>
/// Sent by SendScore and returned inside multiplayer matches, where the user field identifies the
/// player.
/// </summary>
[Serializable]
public class UserScoreData {
	public int kitId;
	public int score;
	public float hits;
	public int difficult;
	public UserData user;
	public PerformanceData performance;
}

[Serializable]
public class MultiplayerMatchData {
	public UserScoreData[] matches;
}

[Serializable]
public class StoreCurrencyPriceData {
	public StoreItemPrice price;
	public StoreItemPrice amount;
	public int image;
}

[Serializable]
public class StoreItemData {
	public string key;
	public StorePriceType type;
}

[Serializable]
public class StorePowerUpPriceData {
	public StoreItemData item;
	public StoreItemPrice price;
	public int duration;
}

[Serializable]
public class StorePricingData {
	public StoreOfferData[] offers;
	public StoreCurrencyPriceData[] currencyPrices;
	public StorePowerUpPriceData[] powerUpPrices;
}

[Serializable]
public class StoreOfferData {
	public StoreItemPrice price;
	public StoreItemData[] items;
	/// <summary>
	/// Kept as the raw string from the JSON; it is not parsed here.
	/// </summary>
	public string expireAt;
	public bool isDeleted;
}

[Serializable]
public class APITokenResult {
	/// <summary>
	/// Starts empty rather than null, so a response without the field still gives a string.
	/// </summary>
	public string access_token = string.Empty;
	public string userId;
}

[Serializable]
public class RegistrationResult {
	/// <summary>
	/// True only when the registration flow uploaded and saved the picture. It says nothing about
	/// whether the account was created.
	/// </summary>
	public bool imageUploaded;

	public RegistrationResult(bool imageUploaded) {
		this.imageUploaded = imageUploaded;
	}
}

[Serializable]
public class KitsData {
	[SerializeField]
	public long Timestamp;

	[SerializeField]
	public List<Kit> Kits = new List<Kit>();
}

/// <summary>
/// Timestamp starts at "0", and kit purchase counts are keyed by string.
/// </summary>
[Serializable]
public class PurchasesData {
	[SerializeField]
	public Dictionary<string, int> KitsPurchased = new Dictionary<string, int>();
	[SerializeField]
	public string Timestamp = "0";
}

[Serializable]
public class PurchaseListData{
	public List<PurchaseListItemData> result;
	/// <summary>
	/// Returned by the server with the list, presumably to pass back as GetPurchasesList's
	/// timestamp on the next request.
	/// </summary>
	public long timestamp;
}

[Serializable]
public class PurchaseListItemData{
	public int kitId;
	public string id;
}

[Serializable]
public class EmailLoginResult {
	/// <summary>
	/// Register uses this id as the account's access token.
	/// </summary>
	public string id;
	public string userId;
}

[Serializable]
public class PictureUpdateUrlResponse {
	/// <summary>
	/// signedUrl is the upload target for SendS3File, and path is what UpdatePicture saves as the
	/// account's imageUrl.
	/// </summary>
	public string signedUrl;
	public string path;
}

[Serializable]
public class ClientData
{
	public int coins;
	public int gems;
	/// <summary>
	/// Each entry pairs a power-up id with a count; the array is serialized together with coins and
	/// gems by PostClientData.
	/// </summary>
	public ClientDataPowerUpActive[] activePowerUps;
}

[Serializable]
public class ClientDataPowerUpActive
{
	public string id;
	public int count;
}

#endregion

#endregion
