/*
 * Tracks a distance goal by polling the running distance total every 0.1 seconds through
 * GetDistanceTraveled. Each change is added to a total capped at m_DistanceToTravel, and the
 * percentage is broadcast as TaskUpdate whenever it moves while the task is active.
 */
using UnityEngine;
using System.Collections;

// traverse a distance in single run
public class TaskDistanceTraveled : Task {
    public float m_DistanceToTravel = 1000;

    private float m_DistanceTraveled = 0.0f;
    private float m_LastDistance = 0.0f;

    protected override void Start() {
        base.Start();

        // Restores the distance from the saved percentage; e.g. 40 percent of 1000 is 400.
        m_DistanceTraveled = (m_Progress * m_DistanceToTravel * 0.01f);
        // A refresh runs Start again, so the earlier loop stops before a new one starts.
        StopAllCoroutines();
        StartCoroutine(CheckDistance());
    }

    IEnumerator CheckDistance() {
        while (true) {
            float distance = 0.0f;
            Messenger<float>.BroadcastToAllListeners("GetDistanceTraveled", ref distance);
            float deltaDistance = distance - m_LastDistance;
            m_LastDistance = distance;

            // Any change larger than float.Epsilon in size counts, so both gains and drops in the
            // polled total are applied.
            if (Mathf.Abs(deltaDistance) > float.Epsilon && IsActive()) {
                m_DistanceTraveled += deltaDistance;
                if (m_DistanceTraveled > m_DistanceToTravel) { m_DistanceTraveled = m_DistanceToTravel; }

                // Example: 400 of 1000 gives 40 percent; the cap above keeps this at most 100.
                m_Progress = m_DistanceTraveled * 100.0f / m_DistanceToTravel;
                Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
