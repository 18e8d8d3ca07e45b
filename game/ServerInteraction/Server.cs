using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using ServerInteraction.Objects;
using Statistics.Utility;
using UnityEngine;

namespace ServerInteraction
{
	/// <summary>
	/// The game's client of its server at AppConfig.SERVER_URL. Every request is a JSON POST to
	/// SERVER_URL/method?sid=session id, answered with JSON. There is no session id until the first
	/// request of the run logs in; a failed login leaves it empty and the next request tries again.
	/// </summary>
	public static class Server
	{
		public static ServerConnector serverConnector;

		static string sid;
		static int currentGroup;
		static string sessionNumber;

		public static bool IsLogin
		{
			get { return !string.IsNullOrEmpty(sid); }
		}

		public static string Sid
		{
			get { return sid; }
		}

		/// <summary>
		/// The test group the server put the player in at login.
		/// </summary>
		public static int CurrentGroup
		{
			get { return currentGroup; }
		}

		/// <summary>
		/// One number for the whole run, taken on first use.
		/// </summary>
		public static string SessionNumber
		{
			get
			{
				if (sessionNumber == null)
				{
					sessionNumber = StatManager.SessionNumber;
				}
				return sessionNumber;
			}
		}

		static ServerConnector Connector
		{
			get
			{
				if (!serverConnector)
				{
					GameObject go = new GameObject("ServerConnector");
					UnityEngine.Object.DontDestroyOnLoad(go);
					serverConnector = go.AddComponent<ServerConnector>();
					serverConnector.isDebug = Debug.isDebugBuild;
				}
				return serverConnector;
			}
		}

		/// <summary>
		/// The messages are JSON already; they go as one array.
		/// </summary>
		public static void SendAnalytics(List<string> messages, Action<bool> onSent)
		{
			string batch = "[" + string.Join(",", messages.ToArray()) + "]";
			Request<ResponseObject>("analytics", batch, (answer) =>
			{
				if (onSent != null)
					onSent(answer != null && answer.success);
			});
		}

		/// <summary>
		/// Tier -1 marks a minigame, whose number goes in level.
		/// </summary>
		public static void SendScore(int tier, int level, int score, int time, int shots, Action<bool> onSent)
		{
			ScoreRequestObject request = new ScoreRequestObject()
			{
				tier = tier,
				level = level,
				score = score,
				time = time,
				shots = shots,
				social_id = FB.IsLoggedIn ? FB.UserId : string.Empty
			};
			Request<ResponseObject>("score", request.Serialize(), (answer) =>
			{
				if (onSent != null)
					onSent(answer != null && answer.success);
			});
		}

		/// <summary>
		/// The answer maps Facebook id to best score; ids without one are left out, and so are the
		/// ids of a part the server did not answer.
		/// </summary>
		public static void GetFriendResultsForLevel(int tier, int level, string[] facebookIds, Action<Dictionary<string, int>> onResults)
		{
			Connector.StartCoroutine(FriendResults(tier, level, facebookIds, onResults));
		}

		public static void PaymentConfirm(string productId, string receipt, string signature, int amount, Action<string, bool, int, string> onConfirm)
		{
			PaymentConfirmRequestObject request = new PaymentConfirmRequestObject()
			{
				product_id = productId,
				receipt = receipt,
				signature = signature,
				amount = amount
			};
			Request<ResponseObject>("payment_confirm", request.Serialize(), (answer) =>
			{
				if (answer == null)
					onConfirm(productId, false, amount, "no answer from the server");
				else
					onConfirm(productId, answer.success, amount, answer.reason);
			});
		}

		static IEnumerator FriendResults(int tier, int level, string[] facebookIds, Action<Dictionary<string, int>> onResults)
		{
			Dictionary<string, int> results = new Dictionary<string, int>();
			// The server takes a limited number of ids a request, so a long list is asked in parts.
			int partSize = ServerConstants.MAX_NUMBER_OF_FACEBOOK_IDS_FOR_LEVEL_RESULT_REQUEST;
			for (int first = 0; first < facebookIds.Length; first += partSize)
			{
				string[] part = new string[Math.Min(partSize, facebookIds.Length - first)];
				Array.Copy(facebookIds, first, part, 0, part.Length);
				FriendResultsRequestObject request = new FriendResultsRequestObject()
				{
					tier = tier,
					level = level,
					ids = part
				};
				FriendResultsResponseObject answer = null;
				yield return Connector.StartCoroutine(Send<FriendResultsResponseObject>("friends_results", request.Serialize(), (a) => answer = a));
				if (answer != null && answer.success && answer.results != null)
				{
					foreach (KeyValuePair<string, int> result in answer.results)
					{
						results[result.Key] = result.Value;
					}
				}
			}
			onResults(results);
		}

		static void Request<T>(string method, string body, Action<T> onAnswer) where T : ResponseObject
		{
			Connector.StartCoroutine(Send(method, body, onAnswer));
		}

		/// <summary>
		/// Logs in first when there is no session; answers null when there is still none or the
		/// request fails.
		/// </summary>
		static IEnumerator Send<T>(string method, string body, Action<T> onAnswer) where T : ResponseObject
		{
			if (!IsLogin)
			{
				yield return Connector.StartCoroutine(Login());
			}
			if (!IsLogin)
			{
				onAnswer(null);
				yield break;
			}
			WWW www = Post(method + "?sid=" + WWW.EscapeURL(sid), body);
			yield return www;
			onAnswer(Answer<T>(www));
		}

		static IEnumerator Login()
		{
			ServerConnector connector = Connector;
			if (connector.loggingIn)
			{
				while (connector && connector.loggingIn)
				{
					yield return null;
				}
				yield break;
			}
			connector.loggingIn = true;
			LoginRequestObject request = new LoginRequestObject()
			{
				uid = SystemInfo.deviceUniqueIdentifier,
				device_ids = Utility.Utility.DeviceIds,
				social_id = FB.IsLoggedIn ? FB.UserId : string.Empty,
				bundle_id = AppConfig.GET_BUNDLE_ID,
				client_version = ServerConstants.CLIENT_VERSION,
				platform = Application.platform.ToString(),
				session_number = SessionNumber
			};
			WWW www = Post("login", request.Serialize());
			yield return www;
			LoginResponseObject answer = Answer<LoginResponseObject>(www);
			if (answer != null && answer.success && !string.IsNullOrEmpty(answer.sid))
			{
				sid = answer.sid;
				currentGroup = answer.group;
				InappController.ParseRealPrices(answer.products);
			}
			else if (connector.isDebug)
			{
				Debug.LogWarning("Login to server failed: " + (www.error ?? (answer == null ? www.text : answer.reason)));
			}
			connector.loggingIn = false;
		}

		static WWW Post(string method, string body)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/json");
			return new WWW(AppConfig.SERVER_URL + "/" + method, Encoding.UTF8.GetBytes(body), headers);
		}

		static T Answer<T>(WWW www) where T : ResponseObject
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				return null;
			}
			return JsonMapper.ToObject<T>(www.text);
		}
	}
}
