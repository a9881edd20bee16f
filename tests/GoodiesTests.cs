// The player's goodies, ranks, the option data and the shop's plumbing (message boxes, purchases).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its objects through the World helpers and reaches them by message name strings,
/// so renaming a message breaks these tests at run time rather than at compile time.
/// </summary>
public class GoodiesTests : World
{
	// A script a message box calls back by name
	public class Probe : MonoBehaviour
	{
		/// <summary>
		/// Counts calls to Hit. Hit is private and is reached only through the "Hit" function name
		/// that a message box is given.
		/// </summary>
		public int Calls;
		void Hit() { ++Calls; }
	}

	/// <summary>
	/// Thin wrappers over the GetOptionCount and CanPlayerUse messages, which keep the option
	/// assertions short.
	/// </summary>
	static int Count(int option) { return Ask<int, int>("GetOptionCount", option); }
	static bool CanUse(int option) { return Ask<int, bool>("CanPlayerUse", option); }

	[Fact]
	public void PlayerGoodies_NutsFloorAtZeroAndOptionsCountUseAndReload()
	{
		Make<PlayerGoodies>();
		Send("AddNuts", 50);
		// Adding 50 and then -80 must leave 0 rather than -30. The 30 added next is what must
		// survive the reload below.
		Send("AddNuts", -80);
		Assert.Equal(0, Nuts());
		Send("AddNuts", 30);
		Send("AddOption", 111, 2);
		// A use with false spends one of the two copies (2 to 1) without blocking the option, so
		// CanUse stays true.
		Send("UseOption", 111, false);
		Assert.Equal(1, Count(111));
		Assert.True(CanUse(111));
		Send("UseOption", 111, true);		// one use a run
		Send("UseOption", 111, true);
		Assert.Equal(0, Count(111));
		// After the one-use-a-run use, the count is 0 and the option is blocked. Option 112 was
		// never added, so it cannot be used either.
		Assert.False(CanUse(111) || CanUse(112));
		Assert.True(Ask<int, int>("GetOptionLastTimeUsed", 111) > 0);
		// An option that was never used answers -1, while a used one answers a positive time.
		Assert.Equal(-1, Ask<int, int>("GetOptionLastTimeUsed", 112));
		Send("AddOption", 205, 1);
		Send("SetSkin", 205);
		Send("SetSavedRank", 2);
		// Launch is where the state must carry over: nuts, counts, skin and rank are read back by
		// the fresh PlayerGoodies, while the run-only block on 111 is not.
		Launch();
		Make<PlayerGoodies>();
		Assert.Equal(30, Nuts());
		Assert.Equal(0, Count(111));
		Assert.True(CanUse(111));		// the one-use block lasts until the next load
		Assert.Equal(205, Ask<int>("GetSkin"));
		Assert.Equal(2, Ask<int>("GetSavedRank"));
	}

	[Fact]
	public void PlayerGoodies_SaveFromAnotherDeviceLosesNutsAndOptionsButKeepsRank_UnownedSkinIgnored()
	{
		Make<PlayerGoodies>();
		Send("AddNuts", 70);
		Send("AddOption", 205, 1);
		Send("SetSavedRank", 3);
		// Swapping the device identifier inside the saved PlayerData string makes the save look as
		// if it was written elsewhere. The skin is then forced to 205, which that save no longer
		// owns, so it falls back to 0.
		PlayerPrefs.SetString("PlayerData", PlayerPrefs.GetString("PlayerData").Replace(SystemInfo.deviceUniqueIdentifier, "another-phone"));
		PlayerPrefs.SetInt("SelectedSkin", 205);
		Launch();
		Make<PlayerGoodies>();
		Assert.Equal(0, Nuts());
		Assert.False(CanUse(205));
		Assert.Equal(3, Ask<int>("GetSavedRank"));
		Assert.Equal(0, Ask<int>("GetSkin"));
	}

	static PlayerRankListener Ranks()
	{
		// The second Rank argument behaves as the score span of each rank, so A, B and C are
		// reached at totals 2, 5 and 10. The third argument is the nut reward (10, 20, 0) and the
		// fourth is an option given (111 for B).
		return Make<PlayerRankListener>(p => p._ranks = new[] { Scenes.Rank("A", 2, 10, 0), Scenes.Rank("B", 3, 20, 111), Scenes.Rank("C", 5, 0, 0) });
	}

