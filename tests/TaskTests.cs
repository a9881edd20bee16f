// The goal rules: TaskListener's activation, completion, saving, loading and achievements, and the trackers.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TaskTests : World
{
	/// <summary>
	/// Score 1 per task makes GetTotalGoalScore equal the count of completed goals.
	/// </summary>
	static TaskListener.STask T(int id, bool persist = false, int feint = 0)
	{
		TaskListener.STask t = new TaskListener.STask();
		t.id = id;
		t.name = "Task " + id;
		t.score = 1;
		t.persist = persist;
		t.openFeintID = feint;
		return t;
	}

	// A task list (goals by id, two achievements, a trick) and trackers on the same object
	static TaskListener Tasks(int[] goals, params Action<GameObject>[] trackers)
	{
		return Make<TaskListener>(tl =>
		{
			// Goal 3 alone is persistent; achievements 100 and 101 carry openFeintIDs 1001 and
			// 1002, and 200 is the trick.
			tl.m_Tasks = goals.Select(id => T(id, id == 3)).ToArray();
			tl.m_Achievements = new[] { T(100, true, 1001), T(101, true, 1002) };
			tl.m_Tricks = new[] { T(200) };
			foreach (Action<GameObject> add in trackers) add(tl.gameObject);
		});
	}

	static Action<GameObject> Track<T>(int id, Action<T> set = null) where T : Task
	{
		return go =>
		{
			T t = go.AddComponent<T>();
			t.m_Task = id;
			if (null != set) set(t);
		};
	}

	static int[] CountGoalsCompleted()
	{
		int[] count = { 0 };
		Messenger<int, int, int>.AddListener(new GameObject("Ear"), "GoalComplete", (ref int id, ref int before, ref int after) => count[0]++);
		return count;
	}

	[Fact]
	public void Activation_FirstThreeGoalsByIdTricksAlwaysAchievementsByServices()
	{
		// The goals are listed out of order, yet the lowest three ids, 1 to 3, are the ones made
		// active.
		Tasks(new[] { 5, 3, 1, 4, 2 });
		Assert.Equal(new[] { true, true, true, false, false }, new[] { 1, 2, 3, 4, 5 }.Select(Active));
		Assert.True(Active(200));
		Send("TaskUpdate", 200, 100f);		// the trick done in one run
		Send("Restart");
		Assert.True(Active(200));		// and there to earn again in the next
		// No service interface exists here, so achievement 100 stays inactive, and id 999 is not
		// active either.
		Assert.False(Active(100) || Active(999));
		// Indices count from 1 over the goals in play: 1 to 3 give ids 1 to 3, and index 6 gives
		// -1.
		Assert.Equal(new[] { 1, 2, 3, -1 }, new[] { 1, 2, 3, 6 }.Select(i => Ask<int, int>("GetTaskByGoalIndex", i)));
		Assert.Equal("Unknown", Task(999).name);
	}

	[Fact]
	public void Completion_OnlyActiveGoalsAt100_ScoreSavedNextGoalAtGameOver()
	{
		int[] completed = CountGoalsCompleted(), updated = Hear("GoalsUpdated");
		Tasks(new[] { 1, 2, 3, 4, 5 });
		Send("TaskUpdate", 4, 100f);		// not active yet: dropped
		// Progress just under 100 does not complete the goal, which stays active.
		Send("TaskUpdate", 2, 99.9f);
		Assert.Equal(0f, Progress(4));
		Assert.True(Active(2));
		Send("TaskUpdate", 2, 100f);
		Assert.Equal(1, completed[0]);
		Assert.Equal(1, Ask<int>("GetTotalGoalScore"));
		Assert.False(Active(2));
		// With goal 2 done, index 2 now points at goal 3.
		Assert.Equal(3, Ask<int, int>("GetTaskByGoalIndex", 2));
		// Progress is saved as id:progress pairs.
		Assert.Equal("2:100", Utilities.Load<string>("Tasks"));
		Assert.False(Active(4));		// new goals only at game over
		Send("GameOver", 10f, 0);
		// At game over goal 4 takes the freed place, leaving 1, 3 and 4 active.
		Assert.Equal(new[] { true, false, true, true, false }, new[] { 1, 2, 3, 4, 5 }.Select(Active));
		Assert.Equal(1, updated[0]);
		TaskSystem.EnableTasks(false);
		Send("TaskUpdate", 1, 100f);
		Assert.Equal(1, completed[0]);
	}

	[Fact]
	public void Loading_RestoresCompletedGoalsScoreAndPersistentProgress_SkipsBadEntries()
	{
		// A done goal, partial progress on persistent goal 3, an id not in the list, and an entry
		// without two numbers.
		Utilities.Save("Tasks", "1:100,3:40,7:100,junk");
		Tasks(new[] { 1, 2, 3, 4 });
		Assert.Contains("Read Task without 2 numbers (junk)", Log.ToString());
		// Only goal 1 counts toward the score; entry 7 matches no goal.
		Assert.Equal(1, Ask<int>("GetTotalGoalScore"));
		// Goal 1 is done, so goals 2 to 4 fill the active places.
		Assert.Equal(new[] { false, true, true, true }, new[] { 1, 2, 3, 4 }.Select(Active));
		Assert.Equal(40f, Progress(3));
		Send("TaskUpdate", 3, 50f);		// persistent: saved as it goes
		// The rewrite keeps only entries for listed goals, so 7:100 and junk are gone.
		Assert.Equal("1:100,3:50", Utilities.Load<string>("Tasks"));
	}

	[Fact]
	public void Achievements_FollowTheServiceListsReportToBothAndStopOnLogOut()
	{
		PluginHost.Reset();
		GameCenterBinding.DeclareAchievements("100");		// 101 is not in the Game Center list
		OpenFeintFacade.DeclareAchievements(1001, 1002);
		Make<OpenFeintInterface>();
		Make<GameCenterInterface>();
		Tasks(new[] { 1 });
		Host.Advance(0.2f);
		Assert.True(Active(100));
		// 101 is declared only to OpenFeint and stays inactive.
		Assert.False(Active(101));
		// The same progress goes to Game Center under the string id and to OpenFeint under 1001.
		Send("TaskUpdate", 100, 30f);
		Assert.Contains(new System.Collections.Generic.KeyValuePair<string, float>("100", 30f), GameCenterBinding.ReportedAchievements);
		Assert.Contains(new System.Collections.Generic.KeyValuePair<int, float>(1001, 30f), OpenFeintFacade.AchievementUpdates);
		Send("PlayerLoggedOut");
		Assert.False(Active(100));
	}

	[Theory]
	[InlineData(typeof(TaskTreesBrushed), "BrushedTree", "m_Required")]
	[InlineData(typeof(TaskDynamiteBrushed), "BrushedDynamite", "m_Required")]
	[InlineData(typeof(TaskOwlsBrushed), "BrushedOwl", "m_Required")]
	[InlineData(typeof(TaskOwlsDestroyed), "DestroyedOwl", "m_Required")]
	[InlineData(typeof(TaskGodRaysTouched), "TouchedGodRay", "m_Required")]
	[InlineData(typeof(TaskUseMagnet), "ActivateMagnet", "m_Required")]
	[InlineData(typeof(TaskUseHelmet), "ActivateHelmet", "m_Required")]
	[InlineData(typeof(TaskUseHeadStart), "ActivateHeadStart", "m_Required")]
	[InlineData(typeof(TaskCollidedWithTree), "HitTree", "m_TreesToHit")]
	[InlineData(typeof(TaskCollidedWithDynamite), "HitDynamite", "m_DynamiteToHit")]
	[InlineData(typeof(TaskCollidedWithOwl), "HitOwl", "m_OwlsToHit")]
	[InlineData(typeof(TaskOpenandCloseStore), "StoreOpen", "m_TimesToOpen")]
	[InlineData(typeof(TaskGamesPlayed), "GameOver", "m_GamesToPlay")]
	[InlineData(typeof(TaskPurchasedUpgrade), "BoughtUpgrade", null)]
	[InlineData(typeof(TaskBoughtNewOutfit), "BoughtOutfit", null)]
	public void CountingTrackers_ResumeFromSavedProgressAndCompleteOnce(Type tracker, string message, string required)
	{
		Utilities.Save("Tasks", "1:50");		// one of two done in an earlier session
		int[] completed = CountGoalsCompleted();
		Tasks(new[] { 1 }, go =>
		{
			Task t = (Task)go.AddComponent(tracker);
			t.m_Task = 1;
			// The required count is set to 2 by reflection; the last two trackers keep their own
			// requirement.
			if (null != required) tracker.GetField(required).SetValue(t, 2);
		});
		// One frame so the tracker starts and picks up the saved half.
		Host.Frame();
		Action send = () => { if ("GameOver" == message) Send("GameOver", 0f, 0); else Send(message); };
		send();
		Assert.Equal(100f, Progress(1));
		// A second event after reaching 100 must not report the goal complete again.
		send();
		Assert.Equal(1, completed[0]);
	}

	[Fact]
	public void NutTrackers_ValueOrTypeCountsExclusiveStreaksAndTimeLimits()
	{
		GameObject tasks = Tasks(new[] { 1, 2, 3 },
			Track<TaskNutsCollected>(1, t => { t.m_Type = 0; t.m_Required = 5; }),
			Track<TaskNutsCollected>(2, t => { t.m_Type = 2; t.m_Required = 2; t.m_Exclusively = true; }),
			Track<TaskNutsCollectedWithTimeLimit>(3, t => { t.m_Type = 1; t.m_Required = 3; t.m_TimeLimitForEach = 1f; })).gameObject;
		Host.Frame();
		Func<float[]> progress = () => new[] { Progress(1), Progress(2), Progress(3) };
		Send("GrabbedNut", 2, 3);		// a gold nut worth 3
		// Goal 1 with type 0 counts the nut's value, 3 of 5; goal 2 counts one nut of 2; goal 3
		// wants type 1 and ignores it.
		Assert.Equal(new[] { 60f, 50f, 0f }, progress());
		Send("GrabbedNut", 1, 1);		// a plain nut breaks the gold streak
		// Goal 1 reaches 4 of 5, goal 2 drops to nothing, and goal 3 has 1 of 3.
		Assert.Equal(new[] { 80f, 0f, 100f / 3f }, progress());
		Pause(true);
		Host.Advance(2f);		// the time limit waits while paused
		Pause(false);
		Send("GrabbedNut", 1, 1);
		// Two paused seconds did not break the one-second limit, so goal 3 reaches 2 of 3.
		Assert.Equal(200f / 3f, Progress(3));
		Host.Advance(1.2f);		// too slow: the streak starts over
		Send("GrabbedNut", 1, 1);
		// The late nut restarts goal 3 at 1 of 3; goal 1 reaches 5 of 5 and is complete.
		Assert.Equal(new[] { 100f, 0f, 100f / 3f }, progress());
		Assert.False(Active(1));
		tasks.SetActiveRecursively(false);		// off and on again while the time limit counts
		tasks.SetActiveRecursively(true);
		Host.Advance(1.2f);
		Send("GrabbedNut", 1, 1);
		// The limit still applies after the object is switched off and on: the late nut leaves
		// goal 3 at 1 of 3 rather than 2.
		Assert.Equal(100f / 3f, Progress(3));
	}

	[Fact]
	public void DistanceTrackers_TotalSinceLastNutAndOnlyWithEnoughNuts()
	{
		float[] distance = { 0f };
		Messenger<float>.AddListener(new GameObject("Level"), "GetDistanceTraveled", (ref float d) => d = distance[0]);
		Tasks(new[] { 1, 2, 3 },
			Track<TaskDistanceTraveled>(1, t => t.m_DistanceToTravel = 100f),
			Track<TaskDistanceWithoutNuts>(2, t => t.m_DistanceToTravel = 100f),
			Track<TaskDistanceAndNuts>(3, t => { t.m_DistanceToTravel = 100f; t.m_NutsRequired = 2; }));
		// Sets the distance, then lets 0.2 s pass so the trackers read it.
		Func<float, float[]> flyTo = d => { distance[0] = d; Host.Advance(0.2f); return new[] { Progress(1), Progress(2), Progress(3) }; };
		Assert.Equal(new[] { 40f, 40f, 0f }, flyTo(40f));
		Send("GrabbedNut", 1, 1);
		Send("GrabbedNut", 1, 1);
		// The nuts came at 40, so goal 2 has 30 since then; goal 3, now with two nuts, counts the
		// whole 70.
		Assert.Equal(new[] { 70f, 30f, 70f }, flyTo(70f));
		Send("TaskNeedsRefresh", 3);		// read again, as after an achievement sync
		// Goal 3, re-read after the refresh, still counts the full 80.
		Assert.Equal(80f, flyTo(80f)[2]);
		Assert.Equal(new[] { 100f, 100f, 100f }, flyTo(250f));
		Assert.False(Active(1) || Active(2) || Active(3));
	}
}
