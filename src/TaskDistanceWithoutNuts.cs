/*
 * Tracks distance covered since the last grabbed nut. A coroutine polls the distance total every
 * 0.1 seconds, adds each change to a counter capped at m_DistanceToTravel and reports it as a
 * percentage. Every GrabbedNut event during active play zeroes that counter. Both paths write
 * m_LastDistance, so a grab also sets the starting point for the next poll.
 */
using UnityEngine;
using System.Collections;

// traverse a distance in single run
public class TaskDistanceWithoutNuts : Task {
    public float m_DistanceToTravel = 1000;

    private float m_DistanceSinceLastNut = 0.0f;
    private float m_LastDistance = 0.0f;

    protected override void Start() {
        base.Start();

        m_DistanceSinceLastNut = (m_Progress * m_DistanceToTravel * 0.01f);
        // A refresh runs Start again, so the earlier loop stops before a new one starts.
        StopAllCoroutines();
        StartCoroutine(CheckDistance());
    }

    private void OnEnable() {
        Messenger<int, int>.AddListener(gameObject, "GrabbedNut", OnGrabbedNut);
    }

    private void OnDisable() {
        Messenger<int, int>.RemoveListener(gameObject, "GrabbedNut", OnGrabbedNut);
    }

    private void OnGrabbedNut(ref int type, ref int val) {
        if (IsActive() == false) {
            return;
        }

        // Loading the current total into m_LastDistance makes the next poll count only movement
        // after the grab. No TaskUpdate is sent here; the reset shows once a later poll sees
        // movement.
        Messenger<float>.BroadcastToAllListeners("GetDistanceTraveled", ref m_LastDistance);
        m_DistanceSinceLastNut = 0.0f;
    }

    IEnumerator CheckDistance() {
        while (true) {
            float distance = 0.0f;
            Messenger<float>.BroadcastToAllListeners("GetDistanceTraveled", ref distance);
            float deltaDistance = distance - m_LastDistance;
            m_LastDistance = distance;

            if (Mathf.Approximately(deltaDistance, 0.0f) == false && IsActive()) {
                m_DistanceSinceLastNut += deltaDistance;
                if (m_DistanceSinceLastNut > m_DistanceToTravel) { m_DistanceSinceLastNut = m_DistanceToTravel; }

                // Example: 300 since the last nut out of 1000 gives 30 percent.
                m_Progress = m_DistanceSinceLastNut * 100.0f / m_DistanceToTravel;
                Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
