/*
 * Tracks a goal that needs both a number of grabbed nuts and a travel distance. GrabbedNut events
 * raise the nut count. A coroutine polls the running distance total every 0.1 seconds, adds each
 * change to a total capped at the target, and broadcasts the percentage as TaskUpdate. Distance
 * keeps adding up before the nuts are in, but the reported progress stays at zero until the nut
 * count is met.
 */
using UnityEngine;
using System.Collections;

public class TaskDistanceAndNuts : Task {
    public int m_NutsRequired = 0;
    public float m_DistanceToTravel = 1000.0f;

    public int m_Type = 1;

    private int m_Count = 0;
    private float m_DistanceTraveled = 0.0f;
    private float m_LastDistance = 0.0f;

    protected override void Start() {
        base.Start();

        // Resumes from saved progress, which only rises once the nuts were grabbed.
        m_Count = (m_Progress > 0.0f) ? m_NutsRequired : 0;
        // Turns the saved percentage back into distance; e.g. 25 percent of 1000 gives 250.
        m_DistanceTraveled = (m_Progress * m_DistanceToTravel * 0.01f);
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
        if (IsActive() == false)        { return; }
        // Counting stops at the required number, so m_Count never goes past m_NutsRequired.
        if (m_Count >= m_NutsRequired)  { return; }
        
        GoalCountUpdate();
        m_Count++;
    }
    
    IEnumerator CheckDistance() {
        while (true) {
            float distance = 0.0f;
            Messenger<float>.BroadcastToAllListeners("GetDistanceTraveled", ref distance);
            // The poll fills in a running total through the ref argument, so only the change since
            // the previous poll is added.
            float deltaDistance = distance - m_LastDistance;
            m_LastDistance = distance;

            // Changes seen while the task is inactive are dropped, but m_LastDistance has already
            // moved, so they are not counted later either.
            if (Mathf.Approximately(deltaDistance, 0.0f) == false && IsActive()) {
                m_DistanceTraveled += deltaDistance;
                if (m_DistanceTraveled > m_DistanceToTravel) { m_DistanceTraveled = m_DistanceToTravel; }

                // Example: 250 traveled of 1000 gives 25 percent, which the next line forces back
                // to 0 while nuts are still missing.
                m_Progress = m_DistanceTraveled * 100.0f / m_DistanceToTravel;
                if (m_Count < m_NutsRequired) { m_Progress = 0.0f; }

                Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
