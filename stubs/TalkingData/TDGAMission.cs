// Stand-in for the TalkingData Game Analytics class TDGAMission (stage begin/complete/fail): records each call in TalkingDataGA.Records.
public static class TDGAMission
{
	public static void OnBegin(string missionId)
	{
		TalkingDataGA.Record("TDGAMission.OnBegin", missionId);
	}

	public static void OnCompleted(string missionId)
	{
		TalkingDataGA.Record("TDGAMission.OnCompleted", missionId);
	}

	public static void OnFailed(string missionId, string cause)
	{
		TalkingDataGA.Record("TDGAMission.OnFailed", missionId, cause);
	}
}
