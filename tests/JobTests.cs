// One short test a job, through the game's scripts as the start's scenes join them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests : World
{
	/// <summary>
	/// GOAL and ACHIEVEMENT are used in the Goal&lt;...&gt; filters below to tell apart tasks of
	/// the same kind, for example a goal-type and an achievement-type TaskNutsCollected.
	/// </summary>
	const TaskListener.STask.ETaskType GOAL = TaskListener.STask.ETaskType.GOAL;
	const TaskListener.STask.ETaskType ACHIEVEMENT = TaskListener.STask.ETaskType.ACHIEVEMENT;

	/// <summary>
	/// Tests that must change saved state before the run starts, such as kept goals or added
	/// options, call this instead of Play and do their setup in between.
	/// </summary>
	static void Load()
	{
		Scenes.RegisterAll();
		Host.LoadLevel(Scenes.Level);
	}

	static void OpenShop()
	{
		// Half a second of game time lets the panel come in before its rows are read.
		Menu.BringIn("Goodies-Select-Panel");
		Host.Advance(0.5f);
	}

	// The shop row showing that option title
	static GoodiesItem Row(string title)
	{
		// Objects without a GoodiesItem give null and are skipped. First throws when no row has
		// that title, so a missing row fails the test with an exception rather than a null.
		return Host.SceneObjects.Select(g => g.GetComponent<GoodiesItem>()).First(i => null != i && i.m_Title.Text == title);
	}

	static void Buy(string title)
	{
		// The tap event is built by hand and fed straight to the row's Buy-Button, so the purchase
		// starts without any screen hit-testing.
		POINTER_INFO tap = new POINTER_INFO();
		tap.evt = POINTER_INFO.INPUT_EVENT.TAP;
		Row(title).transform.Find("Buy-Button").GetComponent<UIButton>().OnInput(tap);
	}

	/// <summary>
	/// The purchase-confirm panels show their price in this Label child.
	/// </summary>
	static string Label(string panel) { return Go(panel).transform.Find("Label").GetComponent<SpriteText>().Text; }

	[Fact]
	public void RunStarts_WorldScrollsSpawnsAndSpeedsUp()
	{
		Play();
		Player.GetComponent<CharacterController>().enabled = false;		// a flight that hits nothing
		// The shop scene must be loaded as a singleton, and the goodies panel must have been moved
		// under the Panel-Manager.
		Assert.Contains(Scenes.Shop, MakeSingleton._LoadedSingletons);
		Assert.Same(Go("Panel-Manager").transform, Go("Goodies-Select-Panel").transform.parent);
		Assert.True(Shown("Game-UI-Panel"));
		Assert.Null(Go("Start-Ramp"));		// the intro objects slid down and went
		float d = Distance();
		Host.Advance(1f);
		// early is the distance covered in the first second; the range checked below puts it at
		// about 12 m.
		float early = Distance() - d;
		// The 80 seconds span several speed periods, so the next one-second sample must beat early
		// by more than 3 m.
		Host.Advance(80f);
		d = Distance();
		Host.Advance(1f);
		Go("Distance").SetActiveRecursively(false);		// the label off and on again keeps counting
		Go("Distance").SetActiveRecursively(true);
		Host.Advance(1f);
		Assert.InRange(early, 11.5f, 12.5f);
		Assert.True(Distance() - d > early + 3f);		// faster after each period
		// The pattern needs at least one comma group and an m suffix, so the label must already
		// show more than 1,000 m, for example "1,234m".
		Assert.Matches(@"^\d{1,3}(,\d{3})+m$", Text("Distance"));
		// The label is parsed back with thousands separators allowed. It may trail the real
		// distance by up to 2 m but may never be ahead of it.
		Assert.InRange(int.Parse(Text("Distance").TrimEnd('m'), NumberStyles.AllowThousands), Distance() - 2f, Distance());
		// Nuts keep spawning ahead of the squirrel: at least one active clone lies more than 40
		// units down the slope.
		Assert.Contains(Host.SceneObjects, g => g.name == "Nut(Clone)" && g.active && g.transform.position.z > 40f);
		// No pine is left outside the z window from -13 to 101 after all this scrolling.
		Assert.All(Host.SceneObjects.FindAll(g => g.name == "Border-Pines(Clone)"), g => Assert.InRange(g.transform.position.z, -13f, 101f));
	}

	[Fact]
	public void Steering_TiltAndTouchMoveTheSquirrelWithinTheLanes()
	{
		Play();
		Clear();
		Host.SetAcceleration(new Vector3(0f, -0.3f, -1f));		// the device tilted right
		Host.Advance(1f);
		float x = Player.position.x;
		// One second of right tilt moves the squirrel more than 2 units right. It also banks it,
		// with a negative local z rotation and a banking value above 0.3.
		Assert.True(x > 2f);
		Assert.True(Player.localRotation.z < 0f && Ask<float>("GetBankingNormalized") > 0.3f);
		// The camera follows the squirrel sideways to within 1.5 units.
		Assert.InRange(Go("Main Camera").transform.position.x, x - 1.5f, x + 1.5f);
		Host.Advance(5f);
		Assert.InRange(Player.position.x, 14.5f, 15.5f);		// stopped at the lane edge
		Host.SetTouch(true, new Vector2(0f, 240f));				// a finger on the left side
		Host.Advance(1f);
		// Touch wins over tilt: the device is still tilted right, yet the squirrel moves back from
		// the edge near 15 to below 12.
		Assert.True(Player.position.x < 12f);
	}

	[Fact]
	public void GrabbingNuts_CountedByTypeAndSavedWhenTheWorldPauses()
	{
		Play();
		Clear();
		Drop("Nut");
		// A single frame is enough for a dropped nut to be grabbed.
		Host.Frame();
		GameObject gold = Drop("Gold-Nut");
		Host.Frame();
		// The plain nut counts 1 and the gold nut adds its collider's m_Value. With an m_Value of
		// 5, grabbed is 6.
		int grabbed = 1 + gold.GetComponent<NutCollider>().m_Value;
		Assert.False(gold.active);
		Assert.Equal(grabbed, Ask<int>("GetNutsGrabbed"));
		GameModeFlight.TrackedStats stats = Ask<GameModeFlight.TrackedStats>("GetStats");
		// Each of the first two per-type counters holds one grab, so these counters count grabs,
		// not nut values.
		Assert.Equal(new[] { 1, 1 }, stats.m_NutsCollectedByType.Take(2));
		Animation body = Go("Squirrel").GetComponent<Animation>();
		Assert.True(body.IsPlaying("Chomp 2") || body.IsPlaying("Chomp 3"));
		// The run's grabs are not yet in the saved total; they are handed over when the world
		// pauses.
		Assert.Equal(0, Nuts());
		Pause(true);
		Host.Frame();
		Assert.Equal(grabbed, Nuts());
		Assert.Equal(grabbed.ToString(), Text("Nut-Count"));
		// The test expects 800 extra nuts to trigger the goodies hint effect.
		Send("AddNuts", 800);
		Host.Frame();
		Assert.NotNull(Go("FX-Shop-Hint(Clone)"));		// the goodies hint
		Launch();
		Make<PlayerGoodies>();
		// After a relaunch, a fresh PlayerGoodies must read grabbed + 800, so the pause hand-over
		// and AddNuts were both stored.
		Assert.Equal(grabbed + 800, Nuts());
	}

	[Fact]
	public void SpecialNutsAndMagnet_BoostWobbleAndPull()
	{
		Play();
		Clear();
		// rate measures the distance flown in half a second of game time.
		Func<float> rate = () => { float d = Distance(); Host.Advance(0.5f); return Distance() - d; };
		float normal = rate();
		Drop("Hot-Nut");
		Host.Frame();
		Assert.NotNull(Player.Find("FX-Fire-Trail(Clone)"));
		// The hot nut adds a fire trail and raises the speed to more than 1.4 times the normal
		// rate.
		Assert.True(rate() > normal * 1.4f);
		Camera cam = Go("Main Camera").GetComponent<Camera>();
		float fov = cam.fov;
		Drop("Bad-Nut");
		Host.Advance(0.1f);
		// Within 0.1 s the bad nut moves the field of view by more than a degree. After another
		// 5.5 s it is back exactly at the starting value.
		Assert.True(Math.Abs(cam.fov - fov) > 1f);
		Host.Advance(5.5f);
		Assert.Equal(fov, cam.fov);
		Send("ActivateMagnet");
		Assert.NotNull(Player.Find("Magnet(Clone)"));
		// The gold nut's offset is checked again below: it still sits 5 units behind the player on
		// z, to two decimals, because the plain magnet left it where it was.
		GameObject nut = Drop("Nut", 0f, 5f), gold = Drop("Gold-Nut", 0f, -5f);
		Host.Advance(1f);
		Assert.False(nut.active);		// pulled in and grabbed
		Assert.True(gold.active);		// gold nuts need the gold magnet
		Assert.Equal(-5f, gold.transform.position.z - Player.position.z, 2);
	}

	[Fact]
	public void Crash_PausesPlaysCrashThenGameOverGoalsAdAndEndOfRound()
	{
		Play();
		Clear();
		Drop("Tree");
		Host.Advance(0.1f);
		float d = Distance();
		Host.Advance(0.5f);
		// The tree is hit within the first 0.1 s, and from then on the distance stays frozen.
		Assert.Equal(d, Distance());
		Assert.True(Go("Squirrel").GetComponent<Animation>().IsPlaying("Tree Crash"));
		Host.Advance(1.5f);
		// After 1.5 s game over has run. The longest flight equals the frozen distance, prefs were
		// saved, and the rounded distance was sent to both score services under their own
		// leaderboard keys.
		Assert.Equal(d, Ask<GameModeFlight.TrackedStats>("GetStats").m_LongestFlight);
		Assert.True(PlayerPrefs.HasKey("GoingNuts"));
		Assert.Contains(new KeyValuePair<string, long>("distance", Mathf.RoundToInt(d)), GameCenterBinding.ReportedScores);
		Assert.Contains(new KeyValuePair<string, int>("969466", Mathf.RoundToInt(d)), OpenFeintFacade.Scores);
		Assert.True(Shown("Goal-Complete-Panel"));
		// The crash completes the tree-collision goal, so that task's name heads the goal panel.
		Assert.Equal(Task(Goal<TaskCollidedWithTree>()).name, Text("Goal-Title"));
		Tap("Goal-OK-Button");
		Host.Advance(0.5f);
		// Closing the goal panel brings the ad banner half a second later. After 3.5 s the banner
		// is gone and the end-of-round panel shows.
		Assert.True(Shown("Ad-Banner-Frame"));
		Host.Advance(3.5f);
		Assert.False(Shown("Ad-Banner-Frame"));
		Assert.True(Shown("End-of-Round-Panel"));
		// The distance is truncated, not rounded, and grouped by N0. For example, 1234.7 becomes
		// "1,234m" in a culture that groups with commas.
		Assert.Equal(((int)d).ToString("N0") + "m", Text("Round-Distance"));
	}

	[Fact]
	public void BreakThrough_HelmetOnceAndHeadStartDestroyObstacles()
	{
		Play();
		Clear();
		// owls[0] is read later and is expected to count the DestroyedOwl messages heard.
		int[] owls = Hear("DestroyedOwl");
		Send("ActivateHelmet");
		GameObject tree = Drop("Tree");
		Host.Advance(0.1f);
		// null == tree uses Unity's overloaded equality, which treats a destroyed object as null.
		// Assert.Null checks the plain reference and would fail here.
		Assert.True(null == tree);
		Send("ActivateHeadStart");
		GameObject dynamite = Drop("Dynamite");
		Host.Advance(0.2f);
		// The head start blows up dynamite: its Sticks child is switched off and an explosion
		// effect is spawned.
		Assert.False(dynamite.transform.Find("Sticks").gameObject.active);
		Assert.NotNull(Go("FX-Explosion(Clone)"));
		GameObject owl = Drop("Owl");
		Host.Advance(1.5f);
		Assert.True(null == owl);
		Assert.Equal(1, owls[0]);
		Host.Advance(5f);		// the head start is over and the helmet used up
		float d = Distance();
		Drop("Tree");
		Host.Advance(0.5f);
		// With neither the helmet nor the head start active, a tree stops the run again. The
		// distance does not change over half a second, compared to zero decimals.
		Assert.Equal(d, Distance(), 0);
	}

	[Fact]
	public void NearMissesAndGodRays_ReachTheirGoalCounters()
	{
		Load();
		// The goal IDs are looked up before Play so that KeepGoals can make exactly these three
		// the active goals for the run.
		int trees = Goal<TaskTreesBrushed>(), rays = Goal<TaskGodRaysTouched>(), owls = Goal<TaskOwlsBrushed>();
		KeepGoals(trees, rays, owls);
		Play();
		Clear();
		int[] dynamite = Hear("BrushedDynamite");
		GameObject owl = Drop("Owl");
		// The world is paused so that the placed objects do not scroll away; each one is moved by
		// hand instead.
		Pause(true);
		foreach (GameObject g in new[] { Drop("Tree"), Drop("Dynamite"), Drop("God-Ray"), owl })
		{
			// Each object is put beside the player, 2.5 units right for a god ray and 3 for the
			// rest, which the test expects to count as a near miss. It is then moved 20 units
			// further right, which counts as flown past.
			g.transform.position = Player.position + new Vector3(g.name.StartsWith("God") ? 2.5f : 3f, 0f, 0f);
			Host.Frame();
			g.transform.position += new Vector3(20f, 0f, 0f);	// flown past
			Host.Frame();
		}
		Assert.All(new[] { trees, rays, owls }, id => Assert.True(Progress(id) > 0f));
		Assert.Equal(1, dynamite[0]);
	}

	[Fact]
	public void Items_ListedUsedAndHeadStartLeavesAfter150m()
	{
		Load();
		// Before the run, options 110 and 112 are added once each and 111 twice.
		Send("AddOption", 110, 1);
		Send("AddOption", 111, 2);
		Send("AddOption", 112, 1);
		Host.Advance(4f);
		Clear();
		UIScrollList list = Go("Item-List").GetComponent<UIScrollList>();
		Func<string> items = () => string.Join(",", list.Items.Select(i =>
			i.gameObject.GetComponent<ItemButtonBase>()._optionID + "x" + i.gameObject.transform.Find("Count").GetComponent<SpriteText>().Text));
		// Each entry reads as option ID, "x", count. The list puts 112 before 111, so it is not
		// sorted by ID.
		Assert.Equal("110x1,112x1,111x2", items());
		SpriteText hint = Go("Tap-To-Use").GetComponent<SpriteText>();
		Assert.False(hint.IsHidden());
		Tap("Item-Magnet");
		Host.Advance(0.1f);
		Assert.NotNull(Player.Find("Magnet(Clone)"));
		// Using the magnet lowers option 111's count from 2 to 1, yet its entry still leaves the
		// list.
		Assert.Equal(1, Ask<int, int>("GetOptionCount", 111));
		Assert.Equal("110x1,112x1", items());		// one magnet a run
		Assert.True(hint.IsHidden());
		// The first item use hides the Tap-To-Use hint and records one use in prefs.
		Assert.Equal(1, PlayerPrefs.GetInt("TapToUseCount"));
		Host.Advance(12f);
		Assert.True(Distance() > 150f);
		// Once the run is past 150 m, the head start's 110 entry is gone too, and only 112 is
		// left.
		Assert.Equal("112x1", items());
	}

	[Fact]
	public void Goals_ShownAdvancedCompletedMidRunAndReplacedAtGameOver()
	{
		Load();
		// This picks the goal-type nut task for nut type 0; an achievement can share the same task
		// kind.
		int nuts = Goal<TaskNutsCollected>(t => t.m_Type == 0 && Task(t.m_Task).type == GOAL);
		int[] keep = { nuts, Goal<TaskDistanceTraveled>(t => Task(t.m_Task).type == GOAL), Goal<TaskGamesPlayed>(), Goal<TaskSpendNuts>() };
		KeepGoals(keep);
		// The four kept goals are sorted by ID because the HUD is expected to list the three
		// lowest in that order, while the fourth waits inactive.
		Array.Sort(keep);
		Play();
		Clear();
		for (int i = 0; i < 3; ++i) Assert.Equal(Task(keep[i]).name, Text("Goal-" + (i + 1) + "-Title"));
		Assert.False(Active(keep[3]));
		int score = Ask<int>("GetTotalGoalScore");
		// Exactly m_Required nuts are dropped, one per frame, so the nut goal completes on the
		// last one.
		for (int i = Go("Tasks").GetComponents<TaskNutsCollected>().First(t => t.m_Task == nuts).m_Required; i > 0; --i)
		{
			Drop("Nut");
			Host.Frame();
		}
		Assert.Equal(Task(nuts).name, Text("NOW-Title"));
		Assert.True(Shown("Goal-Complete-NOW-Panel"));
		// Completion adds the task's score to the total and saves "id:100" in the Tasks string.
		Assert.Equal(score + Task(nuts).score, Ask<int>("GetTotalGoalScore"));
		Assert.Contains(nuts + ":100", Utilities.Load<string>("Tasks"));
		Host.Advance(4f);
		Assert.False(Shown("Goal-Complete-NOW-Panel"));
		Pause(true);
		// distance is the 1-based HUD slot of the distance goal. If it sorted first, its percent
		// label is Goal-1-Percent, showing the progress truncated to an int plus "%".
		int distance = Array.IndexOf(keep, Goal<TaskDistanceTraveled>(t => Task(t.m_Task).type == GOAL)) + 1;
		Assert.Equal((int)Progress(keep[distance - 1]) + "%", Text("Goal-" + distance + "-Percent"));
		Pause(false);
		Crash();
		Assert.True(Active(keep[3]));
		// After game over the completed nut goal drops out. The fourth goal becomes active, and
		// the lowest remaining kept ID heads the list.
		Assert.Equal(Task(keep.First(id => id != nuts)).name, Text("Goal-1-Title"));
	}

	[Fact]
	public void Ranks_RewardPaidOnceAndGoalPanelAnimatesTheRankUp()
	{
		Play();
		Clear();
		PlayerRankListener.SRank[] ranks = Go("GameManager").GetComponent<PlayerRankListener>()._ranks;
		Crash();		// completes the tree goal, worth the first rank
		// The rank reward goes straight into the saved nuts, and the saved rank becomes 1.
		Assert.Equal(ranks[0].rewardNuts, Nuts());
		Assert.Equal(1, Ask<int>("GetSavedRank"));
		Assert.Equal(ranks[0].name, Text("Goal-Rank"));
		Assert.StartsWith("+" + ranks[0].rewardNuts + " Nuts", Text("Goal-Reward"));
		Host.Advance(3f);
		Assert.Equal(ranks[1].name, Text("Goal-Rank"));
		// Three seconds later the panel has moved on to the next rank's name with the progress bar
		// full.
		Assert.Equal(1f, Go("Rank-Progress-Bar(Clone)").GetComponent<UIProgressBar>().Value);
		Tap("Goal-OK-Button");
		Host.Advance(4f);		// then the ad and the end of the round
		Assert.False(Shown("Goal-Complete-Panel"));
		Assert.Equal(ranks[1].name, Text("Round-Next-Rank"));
		Assert.Equal(ranks[1].name, Text("Rank-Label"));
		Launch();
		Play(1f);
		// A relaunch and a second of play leave the nuts and the rank unchanged, so the reward is
		// paid only once.
		Assert.Equal(ranks[0].rewardNuts, Nuts());
		Assert.Equal(1, Ask<int>("GetSavedRank"));
	}

	[Fact]
	public void Achievements_ActiveAfterSignInAndReportedToBothServices()
	{
		Play();
		Clear();
		int hoard = Goal<TaskNutsCollected>(t => Task(t.m_Task).type == ACHIEVEMENT);
		int marathon = Goal<TaskDistanceTraveled>(t => Task(t.m_Task).type == ACHIEVEMENT);
		// feint is the second service's achievement ID for the same task.
		int feint = Task(hoard).openFeintID;
		Assert.True(Active(hoard) && Active(marathon));
		Send("GrabbedNut", 1, 40);
		// Progress is sent to both services as the same value, 40 here and 100 after the next
		// grab.
		Assert.Contains(new KeyValuePair<string, float>(hoard.ToString(), 40f), GameCenterBinding.ReportedAchievements);
		Assert.Contains(new KeyValuePair<int, float>(feint, 40f), OpenFeintFacade.AchievementUpdates);
		Send("GrabbedNut", 1, 60);
		Assert.Contains(new KeyValuePair<string, float>(hoard.ToString(), 100f), GameCenterBinding.ReportedAchievements);
		Assert.Contains(new KeyValuePair<int, float>(feint, 100f), OpenFeintFacade.AchievementUpdates);
		// Once it reaches 100, the achievement is no longer active.
		Assert.False(Active(hoard));
		// The distance achievement is not reported on each change; it goes out only when the world
		// pauses.
		Assert.DoesNotContain(GameCenterBinding.ReportedAchievements, r => r.Key == marathon.ToString());
		Pause(true);		// periodic ones are sent when the world pauses
		Assert.Contains(GameCenterBinding.ReportedAchievements, r => r.Key == marathon.ToString() && r.Value > 0f);
	}

	[Fact]
	public void LifetimeStats_SavedAcrossRunsAndListedInTheStore()
	{
		Play();
		Clear();
		Drop("Gold-Nut");
		Host.Frame();
		Crash();
		// This is the first run's longest flight, before the second run is played.
		float first = Ask<GameModeFlight.TrackedStats>("GetStats").m_LongestFlight;
		Launch();
		// The second run plays 5 s before crashing, so its flight is longer than the first.
		Play(5f);
		Clear();
		Crash();
		GameModeFlight.TrackedStats s = Ask<GameModeFlight.TrackedStats>("GetStats");
		Assert.Equal(2, s.m_DeathsTotal);
		Assert.Equal(2, s.m_DeathsByTree);
		Assert.Equal(1, s.m_NutsCollectedByType[(int)EUITypes.Gold]);
		Assert.True(s.m_LongestFlight > first);
		// The total distance must be the sum of both flights; the second flight is the current
		// longest.
		Assert.Equal(first + s.m_LongestFlight, s.m_TotalDistanceTraveled, 2);
		OpenShop();
		Tap("Tab-Stats");
		Host.Advance(0.5f);
		// stat finds a stats row by its title text and reads the description that sits next to it.
		Func<string, string> stat = title => Host.SceneObjects.First(g => g.name == "Item-Title" && g.GetComponent<SpriteText>().Text == title)
			.transform.parent.Find("Item-Description").GetComponent<SpriteText>().Text;
		Assert.Equal("2", stat("Deaths By Tree"));
		Assert.Equal(Mathf.RoundToInt(s.m_LongestFlight) + "m", stat("Longest Flight"));
	}

	[Fact]
	public void ShopList_ShowsOptionsWithIconsPricesOwnedStateAndCounts()
	{
		Play();
		Send("AddOption", 110, 3);
		Send("AddOption", 121, 1);
		OpenShop();
		// The upgrades list must show exactly these five titles, in this order.
		Assert.Equal(new[] { "Head Start", "Magnet", "Helmet", "Large Magnet", "Gold Magnet" },
			Go("Panel-Upgrades-List").GetComponent<UIScrollList>().Items.Select(i => i.gameObject.GetComponent<GoodiesItem>().m_Title.Text));
		GoodiesItem headStart = Row("Head Start"), large = Row("Large Magnet"), gold = Row("Gold Magnet");
		Assert.Equal("250", headStart.m_CostText.Text);
		Assert.Equal("x3", headStart.m_CountText.Text);
		Assert.NotNull(headStart.transform.Find("Item-Icon-Holder/Icon-Option-110(Clone)"));
		// Option 121 was added above and shows as owned: no price, with the equipped marker on.
		Assert.Equal("", large.m_CostText.Text);
		Assert.True(large.m_Equipped.gameObject.active);
		Assert.Equal("2000", gold.m_CostText.Text);
		// The gold magnet is not owned, so it shows its price but neither the equipped marker nor
		// a count.
		Assert.False(gold.m_Equipped.gameObject.active || gold.m_CountText.gameObject.active);
		Tap("Tab-Nuts");		// each page is right on its first view
		Host.Advance(0.1f);
		GoodiesItem bag = Row("Bag of Nuts");
		Assert.Equal("$0.99", bag.m_CostText.Text);
		// Nut packs are priced in money, so the nut cost icon is hidden.
		Assert.False(bag.m_Equipped.gameObject.active || bag.m_CostIcon.active);
		Tap("Tab-Outfits");
		Host.Advance(0.1f);
		Assert.True(Row("Classic Squirrel").m_Equipped.gameObject.active);
		Assert.Equal("1500", Row("Flying Ace").m_CostText.Text);
		Assert.False(Row("Flying Ace").m_Equipped.gameObject.active);
		Tap("Back-Button");		// an option given while the shop is closed shows at the next opening
		Send("AddOption", 205, 1);
		OpenShop();
		// Option 205 now shows as owned on the outfits page, with an empty price.
		Assert.Equal("", Row("Flying Ace").m_CostText.Text);
	}

	[Fact]
	public void BuyingWithNuts_ChargesAddsSavesOrPromptsForMoreNuts()
	{
		Play();
		Send("SetSavedRank", 99);		// every rank paid: no rewards in between
		Send("AddNuts", 300);
		int[] upgrades = Hear("BoughtUpgrade");
		OpenShop();
		Buy("Magnet");
		Assert.True(Shown("Purchase-Confirm-Other"));
		// The magnet's price of 150 is shown. Confirming leaves 300 - 150 = 150 nuts.
		Assert.Equal("150", Label("Purchase-Confirm-Other"));
		Tap("Confirm-Nuts-Button");
		Host.Advance(0.1f);
		Assert.Equal(150, Nuts());
		Assert.Equal(1, Ask<int, int>("GetOptionCount", 111));
		Assert.Equal("x1", Row("Magnet").m_CountText.Text);
		Assert.Equal(1, upgrades[0]);
		// The purchase is logged as an analytics event with the negative nut amount.
		Assert.Contains("BuyItem {Nuts=-150, OptionID=111, Option=Magnet}", FlurryAndroid.Events);
		Buy("Gold Magnet");
		// The gold magnet's listed 2000 is more than the 150 left, so buying it prompts for more
		// nuts instead.
		Assert.True(Shown("Need-Nuts"));
		Tap("Need-Nuts-Yes-Button");
		Host.Advance(0.1f);
		Assert.True(Shown("Panel-MoreNuts"));
		Launch();
		Make<PlayerGoodies>();
		// After a relaunch the spent nuts and the one magnet are still stored, and the declined
		// gold magnet was never charged.
		Assert.Equal(150, Nuts());
		Assert.Equal(1, Ask<int, int>("GetOptionCount", 111));
	}

	[Fact]
	public void Outfits_WornSavedAndTheDefaultPutsTheSkinBack()
	{
		Play();
		Send("AddOption", 205, 1);
		OpenShop();
		Tap("Tab-Outfits");
		Host.Advance(0.1f);
		Renderer body = Go("Squirrel").GetComponent<Renderer>();
		string start = body.sharedMaterial.name;
		Material ace = Array.Find(Player.GetComponent<PlayerSkinDefinitions>().skins, s => s.optionID == 205).material;
		Buy("Flying Ace");
		Host.Frame();
		// With option 205 owned, buying the Flying Ace only puts it on. The body takes the skin's
		// exact material, and the equipped marker moves from the classic outfit.
		Assert.Same(ace, body.sharedMaterial);
		Assert.True(Row("Flying Ace").m_Equipped.gameObject.active);
		Assert.False(Row("Classic Squirrel").m_Equipped.gameObject.active);
		Launch();
		Play(1f);
		body = Go("Squirrel").GetComponent<Renderer>();
		// After the relaunch the renderer is fetched again, and the worn skin is compared by
		// material name.
		Assert.Equal(ace.name, body.sharedMaterial.name);
		OpenShop();
		Tap("Tab-Outfits");
		Host.Advance(0.1f);
		Buy("Classic Squirrel");
		Assert.Equal(start, body.sharedMaterial.name);
		// Buying the classic outfit puts back the material that was there at the start and sets
		// skin index 0.
		Assert.Equal(0, Ask<int>("GetSkin"));
	}

	[Fact]
	public void NutPacks_PurchaseAnswersUnpaid_NotConnectedAndNoNuts()
	{
		Play();
		OpenShop();
		Tap("Tab-Nuts");
		Host.Advance(0.5f);
		Buy("Bag of Nuts");
		Assert.Equal("$0.99", Label("Purchase-Confirm-Nuts"));
		Tap("Confirm-Money-Button");
		Host.Advance(0.1f);
		Assert.True(Shown("Panel-Loading"));
		// Confirming shows the loading panel and starts one store purchase for the pack's product
		// ID.
		Assert.Equal(new[] { "goingnuts.option301" }, StoreKitBinding.Purchases);
		Host.Advance(1f);
		Assert.True(Shown("Not-Connected"));
		Assert.False(Shown("Panel-Loading"));
		// A second later the purchase has ended in the Not-Connected panel, loading is hidden and
		// no nuts were credited.
		Assert.Equal(0, Nuts());
	}

	[Fact]
	public void ShopNavigation_LoadingBackTabsPromptErrorAndEscape()
	{
		Load();
		int visits = Goal<TaskOpenandCloseStore>();
		KeepGoals(visits);
		Play();
		Clear();
		Menu.BringIn("End-of-Round-Panel");
		Host.Advance(0.5f);
		Tap("Shop-Button");
		// The shop does not open on the same frame as the tap; it shows after half a second.
		Assert.False(Shown("Goodies-Select-Panel"));
		Host.Advance(0.5f);
		Assert.True(Shown("Goodies-Select-Panel"));
		Tap("Tab-Outfits");
		Host.Advance(0.5f);
		Assert.True(Shown("Panel-Outfits"));
		// Opening the shop already counts toward the open-and-close-store goal.
		Assert.True(Progress(visits) > 0f);
		Send("PromptToBuyNuts");
		Host.Advance(0.5f);
		// The nut prompt replaces the outfits page, and its back button returns to that page.
		Assert.True(Shown("Panel-Coin-Prompt") && !Shown("Panel-Outfits"));
		Tap("Prompt-Back-Button");
		Host.Advance(0.5f);
		Assert.True(Shown("Panel-Outfits") && !Shown("Panel-Coin-Prompt"));
		string title = "Oops", body = "Try again later";
		bool final = false;
		// The error title, body and flag are passed by reference, as this Messenger broadcast
		// requires.
		Messenger<string, string, bool>.BroadcastToAllListeners("ShowGoodiesError", ref title, ref body, ref final);
		Host.Advance(0.5f);
		Assert.Equal(title + body, Text("Error-Title") + Text("Error-Body"));
		Tap("Error-OK-Button");
		Host.Advance(0.5f);
		Assert.True(Shown("Panel-Outfits") && !Shown("Panel-Error"));
		// Escape is held for a single frame and then released, and that is enough to close the
		// shop.
		Host.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Host.SetKey(KeyCode.Escape, false);
		Host.Advance(0.5f);
		Assert.False(Shown("Goodies-Select-Panel"));
	}

	[Fact]
	public void Ads_InterstitialAfterGameOverHidesTheHudAndEnds()
	{
		Play();
		Clear();
		int[] done = Hear("InterstitialAdComplete");
		// This is the first of the objects the HUD overlay hides while an ad runs.
		GameObject hidden = Go("HUD-Overlay").GetComponent<HideOnInterstitialAd>().m_ObjectsToHide[0];
		Drop("Dynamite");
		Host.Advance(0.1f);
		// The object is already hidden 0.1 s after the dynamite hit, before the ad banner appears.
		Assert.False(hidden.active);
		Host.Advance(1.5f);
		Assert.True(Shown("Ad-Banner-Frame") && MobclixAndroid.BannerShowing);
		Host.Advance(3.5f);
		Assert.Equal(1, done[0]);
		Assert.False(MobclixAndroid.BannerShowing);
		Assert.True(Shown("End-of-Round-Panel"));
		// When the ad completes, the banner closes, the end-of-round panel shows and the hidden
		// object is visible again.
		Assert.True(hidden.active);
	}

	// The conversion server on this machine: waits for the game's next request while the game runs,
	// answers it with that status and gives its query
	static string Answer(System.Net.HttpListener server, int status)
	{
		// Each pass sleeps 10 ms of real time and advances 0.1 s of game time so the game can send
		// its request. That gives up to 300 passes, about 3 s real and 30 s of game time.
		System.Threading.Tasks.Task<System.Net.HttpListenerContext> asked = server.GetContextAsync();
		for (int i = 0; i < 300 && !asked.IsCompleted; ++i) { System.Threading.Thread.Sleep(10); Host.Advance(0.1f); }
		Assert.True(asked.IsCompleted, "no request");
		// Closing the response sends the status, so the game sees this try end as success or
		// failure.
		asked.Result.Response.StatusCode = status;
		asked.Result.Response.Close();
		return asked.Result.Request.Url.Query;
	}

	[Fact]
	public void SocialAndAnalytics_EventsDashboardsConversionAndRatePrompt()
	{
		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		// Port 0 lets the system pick a free loopback port. The listener is stopped at once so
		// HttpListener can bind that port.
		int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		string url = Scenes.ConversionUrl;
		using (System.Net.HttpListener server = new System.Net.HttpListener())
		{
			server.Prefixes.Add("http://localhost:" + port + "/");
			server.Start();
			// The conversion URL is pointed at the local server; its format slots are filled with
			// the hid, app and date values. The saved url is put back before the server is
			// disposed.
			Scenes.ConversionUrl = "http://localhost:" + port + "/a/conversion?hid={0}&app={1}&event=Purchase&date={2}";
			Play(0.1f);
			Assert.Contains("StartLevel {}", FlurryAndroid.Events);
			OpenFeintInterface.ShowDashboard();
			GameCenterInterface.ShowLeaderboard("distance");
			Assert.Contains("Dashboard", OpenFeintFacade.Launches);
			Assert.Contains(GameCenterBinding.Shown, s => s.EndsWith("distance"));
			Assert.Equal(1, PlayerPrefs.GetInt("FirstRun"));
			// The first-run date is kept so it can be matched in the retried query below.
			string firstRun = PlayerPrefs.GetString("FirstRunDate");
			for (int i = 0; i < 3; ++i) Answer(server, 503);		// the three tries fail
			Host.Advance(2f);
			// No success is recorded after the failed tries.
			Assert.Equal(0, PlayerPrefs.GetInt("PurchaseTracked"));
			Launch();
			Play(0.1f);
			// On the next launch the query must carry this app's bundle ID and the saved first-run
			// date.
			Assert.Contains("app=" + PlatformExtraInfo.GetBundleID() + "&event=Purchase&date=" + firstRun, Answer(server, 200));		// posted again
			// This waits, up to 100 passes, for the 200 answer to be recorded as tracked.
			for (int i = 0; i < 100 && 0 == PlayerPrefs.GetInt("PurchaseTracked"); ++i) { System.Threading.Thread.Sleep(20); Host.Advance(0.5f); }
			Scenes.ConversionUrl = url;
		}
		Assert.Equal(1, PlayerPrefs.GetInt("PurchaseTracked"));
		// The second launch has no rate prompt yet.
		Assert.Null(EtceteraAndroid.OpenAlert);
		Launch();
		Play(1f);
		Assert.Null(Go("Jumptap"));		// tracked: not posted again
		Assert.NotNull(EtceteraAndroid.OpenAlert);		// from the third launch on: the rate prompt
		EtceteraAndroid.AnswerAlert("Rate Now!");
		Assert.Contains("market://details?id=" + PlatformExtraInfo.GetBundleID(), Host.OpenedUrls);		// this app's page
		Launch();
		Play(1f);
		// After "Rate Now!" was chosen, the prompt does not come back on the next launch.
		Assert.Null(EtceteraAndroid.OpenAlert);
	}

	[Fact]
	public void DeviceSettings_OrientationAnalyticsExcluderStoreVersionPersistence()
	{
		Play(1f);
		Host.SetDeviceOrientation(DeviceOrientation.LandscapeRight);
		Host.Frame();
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Host.SetDeviceOrientation(DeviceOrientation.Portrait);		// not allowed
		Host.Frame();
		// Landscape right is followed, but portrait is refused, so the orientation stays landscape
		// right.
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Host.Pause(true);
		// Pausing the host ends the analytics session, as the log shows.
		Assert.Contains("Flurry: session ended", Log.ToString());
		Host.Pause(false);
		Assert.Equal(Go("Version").GetComponent<VersionNumber>().versionString, Text("Version-Label"));
		GameObject android = Make<PlatformExcluder>(p => p.m_ExcludeFromPlatforms = new[] { PlatformExcluder.Platforms.UNITY_ANDROID }).gameObject;
		GameObject other = Make<PlatformExcluder>(p => p.m_ExcludeFromPlatforms = new[] { PlatformExcluder.Platforms.UNITY_IPHONE }).gameObject;
		Assert.False(PlatformExtraInfo.IsAmazonStore());
		Make<PlatformExtraInfo>(p => p.m_BundleID = "com.example.downhill.am");
		Host.Frame();
		// After a frame, the excluder set for Android has destroyed its object and the one set for
		// iPhone is kept. null == checks destruction through Unity's equality.
		Assert.True(null == android && null != other);
		// With that bundle ID set, the store check reports true.
		Assert.True(PlatformExtraInfo.IsAmazonStore());
		GameObject badge = Go("Version-Badge"), goodies = Go("Goodies-Select-Panel");
		Host.LoadLevel(Scenes.Level);		// play again
		Host.Advance(2f);
		// Reloading the level keeps the very same badge and goodies panel, still under the
		// Panel-Manager, and only one StartupSettings object.
		Assert.Same(badge, Go("Version-Badge"));
		Assert.Same(goodies, Go("Goodies-Select-Panel"));
		Assert.Same(Go("Panel-Manager").transform, goodies.transform.parent);
		Assert.Single(Host.SceneObjects, g => g.name == "StartupSettings");
	}

	[Fact]
	public void GaugesAndTimers_FormatEffectsAndFade()
	{
		BasicEffect up = Host.NewPrefab("FX-Up").AddComponent<BasicEffect>();
		UIGaugeNumber number = Make<UIGaugeNumber>(g => { g.m_HideWhenStatic = true; g.m_IncreaseEffect = up; });
		SpriteText text = number.GetComponent<SpriteText>();
		Host.Frame();
		// The gauge starts hidden because it is static.
		Assert.True(text.IsHidden());
		number.SetValue(12);
		// The value 12 is shown with one decimal, and its increase effect is attached as a child.
		Assert.Equal("12.0", text.Text);
		Assert.False(text.IsHidden());
		Assert.NotNull(number.transform.Find("FX-Up(Clone)"));
		Host.Advance(2.1f);
		Assert.True(text.IsHidden());		// static: faded out
		UIGaugeTime clock = Make<UIGaugeTime>();
		// With 90 s left the clock shows whole minutes: 90 / 60 gives 1, shown as "01m". After 60
		// s, 30 s remain and it switches to seconds, ":30".
		Timer timer = new Timer(90f, false);
		clock.SetTimer(timer);
		clock.RefreshValueFromTimer();
		Assert.Equal("01m", clock.GetComponent<SpriteText>().Text);
		timer.Update(60f);
		clock.RefreshValueFromTimer();
		Assert.Equal(":30", clock.GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void EffectsAndDecoration_ChannelsSpinMaterialsScrollAnimationsPointers()
	{
		Play();
		Clear();
		BasicEffect fx = Host.NewPrefab("FX-Test").AddComponent<BasicEffect>();
		GameObject player = Player.gameObject;
		float duration = 0.5f;
		int channel = 1;
		string node = "";
		// The effect is attached to the player on channel 1 for 0.5 s, with every argument passed
		// by reference.
		Messenger<BasicEffect, float, int, string>.Broadcast(player, "AttachEffect", ref fx, ref duration, ref channel, ref node);
		Transform first = Player.Find("FX-Test(Clone)");
		Messenger<BasicEffect, float, int, string>.Broadcast(player, "AttachEffect", ref fx, ref duration, ref channel, ref node);
		Host.Frame();
		Assert.True(null == first.gameObject);		// the channel's effect was replaced
		Assert.NotNull(Player.Find("FX-Test(Clone)"));
		// The 0.7 s wait is longer than the 0.5 s duration.
		Host.Advance(0.7f);
		Assert.Null(Player.Find("FX-Test(Clone)"));		// its time ran out
		GameObject hot = Drop("Hot-Nut", 10f);
		// A hot nut carries a flame effect from the moment it is dropped.
		Assert.NotNull(hot.transform.Find("FX-Flame(Clone)"));
		GameObject ray = Drop("God-Ray", 10f), owl = Drop("Owl", 10f), tree = Drop("Tree", -10f);
		Quaternion spin = hot.transform.rotation;
		Host.Frame();
		Assert.True(owl.transform.Find("Wings").GetComponent<Animation>().IsPlaying("Flap"));
		Host.Advance(1f);
		Assert.NotEqual(spin, hot.transform.rotation);
		// After a second the hot nut has spun and the god ray's texture has scrolled to a y offset
		// of 0.5, checked to one decimal.
		Assert.Equal(0.5f, ray.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").y, 1);
		// The trunk's material is one picked from its RandomMaterial list.
		Assert.Contains(tree.transform.Find("Trunk").GetComponent<Renderer>().sharedMaterial,
			tree.transform.Find("Trunk").GetComponent<RandomMaterial>()._materials);
		PrefabPointer owlPointer = Make<PrefabPointer>(p => p.m_Prefab = Level._owlPrefab);
		// Is compares the prefabs: setting m_Prefab directly and calling SetPrefab with the owl
		// give a match, and another prefab gives none.
		Assert.True(owlPointer.Is(Make<PrefabPointer>(p => p.SetPrefab(Level._owlPrefab))));
		Assert.False(owlPointer.Is(Make<PrefabPointer>(p => p.m_Prefab = Level._spawnables[0].prefab)));
		hot.SetActiveRecursively(false);
		Host.Frame();
		// Deactivating the nut removes its flame effect.
		Assert.Null(hot.transform.Find("FX-Flame(Clone)"));
	}
}
