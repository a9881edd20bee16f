using UnityEngine;

/// <summary>
/// Turns the running total of completed goal scores into ranks, paying each rank's reward once and
/// saving how many ranks have been paid.
/// </summary>
public class PlayerRankListener : MonoBehaviour {

    /// <summary>
    /// requiredScore is the extra score needed past the previous rank, not a running total.
    /// </summary>
    [System.Serializable]
    public class SRank {
        public string name;
        public int requiredScore;
        public int rewardNuts;
        public int rewardOptionID;
    }
    public SRank[] _ranks;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Stays 0 if nothing answers the broadcast, so only ranks with requiredScore 0 at the
        // front of the list pay out.
        int curTotalGoalScore = 0;
        Messenger<int>.BroadcastToAllListeners("GetTotalGoalScore", ref curTotalGoalScore);
        UpdateRank(curTotalGoalScore);
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {
        Messenger<int, SRank>.AddListener(gameObject, "GetRankFromScore", OnGetRankFromScore);
        Messenger<int, SRank, int>.AddListener(gameObject, "GetNextRank", OnGetNextRank);
        Messenger<int, int, int>.AddListener(gameObject, "GoalComplete", OnGoalComplete);
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        Messenger<int, SRank>.RemoveListener(gameObject, "GetRankFromScore", OnGetRankFromScore);
        Messenger<int, SRank, int>.RemoveListener(gameObject, "GetNextRank", OnGetNextRank);
        Messenger<int, int, int>.RemoveListener(gameObject, "GoalComplete", OnGoalComplete);
    }

    /// <summary>
    /// Raises the get rank from score event.
    /// </summary>
    /// <param name="curScore">Current score.</param>
    /// <param name="rank">Rank.</param>
    private void OnGetRankFromScore(ref int curScore, ref SRank rank)
    {
        // Returns the highest rank whose running total the score reaches. With requirements 10, 20
        // and a score of 35, the second rank (total 30) is returned. Null when the score reaches
        // none.
        int total = 0;
        rank = null;
        for (int i = 0; i < _ranks.Length; ++i)
        {
            total += _ranks[i].requiredScore;
            if (curScore >= total)
            {
                rank = _ranks[i];
            }
        }
    }

    /// <summary>
    /// Raises the get next rank event.
    /// </summary>
    /// <param name="curScore">Current score.</param>
    /// <param name="rank">Rank.</param>
    /// <param name="progressIntoRank">Progress into rank.</param>
    private void OnGetNextRank(ref int curScore, ref SRank rank, ref int progressIntoRank)
    {
        // Walks the ranks, subtracting each requirement, until one is not yet met. With
        // requirements 10, 20 and a score of 15, the result is the second rank with progress 5.
        int remainingScore = curScore;
        for (int i = 0; i < _ranks.Length; ++i)
        {
            if (remainingScore < _ranks[i].requiredScore)
            {
                progressIntoRank = remainingScore;
                rank = _ranks[i];
                return;
            }
            remainingScore -= _ranks[i].requiredScore;
        }
        // When every rank is met, this reports the last rank as full. With no ranks, rank and
        // progress are left as the caller passed them.
        if (_ranks.Length > 0)
        {
            int lastIdx = _ranks.Length - 1;
            rank = _ranks[lastIdx];
            progressIntoRank = _ranks[lastIdx].requiredScore;
        }
    }

    /// <summary>
    /// Raises the goal complete event.
    /// </summary>
    /// <param name="goalID">Goal I.</param>
    /// <param name="prevTotalGoalScore">Previous total goal score.</param>
    /// <param name="newTotalGoalScore">New total goal score.</param>
    private void OnGoalComplete(ref int goalID, ref int prevTotalGoalScore, ref int newTotalGoalScore)
    {
        UpdateRank(newTotalGoalScore);
    }

    /// <summary>
    /// Raises the give player rank reward event.
    /// </summary>
    /// <param name="rank">Rank.</param>
    private void OnGivePlayerRankReward(ref SRank rank)
    {
        // Zero or negative values mean this rank gives no nuts or option. The option is always
        // added with a count of 1.
        if (rank.rewardNuts > 0)
        {
            Messenger<int>.BroadcastToAllListeners("AddNuts", ref rank.rewardNuts);
        }
        if (rank.rewardOptionID > 0)
        {
            int toAdd = 1;
            Messenger<int, int>.BroadcastToAllListeners("AddOption", ref rank.rewardOptionID, ref toAdd);
        }
    }

    /// <summary>
    /// Updates the rank.
    /// </summary>
    /// <param name="TotalGoalScore">Total goal score.</param>
    private void UpdateRank(float TotalGoalScore)
    {
        // The saved rank is the number of ranks already rewarded, and it counts up from index 0.
        int curRank = 0;
        Messenger<int>.BroadcastToAllListeners("GetSavedRank", ref curRank);
        int originalRank = curRank;

        int rankTotal = 0;
        for (int i = 0; i < _ranks.Length; ++i)
        {
            rankTotal += _ranks[i].requiredScore;
            // if we haven't passed it, then we shouldn't give out the option
            if (rankTotal > TotalGoalScore)
            {
                break;
            }
            // Ranks below the saved count were paid earlier. Skipping them keeps a reward from
            // being paid twice when this runs again on start and on each goal.
            if (i >= curRank)
            {
                OnGivePlayerRankReward(ref _ranks[i]);
                ++curRank;
            }
        }
        // The save is only written when at least one new rank was paid.
        if (curRank != originalRank)
        {
            Messenger<int>.BroadcastToAllListeners("SetSavedRank", ref curRank);
        }
    }
}
