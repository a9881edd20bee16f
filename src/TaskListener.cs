/*
 * Keeps the state of every goal, achievement and trick in one dictionary keyed by id, and serves
 * the individual task objects over the Messenger. Tasks broadcast TaskUpdate with a percentage.
 * This class records the percentage, marks the task complete at 100, pays trick bonuses or goal
 * score, reports achievements through GameCenterInterface and OpenFeintInterface, and saves
 * progress. Saved progress is a comma-separated list of id:percent pairs under the Tasks key, read
 * back on enable. Only a limited number of incomplete goals are active at a time; more are
 * switched on after each game over.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskListener : MonoBehaviour {
    /// <summary>
    /// One task's settings and run state. type, progress, complete and active are filled in at run
    /// time and hidden from the inspector.
    /// </summary>
    [System.Serializable]
    public class STask {
        public enum ETaskType { GOAL, ACHIEVEMENT, TRICK }

        public string name;
        public string description;
        public GameObject iconPrefab;

        public int id;

        [HideInInspector]
        public ETaskType type;
        [HideInInspector]
        public float progress;
        [HideInInspector]
        public bool complete;

        /// <summary>
        /// A persistent task keeps its progress through OnRestart and is saved whenever its
        /// progress is above zero.
        /// </summary>
        public bool persist;

        [HideInInspector]
        public bool active = true;

        public int score;

        public int openFeintID;
        /// <summary>
        /// When false, a persistent achievement is reported on each partial TaskUpdate. Either way,
        /// pausing reports active persistent achievements that have progress.
        /// </summary>
        public bool reportPeriodic;

        public STask Clone() {
            // MemberwiseClone makes a shallow copy, so strings and the iconPrefab reference are
            // shared with the original.
            return this.MemberwiseClone() as STask;
        }
    }

    public STask[] m_Tasks;
    public STask[] m_Achievements;
    public STask[] m_Tricks;

    /// <summary>
    /// SortedDictionary iterates in ascending id order. That order decides which goals become
    /// active first and what a goal index means in OnGetTaskByGoalIndex.
    /// </summary>
    SortedDictionary<int, STask> m_IndexedTasks = new SortedDictionary<int, STask>();

    /// <summary>
    /// Sum of the scores of completed goals; rebuilt by LoadTasks and raised on each goal
    /// completion.
    /// </summary>
    private int m_TotalGoalScore = 0;
    /// <summary>
    /// Most incomplete goals that may be active at once, applied at enable and again after each
    /// game over.
    /// </summary>
    public int m_MaxActiveGoals = 3;

    // INIT METHODS ONLY SHOULD BE CALLED (AND USED) AFTER LOADING SCRIPTS //

    private void InitializeTasksSystem(bool cloneTasks) {
        // Add throws on a repeated id, including the same id used in two of the arrays.
        m_IndexedTasks.Clear();

        // just load the tasks into an indexed dictionary so they can get found more quickly, instead of iterating arrays and checking all ids
        foreach (STask t in m_Tasks) {
            // The type and default active flag are written to the array entry before cloning, so a
            // clone carries them too.
            t.type = STask.ETaskType.GOAL;
            t.active = false; // by default goals can't be activated
            m_IndexedTasks.Add(t.id, (cloneTasks) ? t.Clone() : t);

        }
        foreach (STask t in m_Achievements) {
            t.type = STask.ETaskType.ACHIEVEMENT;
            t.active = false; // achievements are driven by gamecenter
            m_IndexedTasks.Add(t.id, (cloneTasks) ? t.Clone() : t);

        }
        foreach (STask t in m_Tricks) {
            t.type = STask.ETaskType.TRICK;
            t.active = true;  // by default tricks are active always
            m_IndexedTasks.Add(t.id, (cloneTasks) ? t.Clone() : t);
        }

        // LoadTasks runs after every task is indexed, because it looks saved ids up in the
        // dictionary. It marks finished tasks complete before goals are activated below.
        LoadTasks();

        int count = 0;
        // Example: with a limit of 3 and goals 1 to 5 where goal 2 is complete, goals 1, 3 and 4
        // become active and goal 5 stays off.
        foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
            if (task.Value.type == STask.ETaskType.GOAL) {
                // if this goal is complete it'll get set to inactive in LoadTasks

                if (count < m_MaxActiveGoals && task.Value.complete == false) {
                    // only allow up to a certain number of goals active at any given time
                    task.Value.active = true;
                    count++;
                } else {
                    task.Value.active = false;
                }
            }
        }

        // False here: no TaskNeedsRefresh messages go out during setup.
        UpdateAchievements(false);
    }

    void OnEnable() {
        // Passing false stores the inspector's array entries themselves, so changes made through
        // the dictionary show on the arrays.
        InitializeTasksSystem(false);

        Messenger.AddListener(gameObject, "Restart", OnRestart);

        // Both load messages run the same handler, which only works once both achievement lists
        // have arrived.
        Messenger.AddListener(gameObject, "AchievementsLoaded", OnPlayerAchievementsLoaded);    // no matter what social network was connected to
        Messenger.AddListener(gameObject, "PlayerAchievementsLoaded", OnPlayerAchievementsLoaded);      // no matter what social network was connected to
        Messenger.AddListener(gameObject, "PlayerLoggedOut", OnPlayerLoggedOut);            // no matter what social network was connected to

        Messenger<int, bool>.AddListener(gameObject, "IsTaskActive", OnIsTaskActive);
        Messenger<int, float>.AddListener(gameObject, "GetTaskProgress", OnGetTaskProgress);
        Messenger<int, STask>.AddListener(gameObject, "GetTask", OnGetTask);
        Messenger<int, int>.AddListener(gameObject, "GetTaskByGoalIndex", OnGetTaskByGoalIndex);
        Messenger<int>.AddListener(gameObject, "GetTotalGoalScore", OnGetTotalGoalScore);

        Messenger<int, float>.AddListener(gameObject, "TaskUpdate", OnTaskUpdate);
        Messenger<float, int>.AddListener(gameObject, "GameOver", OnGameOver);
        Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);

    }

    void OnDisable() {
        Messenger.RemoveListener(gameObject, "Restart", OnRestart);

        Messenger.RemoveListener(gameObject, "AchievementsLoaded", OnPlayerAchievementsLoaded);   // no matter what social network was connected to
        Messenger.RemoveListener(gameObject, "PlayerAchievementsLoaded", OnPlayerAchievementsLoaded);    // no matter what social network was connected to
        Messenger.RemoveListener(gameObject, "PlayerLoggedOut", OnPlayerLoggedOut);     // no matter what social network was connected to

        Messenger<int, bool>.RemoveListener(gameObject, "IsTaskActive", OnIsTaskActive);
        Messenger<int, float>.RemoveListener(gameObject, "GetTaskProgress", OnGetTaskProgress);
        Messenger<int, STask>.RemoveListener(gameObject, "GetTask", OnGetTask);
        Messenger<int, int>.RemoveListener(gameObject, "GetTaskByGoalIndex", OnGetTaskByGoalIndex);
        Messenger<int>.RemoveListener(gameObject, "GetTotalGoalScore", OnGetTotalGoalScore);

        Messenger<int, float>.RemoveListener(gameObject, "TaskUpdate", OnTaskUpdate);
        Messenger<float, int>.RemoveListener(gameObject, "GameOver", OnGameOver);
        Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);

    }

    private void OnRestart() {
        // Active flags of goals and achievements are left as they are; only tricks are switched
        // back on.
        foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
            // reset tasks unless already completed permanently or meant for persistent tracking
            if (task.Value.persist == false && (task.Value.type == STask.ETaskType.TRICK || task.Value.complete == false)) {
                task.Value.complete = false;
                task.Value.progress = 0;
                // completing a trick switched it off; tricks are active always
                if (task.Value.type == STask.ETaskType.TRICK) {
                    task.Value.active = true;
                }
            }
        }
    }

    private void OnPlayerAchievementsLoaded() {
        UpdateAchievements(true);
    }

    /// <summary>
    /// Achievements ignore TaskUpdate until a later load switches them back on through
    /// UpdateIndividualAchievement.
    /// </summary>
    private void OnPlayerLoggedOut() {
        foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
            if (task.Value.type == STask.ETaskType.ACHIEVEMENT) {
                task.Value.active = false;
            }
        }
    }

    private bool IsTaskActive(STask Task) {
        return Task.active;
    }

    private bool IsTaskActive(int Task) {
        STask out_task;
        if (m_IndexedTasks.TryGetValue(Task, out out_task)) {
            return IsTaskActive(out_task);
        }
        return false;

    }

    private void OnIsTaskActive(ref int Task, ref bool Active) {
        Active = IsTaskActive(Task);
    }

    private void OnGetTaskProgress(ref int Task, ref float Progress) {
        STask out_task;
        if (m_IndexedTasks.TryGetValue(Task, out out_task)) {
            Progress = out_task.progress;
        } else {
            Progress = 0;
        }
    }

    private void OnGetTask(ref int Task, ref STask TaskObj) {
        // On a miss, TryGetValue leaves TaskObj null, so a placeholder named Unknown is returned
        // instead. The placeholder is not added to the dictionary.
        if (!m_IndexedTasks.TryGetValue(Task, out TaskObj)) {
            TaskObj = new STask();
            TaskObj.name = "Unknown";
            TaskObj.description = string.Empty;
            TaskObj.iconPrefab = null;
        }
    }

    /// <summary>
    /// GoalIndex is one-based over incomplete goals in ascending id order. E.g. with goals 4, 7
    /// (complete) and 9, index 2 gives 9. Task stays -1 when there is no such goal.
    /// </summary>
    private void OnGetTaskByGoalIndex(ref int GoalIndex, ref int Task) {
        Task = -1;
        int currentGoalIndex = 1;
        foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
            if (task.Value.type == STask.ETaskType.GOAL && task.Value.complete == false) {
                if (currentGoalIndex == GoalIndex) {
                    Task = task.Key;
                    break;
                } else {
                    currentGoalIndex++;
                }
            }
        }
    }

    private void OnGetTotalGoalScore(ref int score) {
        score = m_TotalGoalScore;
    }

    private void OnTaskUpdate(ref int Task, ref float Progress) {
        // All updates are dropped while TaskSystem.s_Enabled is false.
        if (TaskSystem.s_Enabled == false) {
            return;
        }

        STask task;
        if (m_IndexedTasks.TryGetValue(Task, out task)) {
            // Inactive tasks, including completed ones, ignore updates, so a task completes at
            // most once until it is switched on again.
            if (IsTaskActive(task) == false) {
                return;
            }

            task.progress = Progress;
            // A persistent task with progress is saved. Completing an achievement or a goal forces
            // a save as well.
            bool save = (task.persist && (task.progress > float.Epsilon));

            // Completion needs progress equal to 100 as judged by Utilities.AreFloatsEqual;
            // anything short of that only records progress.
            if (Utilities.AreFloatsEqual(Progress, 100.0f)) {
                task.complete = true;
                task.active = false;

                switch (task.type) {
                    case STask.ETaskType.TRICK:
                        // A completed trick pays its score as a bonus labeled with the task name.
                        Messenger<int, string>.BroadcastToAllListeners("AddBonus", ref task.score, ref task.name);
                        break;

                    case STask.ETaskType.ACHIEVEMENT:
                        ReportAchievement(task);
                        save = true;
                        break;

                    case STask.ETaskType.GOAL:
                        // GoalComplete carries the goal id, the old total and the new total. E.g.
                        // a total of 40 and a 10-point goal send 40 and 50, and the field becomes
                        // 50 after the broadcast.
                        int newGoalTotal = m_TotalGoalScore + task.score;
                        Messenger<int, int, int>.BroadcastToAllListeners("GoalComplete", ref task.id, ref m_TotalGoalScore, ref newGoalTotal);
                        m_TotalGoalScore = newGoalTotal;
                        save = true;
                        break;
                }
            } else if (save && (task.type == STask.ETaskType.ACHIEVEMENT) && (task.reportPeriodic == false)) {
                ReportAchievement(task);
            }

            if (save) {
                SaveTasks();
            }
        }
    }

    private void OnGameOver(ref float DistanceTraveled, ref int numNuts) {
        // Each game over tops up the active goals, then GoalsUpdated lets listeners refresh.
        ActivateNextGoal();
        Messenger.BroadcastToAllListeners("GoalsUpdated");
    }

    private void OnPauseWorld(ref bool Pause) {
        if (Pause == true) {
            // Pausing pushes current achievement progress to the services; unpausing does nothing.
            SubmitInProgressAchievements();
        }
    }

    private void SaveTasks() {
        // Builds pairs such as 3:100,7:45.5. Only persistent tasks with progress, completed goals
        // and completed achievements are written; everything else starts from zero after a reload.
        string progress = string.Empty;
        foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
            if ((task.Value.persist && task.Value.progress > float.Epsilon)
            || ((task.Value.type == STask.ETaskType.GOAL) && (task.Value.complete == true))
            || ((task.Value.type == STask.ETaskType.ACHIEVEMENT) && (task.Value.complete == true))) {

                if (progress.Length > 0) {
                    progress += ",";
                }
                // Invariant culture keeps a dot as the decimal mark in any locale, matching the
                // parse in LoadTasks.
                progress = progress + task.Value.id.ToString() + ":" + task.Value.progress.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        Utilities.Save("Tasks", progress);
    }

    private void LoadTasks() {
        // The goal score is rebuilt from saved completed goals, so it starts at zero here.
        m_TotalGoalScore = 0;
        if (PlayerPrefs.HasKey("Tasks")) {
            string progress = Utilities.Load<string>("Tasks");
            if (progress != null && progress.Length > 0) {
                string[] taskProgresses = progress.Split(new char[] { ',' });
                foreach (string s in taskProgresses) {
                    string[] values = s.Split(new char[] { ':' });
                    // Entries without exactly one colon are logged and skipped. A non-numeric id
                    // or value makes Convert throw instead.
                    if (values.Length != 2) {
                        Debug.LogError("Read Task without 2 numbers (" + s + ")");
                        continue;
                    }

                    int id = System.Convert.ToInt32(values[0]);
                    float val = (float)System.Convert.ToDouble(values[1], System.Globalization.CultureInfo.InvariantCulture);
                    STask task;
                    // Saved ids that are not in the dictionary are ignored.
                    if (m_IndexedTasks.TryGetValue(id, out task)) {
                        task.progress = val;
                        if (Utilities.AreFloatsEqual(val, 100.0f)) {
                            task.complete = true;
                            task.active = false;
                            if (task.type == STask.ETaskType.GOAL) {
                                m_TotalGoalScore += task.score;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks incomplete goals in id order and switches on the first m_MaxActiveGoals of them. Goals
    /// that are already active count toward the limit.
    /// </summary>
    private void ActivateNextGoal() {
        int count = 0;
        foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
            if (task.Value.type == STask.ETaskType.GOAL && task.Value.complete == false) {
                if (task.Value.active == false) {
                    task.Value.active = true;
                }
                count++;
                if (count >= m_MaxActiveGoals) {
                    break;
                }
            }
        }
    }

    private bool UpdateAchievements(bool sendRefresh) {
        bool needRefresh = false;
        // Uses GameCenterInterface only after both of its achievement lists have arrived;
        // otherwise it falls back to OpenFeintInterface, keyed by openFeintID. Returns whether any
        // task changed.
        if (GameCenterInterface.m_ReceivedAchievements
        && GameCenterInterface.m_ReceivedPlayerAchievements) {

            foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
                STask achievementTask = task.Value;

                if (achievementTask.type != STask.ETaskType.ACHIEVEMENT)
                    continue;

                GameCenterAchievementMetadata gameCenterAchievement;
                // An achievement the service does not list is switched off.
                if (GameCenterInterface.m_Achievements.TryGetValue(achievementTask.id.ToString(), out gameCenterAchievement) == true) {
                    if (UpdateIndividualAchievement(achievementTask.id.ToString(), achievementTask, GameCenterInterface.m_PlayerAchievements, sendRefresh)) {
                        needRefresh = true;
                    }
                } else {
                    // not active if not added in iTunesConnect or not passed off to testing/iReview yet
                    achievementTask.active = false;
                }

            }
        } else if (OpenFeintInterface.m_ReceivedPlayerAchievements) {
            foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
                STask achievementTask = task.Value;

                if (achievementTask.type != STask.ETaskType.ACHIEVEMENT)
                    continue;

                if (UpdateIndividualAchievement(achievementTask.openFeintID.ToString(), achievementTask, OpenFeintInterface.m_PlayerAchievements, sendRefresh)) {
                    needRefresh = true;
                }
            }
        }

        return needRefresh;
    }

    /// <summary>
    /// A player achievement missing from the dictionary counts as 0 percent and not completed.
    /// Afterwards the task is active exactly when the service does not mark it completed.
    /// </summary>
    private bool UpdateIndividualAchievement(string id, STask task, Dictionary<string, GameCenterAchievement> playerAchievements, bool sendRefresh) {
        bool needRefresh = false;

        float percentComplete = 0;
        bool completed = false;
        GameCenterAchievement gameCenterAchievement;
        if (playerAchievements.TryGetValue(id, out gameCenterAchievement) == true) {
            percentComplete = gameCenterAchievement.percentComplete;
            completed = gameCenterAchievement.completed;
        }

        // Only the whole-percent part is compared; e.g. local 45.7 and remote 45.2 both floor to
        // 45, so the task is left alone.
        if ((Mathf.FloorToInt(task.progress) != Mathf.FloorToInt(percentComplete)) || (task.complete != completed)) {

            task.progress = percentComplete;
            task.complete = completed;
            needRefresh = true;

            if (sendRefresh) {
                int taskID = task.id;
                Messenger<int>.BroadcastToAllListeners("TaskNeedsRefresh", ref taskID);
            }
        }

        // continue receiving points
        task.active = !completed;

        return needRefresh;
    }

    /// <summary>
    /// Reports only active persistent achievements with some progress.
    /// </summary>
    private void SubmitInProgressAchievements() {
        foreach (KeyValuePair<int, STask> task in m_IndexedTasks) {
            if ((task.Value.type == STask.ETaskType.ACHIEVEMENT)
            && (task.Value.active)
            && (task.Value.persist)
            && (task.Value.progress > 0)) {

                ReportAchievement(task.Value);
            }
        }
    }

    /// <summary>
    /// Sends the same progress to both services, under id and openFeintID respectively.
    /// </summary>
    private void ReportAchievement(STask task) {
        GameCenterInterface.ReportAchievement(task.id.ToString(), task.progress);
        OpenFeintInterface.UpdateAchievement(task.openFeintID, task.progress);
    }
}
