// Stand-in for the TalkingData Game Analytics class TDGAItem (item bought with virtual currency): records each call in TalkingDataGA.Records.
public static class TDGAItem
{
	public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
	{
		TalkingDataGA.Record("TDGAItem.OnPurchase", item, itemNumber, priceInVirtualCurrency);
	}
}
