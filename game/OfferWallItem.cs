/*
 * Holds one offer-wall entry, built either from plain values or from a Java item through its
 * getter methods. In both constructors Payout is parsed with the invariant culture, allowing a
 * sign, a decimal point, an exponent and thousands separators; for example "1,250.5" becomes
 * 1250.5, and unparseable text gives 0. The Java constructor fills only some fields: Id, Expired,
 * SimpleItem and OnetimeItem keep their defaults.
 */
using System.Globalization;
using UnityEngine;

public class OfferWallItem 
{
	public string Name;
	public string Description;
	public string Cost;
	public double Payout;
	public string IconUrl;
	public string ClickUrl;
	public string Id;
	public string AppId;
	public string CampaignId;
	public string TimeToReward;
	public bool Expired;
	public bool SimpleItem;
	public bool OnetimeItem;

	public bool isStimulated;

	public OfferWallItem (string _Name, 
	                      string _Description, 
	                      string _Cost, 
						  string _Payout,
	                      string _IconUrl, 
	                      string _ClickUrl,
	                      string _Id, 
	                      string _AppId, 
	                      string _CampaignId, 
	                      string _TimeToReward, 
	                      bool _Expired, 
	                      bool _SimpleItem, 
	                      bool _OnetimeItem)
	{
		this.Name = _Name;
		this.Description = _Description;
		this.Cost = _Cost;
		// TryParse writes 0 to Payout on failure, so text such as "abc" yields 0 even though the
		// result is not checked.
		double.TryParse (_Payout, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out this.Payout);
		this.IconUrl = _IconUrl;
		this.ClickUrl = _ClickUrl;
		this.Id = _Id;
		this.AppId = _AppId;
		this.CampaignId = _CampaignId;
		this.TimeToReward = _TimeToReward;
		this.Expired = _Expired;
		this.SimpleItem = _SimpleItem;
		this.OnetimeItem = _OnetimeItem;
	}

	public OfferWallItem(AndroidJavaObject _javaItem) 
	{
		this.Name = _javaItem.Call<string>("getName");
		this.AppId = _javaItem.Call<string>("getAppId");
		// The Java value is read as a long and stored as its decimal string, so 42 becomes "42".
		this.CampaignId = _javaItem.Call<long>("getCampaignId").ToString();
		this.Cost = _javaItem.Call<string>("getCost");
		this.Description = _javaItem.Call<string>("getDesc");
		this.IconUrl = _javaItem.Call<string>("getIconURL");

		// The Java getter supplies the payout as text, so the same parsing rules as in the other
		// constructor apply.
		if (!double.TryParse (_javaItem.Call<string>("getPayout"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out this.Payout)) 
		{
			this.Payout = 0;
		}

		this.TimeToReward = _javaItem.Call<string>("getTimeToReward");
		this.ClickUrl = _javaItem.Call<string>("getUrl");
	}
}