	[Theory]
	[InlineData(0, "A", 0, null)]
	[InlineData(4, "B", 2, "A")]
	[InlineData(12, "C", 5, "C")]
	public void NextRank_IsTheFirstNotReachedWithProgressInto_OrTheLastFull_RankIsTheHighestReached(int score, string rank, int progress, string reached)
	{
		Ranks();
		PlayerRankListener.SRank next = null;
		int into = -1;
		Messenger<int, PlayerRankListener.SRank, int>.BroadcastToAllListeners("GetNextRank", ref score, ref next, ref into);
		Assert.Equal(rank, next.name);
		Assert.Equal(progress, into);
		Assert.Equal(reached, Ask<int, PlayerRankListener.SRank>("GetRankFromScore", score)?.name);
	}

	[Fact]
	public void RankRewards_PaidOnceEachAndTheSavedRankKeptOnTheNextStart()
	{
		// An array holds the running total so that the lambda can update it; each GoalComplete
		// carries the previous total as before and the new one as score.
		int[] total = { 0 };
		Make<PlayerGoodies>();
		Ranks();
		Host.Frame();
		Action<int> complete = score =>
		{
			int id = 1, before = total[0];
			total[0] = score;
			Messenger<int, int, int>.BroadcastToAllListeners("GoalComplete", ref id, ref before, ref score);
		};
		complete(1);
		Assert.Equal(0, Nuts());
		// Reaching A twice with score 2 must pay A's 10 nuts only once.
		complete(2);
		complete(2);
		Assert.Equal(10, Nuts());
		complete(5);
		// Going from 2 to 5 reaches B: 10 + 20 = 30 nuts, one copy of option 111, and a saved rank
		// of 2.
		Assert.Equal(30, Nuts());
		Assert.Equal(1, Count(111));
		Assert.Equal(2, Ask<int>("GetSavedRank"));
		Launch();
		// This listener answers the total goal score with 5, so the restarted goodies see B as
		// already reached. Nuts staying at 30 shows that no reward is paid twice.
		Messenger<int>.AddListener(new GameObject("Tasks"), "GetTotalGoalScore", (ref int s) => s = 5);
		Make<PlayerGoodies>();
		Ranks();
		Host.Frame();
		Assert.Equal(30, Nuts());
	}

	[Fact]
	public void GoalPanel_APressShowsTheEndAtOnce_AndThePanelAnimatesAgainAfterBeingSwitchedOff()
	{
		Play();
		Player.GetComponent<CharacterController>().enabled = false;		// a flight that hits nothing
		GameObject panel = Go("Goal-Complete-Panel");
		Action<int, int> show = (before, after) =>
		{
			int id = 1;
			bool wait = false;
			Messenger<int, int, int, bool>.BroadcastToAllListeners("ShowGoalComplete", ref id, ref before, ref after, ref wait);
		};
		show(1, 3);		// from Branch Hopper (0 of 1) up to Canopy Glider (1 of 2)
		Host.Advance(1f);
		// The press is meant to skip the animation, so the final rank and bar must show straight
		// after it: 1 of 2 gives a bar value of 0.5.
		Send("GoalCompleteButtonPressed");
		Transform bar = Go("Rank-Progress-Bar(Clone)").transform;
		Assert.Equal("Canopy Glider", Text("Goal-Rank"));
		Assert.Equal("1/2", bar.Find("progress-text").GetComponent<SpriteText>().Text);
		Assert.Equal(0.5f, bar.GetComponent<UIProgressBar>().Value);
		show(1, 3);
		Host.Advance(1f);
		// Switching the panel off and on between shows checks that the next show still animates.
		// The 8 seconds give it time to reach Sky Acorn.
		panel.SetActiveRecursively(false);
		panel.SetActiveRecursively(true);
		show(3, 5);		// on to Sky Acorn
		Host.Advance(8f);
		Assert.Equal("Sky Acorn", Text("Goal-Rank"));
	}

	/// <summary>
	/// The first option spells its true values as Yes, T, 1 and true. The second has no costBang or
	/// parentOptionID, spells available as y, and has visible 0, so it appears only when invisible
	/// options are asked for.
	/// </summary>
	const string Options = @"<ArrayOfOption>
		<option><optionID>1</optionID><title>One</title><type>gear</type><cost>0</cost><costBang>5</costBang><rewardBang>0</rewardBang>
			<autoSet>Yes</autoSet><parentOptionID>7</parentOptionID><isRepeatable>T</isRepeatable><wallPostID>-1</wallPostID><available>1</available><visible>true</visible></option>
		<option><optionID>2</optionID><title>Two</title><cost>99</cost><rewardBang>10</rewardBang><autoSet>no</autoSet>
			<isRepeatable>false</isRepeatable><wallPostID>3</wallPostID><available>y</available><visible>0</visible></option>
	</ArrayOfOption>";

