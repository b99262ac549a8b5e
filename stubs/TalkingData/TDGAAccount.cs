// Stand-in for the TalkingData Game Analytics account class TDGAAccount and its AccountType: keeps the account it is told and records each call.
public enum AccountType
{
	ANONYMOUS
}

public class TDGAAccount
{
	// The account of the last SetAccount call.
	public static TDGAAccount Current { get; private set; }

	public string AccountId { get; private set; }
	public AccountType Type { get; private set; }
	public int Level { get; private set; }

	public static TDGAAccount SetAccount(string accountId)
	{
		Current = new TDGAAccount();
		Current.AccountId = accountId;
		TalkingDataGA.Record("TDGAAccount.SetAccount", accountId);
		return Current;
	}

	public void SetAccountType(AccountType type)
	{
		Type = type;
		TalkingDataGA.Record("TDGAAccount.SetAccountType", type);
	}

	public void SetLevel(int level)
	{
		Level = level;
		TalkingDataGA.Record("TDGAAccount.SetLevel", level);
	}
}
