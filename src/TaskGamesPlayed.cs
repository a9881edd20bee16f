/*
 * Counts finished games. Each GameOver while the task is active raises the count up to
 * m_GamesToPlay and broadcasts the percentage as TaskUpdate. The saved percentage restores the
 * count at Start.
 */
using UnityEngine;

public class TaskGamesPlayed : Task {
    private int m_GamesPlayed = 0;
    public int m_GamesToPlay = 3;

    protected override void Start() {
        base.Start();
        // E.g. a saved 66.67 percent of 3 games gives about 2.0001, which rounds to 2.
        m_GamesPlayed = Mathf.RoundToInt(m_Progress * m_GamesToPlay * 0.01f);
    }

    private void OnEnable() {
        Messenger<float, int>.AddListener(gameObject, "GameOver", OnGameOver);
    }

    private void OnDisable() {
        Messenger<float, int>.RemoveListener(gameObject, "GameOver", OnGameOver);
    }

    /// <summary>
    /// The distance and nut arguments are not read; only the event itself counts.
    /// </summary>
    private void OnGameOver(ref float DistanceTraveled, ref int numNuts) {

        if (m_GamesPlayed >= m_GamesToPlay) {
            return;
        }

        if (IsActive() == false) {
            return;
        }

        m_GamesPlayed++;
        // Example: 2 of 3 games gives about 66.67 percent.
        m_Progress = m_GamesToPlay > 0 ? m_GamesPlayed * 100.0f / m_GamesToPlay : 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
