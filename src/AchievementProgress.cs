// One achievement slot. Algorithm.BubbleSort sorts descending, so the greater comes first:
// finished and unclaimed, then in progress by Progress, then claimed; ties by ascending No.
public class AchievementProgress : System.IComparable
{
	public int No { get; set; }
	public float Progress { get; set; }
	public bool Claimed { get; set; }

	int Rank
	{
		get { return Claimed ? 0 : (Progress >= 1f ? 2 : 1); }
	}

	public int CompareTo(object obj)
	{
		AchievementProgress other = (AchievementProgress)obj;
		if (Rank != other.Rank)
			return Rank.CompareTo(other.Rank);
		if (Rank == 1 && Progress != other.Progress)
			return Progress.CompareTo(other.Progress);
		return other.No.CompareTo(No);
	}
}
