/*
 * Wraps an Android Java plugin for an offer and banner service. The constructor reads the current
 * Unity activity and gets a Java instance from a static factory on the caller class. Session,
 * action and user calls are forwarded to that instance. Banner and offer requests go through
 * static methods on the caller class instead. Offers are fetched by a coroutine that starts a Java
 * request, polls a static Java flag once per frame until it turns true, wraps the returned Java
 * array into OfferWallItem objects, and then runs either the success or the fail callback. The two
 * static fields hold the latest response and are shared by every instance.
 */
using UnityEngine;
using System.Collections;

public class AdventizeSDK
{
	static bool m_isResponse;
	static OfferWallItem[] m_ItemsResponse;

	private AndroidJavaObject mPublisherCaller;
	private AndroidJavaObject mAdventize;
	private AndroidJavaObject mActivity;

	public AdventizeSDK(string appId, string secret)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		mActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		mPublisherCaller = new AndroidJavaObject("com.adventize.android_plugin.AdventizeCaller");
		// The returned object is the target of startSession, sendAction, setUserId, setUserRate
		// and stopSession, so construction must succeed before any of them is called.
		mAdventize = mPublisherCaller.CallStatic<AndroidJavaObject>("getAdventize", mActivity, appId, secret);
	}

	public void startSession()
	{
		mAdventize.Call("startSession");
	}

	public void sendAction(string action)
	{
		mAdventize.Call("sendAction", action);
	}

	public void setUserId(string userId)
	{
		mAdventize.Call("setUserId", userId);
	}

	public void setUserRate(long userRate)
	{
		mAdventize.Call("setUserRate", userRate);
	}

	public struct Location
	{
		public string locationName;
		public int x;
		public int y;
		public int width;
		public int height;

		public Location (string locationName, int x, int y, int width, int height)
		{
			this.locationName = locationName;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Location (string locationName)
		{
			this.locationName = locationName;
			// The chained assignment zeroes all four bounds, so this overload describes a location
			// by name alone.
			x = y = width = height = 0;
		}
	}

	public void askForBanners(Location[] locations)
	{
		// One Java Location is built per entry, in order, with the same five values; an empty
		// array sends an empty Java array.
		AndroidJavaObject[] locationObjects = new AndroidJavaObject[locations.Length];
		for(int i = 0; i < locations.Length; i++)
		{
			locationObjects[i] = new AndroidJavaObject("com.adventize.android_plugin.Location", locations[i].locationName, locations[i].x, locations[i].y, locations[i].width, locations[i].height);
		}

		mPublisherCaller.CallStatic("askForBanners", mActivity, locationObjects);
	}

	public IEnumerator GetOffers(System.Action<OfferWallItem[]> _Success, System.Action _Fail)
	{
		m_isResponse = false;
		m_ItemsResponse = null;

		mPublisherCaller.CallStatic("getOffers");
		
		// The coroutine yields one frame per poll, so if the Java flag never becomes true it never
		// finishes and neither callback runs.
		while (!m_isResponse) 
		{
			m_isResponse = mPublisherCaller.GetStatic<bool>("isResponse");
			yield return null;
		}
		
		AndroidJavaObject[] response = mPublisherCaller.GetStatic<AndroidJavaObject[]>("sResponse");
		m_ItemsResponse = new OfferWallItem[response.Length];
		
		for(int i = 0; i < m_ItemsResponse.Length; i++)
		{
			m_ItemsResponse[i] = new OfferWallItem(response[i]);
		}
		
		// The array was just allocated, so in practice only an empty Java response reaches the
		// fail callback.
		if (m_ItemsResponse == null
		    || m_ItemsResponse.Length == 0) 
		{
			if(_Fail != null)
			{
				_Fail();	
			}
		} 
		else 
		{
			if(_Success != null)
			{
				_Success(m_ItemsResponse);
			}
		}
	}

	public void stopSession()
	{
		mAdventize.Call("stopSession");
	}

	private static void OnResponse(OfferWallItem[] _items)
	{
		m_ItemsResponse = _items;
		m_isResponse = true;
	}
}