	[Fact]
	public void ParseOptions_ReadsFieldsAndDefaults_InvisibleOnlyOnRequest_BadDataFails()
	{
		Dictionary<int, PlayerOptionParser.Option> visible = PlayerOptionParser.ParseOptions(Options, false);
		PlayerOptionParser.Option one = Assert.Single(visible).Value;
		// The missing description comes back as an empty string, and the parent 7 and wallPostID
		// -1 are read as written.
		Assert.Equal(new object[] { 1, "One", "", "gear", 0, 5, 7, true, true, true, -1 },
			new object[] { one.OptionID, one.Title, one.Description, one.Type, one.Cost, one.CostBang, one.ParentOptionID, one.AutoSet, one.IsRepeatable, one.Available, one.WallPostID });
		PlayerOptionParser.Option two = PlayerOptionParser.ParseOptions(Options, true)[2];
		// The missing fields take defaults: costBang 0 and parent -1. The word no and false read
		// as false, and y reads as true.
		Assert.Equal(new object[] { 99, 0, 10, -1, false, false, true }, new object[] { two.Cost, two.CostBang, two.RewardBang, two.ParentOptionID, two.AutoSet, two.IsRepeatable, two.Available });
		// Text that is not XML gives an empty result, but an option that lacks its optionID throws
		// FormatException.
		Assert.Empty(PlayerOptionParser.ParseOptions("not xml", true));
		Assert.Throws<FormatException>(() => PlayerOptionParser.ParseOptions(Options.Replace("<optionID>2</optionID>", ""), true));
	}

