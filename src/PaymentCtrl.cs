/*
 * Runs the coin shop, the heart shop and a web payment flow for buying coins. Awake wires the shop
 * buttons: coin packs open a confirm panel whose pay button calls StartRequest, and heart packs
 * trade coins for lives locally. StartRequest posts a signed order. PaySuccess opens the returned
 * page in a UniWebView and starts polling the order status every two seconds. AfterPaySuccess
 * finishes on status 3 by running paySuccessAction, which adds the pending coins. Closing the page
 * stops the polling and leaves a short chain of delayed checks.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PaymentCtrl : MonoBehaviour
{
	public static PaymentCtrl instance;

	private string appKey = "YOUR_APP_KEY";
	private string appSecret = "YOUR_APP_SECRET";
	private string appServerSecret = "YOUR_APP_SERVER_SECRET";

	private string testUrl = "https://paymentcenter-test.example";
	public string realUrl = "https://paymentcenter.example";
	/// <summary>
	/// Base address for every request, set in Start from realUrl or testUrl.
	/// </summary>
	private string thisUrl = "";

	public UniWebView uniWebView;
	UniWebView currentWebView;
	public Button closeBtn;
	public GameObject paymentPanel;
	/// <summary>
	/// The order number returned by the server, not the locally generated app_order_id; every
	/// status query is made with it.
	/// </summary>
	string payingOrderId;
	int moneyAmount;
	int tokenAmount;

	public GameObject waitingObj;

	public Button payButton_final;
	public GameObject payPanelObj;
	public TextMeshProUGUI depositTxt;
	public TextMeshProUGUI depositCoinTxt; 
	public TextMeshProUGUI finalCoinTxt;
	public Button finalCloseBtn;
	public GameObject depositFailObj;
	public Button depositFailCloseBtn;

	Coroutine afterPayCoroutine;
	Coroutine detectPayCoroutine;
	/// <summary>
	/// Delayed status re-checks left after the page is closed. closeAction sets it to 1 and
	/// AfterPayCountdown counts it down.
	/// </summary>
	int retryTime;
	/// <summary>
	/// Order-creation attempts left. StartRequest resets it, and PaySuccess decrements it when the
	/// server answers without a webview step.
	/// </summary>
	int beforeRetryTime;

	bool isTest;

	/// <summary>
	/// Coins of the pack currently shown in the confirm panel. The coin pack's success callback
	/// reads this field when payment completes, not a value captured at click time.
	/// </summary>
	int shouldAddCoinNum;
	/// <summary>
	/// Built by OpenPayPanel. It runs when a click is released over an object named btn_close, or
	/// when the web view starts loading a URL that contains cancel.
	/// </summary>
	Action closeAction;
	public Action paySuccessAction;

	public GameObject shopDialog;
	public GameObject shopHeartDialog;
	public PayCapsule[] payCapsuleArray;
	public HeartCapsule[] heartCapsuleArray;
	public Button btn_openCoinShopMain;
	public Button btn_openCoinShop;
	public Button btn_closeCoinShop;
	public Button btn_openHeartShopMain;
	public Button btn_openHeartShop;
	public Button btn_closeHeartShop;
	public GameObject noLivesDialog;
	public Button btn_noLives;

	private void Awake()
	{
		instance = this;

		// Close pay panel when opening the game
		payPanelObj.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		depositFailObj.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		payPanelObj.SetActive(false);
		depositFailObj.SetActive(false);

		// The per-device user id is the Unix seconds at first launch. It is stored once and sent
		// as app_user_id on every request.
		if (!PlayerPrefs.HasKey("player_local_id")) 
			PlayerPrefs.SetInt("player_local_id", GetTimeStamp());

		for (int i = 0; i < payCapsuleArray.Length; i++)
		{
			// The copy gives each listener its own index, because a for loop shares one variable
			// across all iterations.
			int tempIndex = i;
			payCapsuleArray[i].dollarTxt.text = "$" + payCapsuleArray[i].dollarAmount.ToString();
			payCapsuleArray[i].coinTxt.text = payCapsuleArray[i].coinAmount.ToString();
			payCapsuleArray[i].payBtn.onClick.RemoveAllListeners();
			payCapsuleArray[i].payBtn.onClick.AddListener(delegate
			{
				OpenPurchasePanel(payCapsuleArray[tempIndex].dollarAmount, 
					payCapsuleArray[tempIndex].coinAmount, () => 
				{
					MoneyManager.Instance.AddMoney(shouldAddCoinNum);
				});
			});
		}

		for (int i = 0; i < heartCapsuleArray.Length; i++)
		{
			int tempIndex = i;
			heartCapsuleArray[i].heartTxt.text = heartCapsuleArray[i].heartAmount.ToString();
			heartCapsuleArray[i].coinTxt.text = heartCapsuleArray[i].coinAmount.ToString();
			heartCapsuleArray[i].payBtn.onClick.RemoveAllListeners();
			heartCapsuleArray[i].payBtn.onClick.AddListener(delegate
			{
				// Heart purchases are local. With too few coins nothing is deducted, and only the
				// heart shop dialog is activated.
				if (MoneyManager.Instance.tempMoney < heartCapsuleArray[tempIndex].coinAmount)
				{
					shopHeartDialog.SetActive(true);
					return;
				}

				// Coins are deducted by adding a negative amount: 50 coins for 1 heart with
				// tempMoney 80 leaves 30.
				MoneyManager.Instance.AddMoney(-heartCapsuleArray[tempIndex].coinAmount);
				LifeManager.Instance.LifeAdd(heartCapsuleArray[tempIndex].heartAmount);
			});
		}

		btn_openCoinShop.onClick.AddListener(() => 
		{
			shopDialog.SetActive(true);
		});

		btn_openCoinShopMain.onClick.AddListener(() =>
		{
			shopDialog.SetActive(true);
		});

		btn_closeCoinShop.onClick.AddListener(() =>
		{
			shopDialog.SetActive(false);
		});

		btn_openHeartShopMain.onClick.AddListener(() => 
		{
			shopHeartDialog.SetActive(true);
		});

		btn_openHeartShop.onClick.AddListener(() => 
		{
			shopHeartDialog.SetActive(true);
		});

		btn_closeHeartShop.onClick.AddListener(() =>
		{
			shopHeartDialog.SetActive(false);
		});

		btn_noLives.onClick.AddListener(() => 
		{
			noLivesDialog.SetActive(false);
			shopHeartDialog.SetActive(true);
		});
	}

	void Start()
	{
		if (isTest) 
		{
			thisUrl = testUrl;
			appKey = "YOUR_APP_KEY";
			appSecret = "YOUR_APP_SECRET";
		}
		else 
		{
			Debug.Log("not test");
			thisUrl = realUrl;
			appKey = "YOUR_APP_KEY";
			appSecret = "YOUR_APP_SECRET";
		}

		// Listeners added from script are cleared first, so a repeated Start does not stack close
		// handlers.
		finalCloseBtn.onClick.RemoveAllListeners();
		finalCloseBtn.onClick.AddListener(delegate { payPanelObj.SetActive(false); });

		depositFailCloseBtn.onClick.RemoveAllListeners();
		depositFailCloseBtn.onClick.AddListener(delegate { depositFailObj.SetActive(false); });
	}

	public void OpenPurchasePanel(int dollarCount, int coinCount, Action afterClickAction)
	{
		payPanelObj.SetActive(true);
		depositTxt.text = "$" + dollarCount.ToString();
		shouldAddCoinNum = coinCount;
		depositCoinTxt.text = shouldAddCoinNum.ToString();
		// Preview of the balance after the purchase: 120 held plus a 500-coin pack shows 620.
		finalCoinTxt.text = (MoneyManager.Instance.tempMoney + shouldAddCoinNum).ToString();

		payButton_final.onClick.RemoveAllListeners();
		payButton_final.onClick.AddListener(delegate 
		{
			// dollarCount is captured from this call, while shouldAddCoinNum is read when the
			// button is clicked.
			StartRequest(dollarCount, shouldAddCoinNum);
		});

		// This replaces any earlier callback, so only the most recently opened pack's action runs
		// on success.
		paySuccessAction = afterClickAction;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F1))
			PlayerPrefs.DeleteAll();

		if (Input.GetMouseButtonUp(0))
		{
			// Set up the new Pointer Event
			var m_EventSystem = EventSystem.current;
			var m_PointerEventData = new PointerEventData(m_EventSystem);
			//Set the Pointer Event Position to that of the mouse position
			m_PointerEventData.position = Input.mousePosition;

			//Create a list of Raycast Results
			List<RaycastResult> results = new List<RaycastResult>();

			//Raycast using the Graphics Raycaster and mouse click position
			m_EventSystem.RaycastAll(m_PointerEventData, results);

			//For every result returned, output the name of the GameObject on the Canvas hit by the Ray
			if (results.Count > 0)
			{
				// Only the topmost UI hit counts, so btn_close triggers closeAction only when
				// nothing else lies above it.
				if (results[0].gameObject.name == "btn_close") 
				{
					closeAction?.Invoke();
				}
			}
		}
	}

	public void StartRequest(int theMoneyAmount, int theTokenAmount)
	{
		beforeRetryTime = 5; // so that you wont attempt creating too many orders when there's an error
		waitingObj.SetActive(true);
		moneyAmount = theMoneyAmount;
		tokenAmount = theTokenAmount;
		// Each attempt gets a fresh order id.
		StartCoroutine(WebRequest(OrderId()));
	}

	public void AfterPayRequest()
	{
		afterPayCoroutine = StartCoroutine(AfterPayWebRequest(payingOrderId));
	}

	IEnumerator AfterPayCountdown()
	{
		// Trace: closeAction sets retryTime to 1 and queries at once. If the order is still
		// pending, this drops retryTime to 0 and queries again 1.5 s later. If it is still pending
		// after that, the next call only hides the waiting overlay.
		if (retryTime > 0)
		{
			retryTime--;
			yield return new WaitForSeconds(1.5f);

			// Stops the earlier query coroutine, if any, before starting the next one.
			if (afterPayCoroutine != null)
				StopCoroutine(afterPayCoroutine);

			AfterPayRequest();
		}
		else
			waitingObj.SetActive(false);
	}

	void StartDetectPay()
	{
		detectPayCoroutine = StartCoroutine(DetectPay());
	}

	IEnumerator DetectPay()
	{
		while (true)
		{
			// The query runs inline after each two-second wait, so this loop never has two queries
			// in flight. It runs until closeAction or a successful payment stops it.
			yield return new WaitForSeconds(2);
			yield return AfterPayWebRequest(payingOrderId);
		}
	}

	public int GetTimeStamp()
	{
		// Whole seconds since the Unix epoch, in UTC.
		return Convert.ToInt32((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
	}

	public string OrderId()
	{
		// Milliseconds since the epoch plus a random non-negative int, written as a decimal
		// string.
		long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds)
			+ UnityEngine.Random.Range(0, int.MaxValue);
		return timestamp.ToString();
	}

	public string GetNonce()
	{
		string pools = "1234567890qwertyuiopasdfghjklzxcvbnm";
		// Int Random.Range excludes its maximum, so the nonce is 7 to 19 characters drawn from the
		// 36 digits and lowercase letters.
		int length = UnityEngine.Random.Range(7, 20);
		string result = "";

		for (int i = 0; i < length; i++)
		{
			result += pools[UnityEngine.Random.Range(0, pools.Length)].ToString();
		}

		return result;
	}

	public string GetMD5Hash(string content)
	{
		// Create a new instance of the MD5CryptoServiceProvider object.
		MD5 md5Hasher = MD5.Create();

		// Convert the input string to a byte array and compute the hash.
		byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(content));

		// Create a new Stringbuilder to collect the bytes
		// and create a string.
		StringBuilder sb = new StringBuilder();

		// Loop through each byte of the hashed data 
		// and format each one as a hexadecimal string.
		for (int i = 0; i < data.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, so the 16-byte MD5 hash becomes 32
			// characters.
			sb.Append(data[i].ToString("x2"));
		}

		// Return the hexadecimal string.
		return sb.ToString();
	}

	/// <summary>
	/// Signs the request: keys are sorted, each Base64 key is followed by its Base64 value if the
	/// value is non-empty, each pair ends in &amp;, and appSecret is appended before the MD5 hash.
	/// </summary>
	public void AddSignature(JsonData theJsonData)
	{
		string[] keys = new string[theJsonData.Keys.Count];
		theJsonData.Keys.CopyTo(keys, 0);
		// Ordinal order compares character codes, so the result does not depend on culture;
		// app_key comes before nonce and timestamp.
		Array.Sort(keys, string.CompareOrdinal);
		StringBuilder stringBuilder = new StringBuilder();

		for (int i = 0; i < keys.Length; i++)
		{
			string base64Key = Convert.ToBase64String(Encoding.UTF8.GetBytes(keys[i]));
			// Example: a="x" and b="" give "YQ==eA==&Yg==&" followed by the secret.
			if (theJsonData[keys[i]].ToString() != "") 
			{
				string base64Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(theJsonData[keys[i]].ToString()));
				stringBuilder.Append(base64Key).Append(base64Value).Append('&');
			}
			else 
			{
				stringBuilder.Append(base64Key).Append('&');
			}
		}

		stringBuilder.Append(appSecret);

		string content = stringBuilder.ToString();
		string signature = GetMD5Hash(content).ToLower();
		// The signature is set after hashing, so it is not part of its own input; this must be the
		// last field added.
		theJsonData["signature"] = signature;
	}

	public void OpenPayPanel(string theUrl)
	{
		// Polling begins as soon as the page opens.
		StartDetectPay();
		waitingObj.SetActive(false);
		paymentPanel.SetActive(true);

		// Each payment gets a new web view made from the prefab.
		UniWebView theWebView = Instantiate(uniWebView, null);
		theWebView.OnPageStarted += delegate (UniWebView view, string url)
		{
			// A page whose URL contains cancel takes the same close path as the button.
			if (url.Contains("cancel"))
				closeAction?.Invoke();
		};
		currentWebView = theWebView;

		theWebView.SetUrl(theUrl);
		theWebView.Load(theUrl);
		theWebView.Show();
		closeBtn.onClick.RemoveAllListeners();
		// Closing stops polling and shows the waiting overlay, then calls InternalOnShouldClose
		// and hides the panel. It then queries once at once, with one delayed re-check allowed.
		closeAction = delegate ()
		{
			if (detectPayCoroutine != null) 
				StopCoroutine(detectPayCoroutine);
			currentWebView = null;
			waitingObj.SetActive(true);
			theWebView.InternalOnShouldClose();
			paymentPanel.SetActive(false);
			retryTime = 1;
			AfterPayRequest();
		};
	}

	private JsonData BaseJsonData()
	{
		JsonData jsonData = new JsonData();

		jsonData["timestamp"] = GetTimeStamp().ToString();
		jsonData["nonce"] = GetNonce();
		jsonData["app_key"] = appKey;
		jsonData["app_user_id"] = PlayerPrefs.GetInt("player_local_id").ToString();

		return jsonData;
	}

	private IEnumerator WebRequest(string theOrderId)
	{
		JsonData jsonData = BaseJsonData();
		jsonData["app_order_id"] = theOrderId;
		jsonData["amount"] = moneyAmount.ToString();
		jsonData["callback_url"] = "http://";
		AddSignature(jsonData);

		byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData.ToJson());
		// The signed fields go in the POST body as JSON.
		UnityWebRequest www = new UnityWebRequest(thisUrl + "/api/v1/payments/paypal");
		www.method = "POST";
		UploadHandler uploader = new UploadHandlerRaw(bodyRaw);
		www.uploadHandler = uploader;
		www.downloadHandler = new DownloadHandlerBuffer();
		www.SetRequestHeader("Content-Type", "application/json;charset=utf-8");

		yield return www.SendWebRequest();

		// On a network or HTTP error the overlay is hidden and no retry is made.
		if (www.isHttpError || www.isNetworkError)
		{
			Debug.LogError("web err " + www.error);
			waitingObj.SetActive(false);
		}
		else
		{
			PaySuccess(JsonMapper.ToObject(www.downloadHandler.text));
		}
	}

	private IEnumerator AfterPayWebRequest(string theOrderId)
	{
		JsonData jsonData = BaseJsonData();
		jsonData["order_no"] = theOrderId;
		AddSignature(jsonData);

		// The status query puts the same signed fields in the query string, in the JsonData key
		// order, with values appended as they are.
		string fullUrl = thisUrl + "/api/v1/client/orders/query?";
		int paramIndex = 0;
		foreach (string k in jsonData.Keys)
		{
			paramIndex++;
			// The first parameter follows the ? directly; the others are joined with &.
			if (paramIndex == 1)
				fullUrl += k + "=" + jsonData[k];
			else
				fullUrl += "&" + k + "=" + jsonData[k];
		}

		UnityWebRequest www = new UnityWebRequest(fullUrl);
		www.method = "GET";
		www.downloadHandler = new DownloadHandlerBuffer();
		www.SetRequestHeader("Content-Type", "application/json;charset=utf-8");

		yield return www.SendWebRequest();

		if (www.isHttpError || www.isNetworkError)
		{
			Debug.LogError("web err " + www.error);
			waitingObj.SetActive(false);
		}
		else
			AfterPaySuccess(JsonMapper.ToObject(www.downloadHandler.text));
	}

	private void PaySuccess(JsonData theJsonData)
	{
		// A status of 1 means the request was accepted. Any other status just hides the waiting
		// overlay.
		if (theJsonData["status"].ToString() == "1")
		{
			// Only a webview step brings a page to open. Other steps retry with a new order id:
			// starting from 5, up to four retries are made before the failure panel shows.
			if (theJsonData["data"]["step"].ToString() == "webview")
			{
				payingOrderId = theJsonData["data"]["order_no"].ToString();
				OpenPayPanel(theJsonData["data"]["url"].ToString());
			}
			else
			{
				beforeRetryTime--;
				if (beforeRetryTime > 0)
				{
					StartCoroutine(WebRequest(OrderId()));
				}
				else
				{
					waitingObj.SetActive(false);
					depositFailObj.SetActive(true);
				}
			}
		}
		else
			waitingObj.SetActive(false);
	}

	private void AfterPaySuccess(JsonData theJsonData)
	{
		if (theJsonData["status"].ToString() == "1")
		{
			// Order status 3 completes the purchase, 0 or 1 means it is still pending, and
			// anything else counts as a failure. int.Parse throws on non-numeric text.
			int payStatus = int.Parse(theJsonData["data"]["status"].ToString());

			if (payStatus == 3)
			{
				Debug.LogWarning("pay success !!");
				waitingObj.SetActive(false);
				paymentPanel.SetActive(false);
				// paySuccessAction adds the coins before the shop panels close.
				paySuccessAction?.Invoke();
				payPanelObj.SetActive(false);
				shopDialog.SetActive(false);

				if(detectPayCoroutine != null)
					StopCoroutine(detectPayCoroutine);

				if (currentWebView != null)
				{
					currentWebView.InternalOnShouldClose();
					currentWebView = null;
				}
			}
			else if(payStatus <= 1)
			{
				Debug.LogWarning("wait for more time");
				// While the page is open DetectPay keeps polling, so a delayed re-check is only
				// scheduled after the page has closed.
				if (!paymentPanel.activeSelf)
					StartCoroutine(AfterPayCountdown());
			}
			else
			{
				waitingObj.SetActive(false);
				depositFailObj.SetActive(true);
				Debug.LogWarning("pay fail !!");
			}
		}
		else
			waitingObj.SetActive(false);
	}

	/// <summary>
	/// True when any UI raycast target lies under the mouse.
	/// </summary>
	public bool IsPointerOverUI()
	{
		PointerEventData eventData = new PointerEventData(EventSystem.current);
		eventData.position = Input.mousePosition;
		List<RaycastResult> raysastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, raysastResults);
		return raysastResults.Count > 0;
	}

	/// <summary>
	/// Inspector entry for a coin pack: its price in whole dollars, the coins it grants, and its
	/// button and labels.
	/// </summary>
	[Serializable]
	public class PayCapsule
	{
		public Button payBtn;
		public int dollarAmount;
		public int coinAmount;
		public TextMeshProUGUI dollarTxt;
		public TextMeshProUGUI coinTxt;
	}

	/// <summary>
	/// Inspector entry for a heart pack: the hearts it grants and its price in coins.
	/// </summary>
	[Serializable]
	public class HeartCapsule
	{
		public Button payBtn;
		public int heartAmount;
		public int coinAmount;
		public TextMeshProUGUI heartTxt;
		public TextMeshProUGUI coinTxt;
	}
}
