using UnityEngine;

/// <summary>
/// One tier of the weekly leaderboard prize: ranks rankingStart..rankingEnd (rankingEnd -1 = and below) win gemNumber gems and goldNumber gold.
/// </summary>
public class LeaderboardBonusInfo {
	public int rankingStart;
	public int rankingEnd;
	public int goldNumber;
	public int gemNumber;
}