	[Fact]
	public void ParseRecord_HandleBangAndOptionsWithParents_MissingFields()
	{
		PlayerOptionParser record = new PlayerOptionParser();
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");		// a device that writes 40,5
		Assert.True(record.ParseRecord(@"<PlayerDetail><player><handle>Sam</handle><bang>12</bang></player><options>
			<Opt><optionID>5</optionID><progress>-2</progress></Opt>
			<Opt><optionID>6</optionID><parentOption>5</parentOption><progress>40.5</progress></Opt>
			<Opt><optionID>8</optionID><parentOption>9</parentOption></Opt>
			<Opt><optionID>5</optionID><progress>-1</progress></Opt></options></PlayerDetail>"));
		Assert.Equal("Sam", record.m_Handle);
		Assert.Equal(12, record.m_CurrentBang);
		// Option 5 appears twice. The later progress of -1 replaces the earlier -2, while child 6,
		// which was attached to 5 in between, is kept.
		Assert.Equal(PlayerOptionParser.OptionValue.s_ProgressCompleted, record.m_PlayerOptions[5].Progress);		// the later record wins
		Assert.Equal(40.5f, record.m_PlayerOptions[5].m_Children[6].Progress);		// and keeps the children
		// Option 8 names parent 9, which has no record of its own, so an entry for 9 is made to
		// hold it. Its missing progress reads as 0.
		Assert.Equal(0f, record.m_PlayerOptions[9].m_Children[8].Progress);
		PlayerOptionParser noHandle = new PlayerOptionParser();
		// A player with no handle still fails the parse, but the bang and the options are read
		// anyway.
		Assert.False(noHandle.ParseRecord("<PlayerDetail><player><bang>3</bang></player><options><Opt><optionID>4</optionID></Opt></options></PlayerDetail>"));
		Assert.Equal(3, noHandle.m_CurrentBang);
		Assert.True(noHandle.m_PlayerOptions.ContainsKey(4));
		Assert.False(new PlayerOptionParser().ParseRecord("<PlayerDetail><options/></PlayerDetail>"));
		// A handle with no bang throws FormatException, while a record with no player at all only
		// returns false.
		Assert.Throws<FormatException>(() => new PlayerOptionParser().ParseRecord("<PlayerDetail><player><handle>Sam</handle></player></PlayerDetail>"));
	}

	[Fact]
	public void ShopData_MissingOrBadOptionsPutAFinalErrorOnScreen()
	{
		// A fresh folder name per run keeps the resource files apart. Broken.xml holds truncated
		// XML for the second half of the test.
		string folder = Path.Combine(Path.GetTempPath(), "res-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "Broken.xml"), "<ArrayOfOption><option>");
		Host.ResourcesFolder = folder;		// no Options there
		int[] loaded = Hear("OptionsLoaded");
		Play();
		Menu.BringIn("Goodies-Select-Panel");
		Host.Advance(0.5f);
		Assert.True(Shown("Panel-Error"));
		Assert.Equal("Store Unavailable|The store items could not be loaded.", Text("Error-Title") + "|" + Text("Error-Body"));
		Assert.False(Go("Error-OK-Button").GetComponent<UIButton>().controlIsEnabled);		// nothing to go back to
		Assert.False(Program.Tap("Error-OK-Button", 1));		// and not on screen
		// The title is cleared here so that the later check shows the broken resource puts the
		// error up again on its own.
		Go("Error-Title").GetComponent<SpriteText>().Text = "";
		GoodiesManager gm = Go("Goodies-Select-Panel").GetComponent<GoodiesManager>();
		gm.m_OptionsResource = "Broken";
		gm.StartCoroutine(gm.GetGameData());
		Host.ResourcesFolder = null;
		Directory.Delete(folder, true);
		Assert.Equal("Store Unavailable", Text("Error-Title"));
		// A failed load never announces OptionsLoaded and leaves no option data behind, so option
		// 110 is not found.
		Assert.Equal(0, loaded[0]);
		Assert.Null(Ask<int, PlayerOptionParser.Option>("GetOption", 110));
	}

	[Fact]
	public void MessageBox_ShowsTheTextConfirmCallsBackNextFrameCancelDoesNot()
	{
		GoodiesManager gm = Make<GoodiesManager>();
		// Both boxes are built under the manager, each with a child named Label that takes the
		// message text.
		Host.Build(() =>
		{
			foreach (string name in new[] { "Box-A", "Box-B" })
			{
				GameObject box = new GameObject(name);
				box.transform.parent = gm.transform;
				box.AddComponent<UIPanel>();
				GameObject label = new GameObject("Label");
				label.transform.parent = box.transform;
				label.AddComponent<SpriteText>();
			}
		});
		Probe probe = Make<Probe>();
		Action<string> show = panel =>
		{
			MonoBehaviour script = probe;
			string function = "Hit", values = "", text = "Sure?";
			Messenger<string, MonoBehaviour, string, string, string>.BroadcastToAllListeners("MessageBoxCustom", ref panel, ref script, ref function, ref values, ref text);
		};
		show("Box-A");
		Assert.True(Shown("Box-A"));
		Assert.Equal("Sure?", Text("Label"));
		// A second box while one is up replaces it, so after the advance only Box-B is left.
		show("Box-B");		// one message at a time
		Host.Advance(0.5f);
		Assert.False(Shown("Box-A"));
		gm.OnMessageBoxConfirm();
		// Confirm does not call back at once; the Hit call lands only after the next advance, and
		// Box-B closes.
		Assert.Equal(0, probe.Calls);
		Host.Advance(0.5f);
		Assert.Equal(1, probe.Calls);
		Assert.False(Shown("Box-B"));
		show("Box-A");
		// Cancel closes the box, so the confirm after it finds nothing to call and the count stays
		// at 1.
		gm.OnMessageBoxCancel();
		gm.OnMessageBoxConfirm();
		Host.Advance(0.5f);
		Assert.Equal(1, probe.Calls);
	}

	[Fact]
	public void NutPackPurchase_ApprovedOnceGivesTheNutsThenUnpaidGivesNothing()
	{
		Make<PlayerGoodies>();
		GoodiesManager gm = Make<GoodiesManager>();
		gm.StartCoroutine(gm.GetGameData());
		GoodiesItem pack = Make<GoodiesItem>(i => i.m_OptionID = 301);
		// This approves one purchase. The first buy of pack 301 gives 1000 nuts and logs the
		// BuyNutPack event with the nuts held before.
		StoreKitBinding.TestOnlyApprove(true);
		pack.OnBuyConfirmed();
		Host.Advance(1f);
		Assert.Equal(1000, Nuts());
		Assert.Contains("BuyNutPack {NutsHad=0, NutsBought=1000}", FlurryAndroid.Events);
		// The second buy reaches the store again, as both recorded purchases show, but it is not
		// paid, so the nuts stay at 1000 and IAP FAILED is logged.
		pack.OnBuyConfirmed();
		Host.Advance(1f);
		Assert.Equal(1000, Nuts());
		Assert.Equal(new[] { "goingnuts.option301", "goingnuts.option301" }, StoreKitBinding.Purchases);
		Assert.Contains("IAP FAILED", Log.ToString());
	}
}
