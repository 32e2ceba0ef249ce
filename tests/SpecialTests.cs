/*
 * Drives the special quest screens from the home screen: term, weekly, key-locked, recommended
 * substory and ranking quests, their level lists, recollections and the briefing into battle. Find
 * resolves slash paths in which an optional [n] picks the nth child of that name, so repeated rows
 * can be addressed. Tap waits for the object and for the client and menu to settle; Label waits
 * for non-empty text. Each test checks request lines by prefix and suffix with Asked, and some
 * change reply data or AP before tapping to reach an error branch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpecialTests
{
	// The object at a path from a root, as the player's dump names it ("row(Clone)[2]" the third of that name); null until there.
	static GameObject Find(string path)
	{
		string[] segs = path.Split('/');
		// The first segment goes through GameObject.Find, so that root must be active; later
		// segments walk children, inactive ones included.
		Transform at = GameObject.Find(segs[0]).transform;
		foreach (string seg in segs.Skip(1)) {
			int b = seg.IndexOf('[');
			string name = b < 0 ? seg : seg.Substring(0, b);
			// Without [n] the first match is taken; ElementAtOrDefault gives null when fewer than
			// n+1 children share the name, so "listObj2(Clone)[2]" needs three.
			at = at.Cast<Transform>().Where(t => t.gameObject.name == name).ElementAtOrDefault(b < 0 ? 0 : int.Parse(seg.Substring(b + 1).TrimEnd(']')));
			if (at == null) return null;
		}
		return at.gameObject;
	}

	// A tap once the object is there and the menu has settled: no request or screen change under way, then the screens' own opening waits.
	static void Tap(string path, string message = "onButton")
	{
		// The object must exist before the settle wait, so the SendMessage below has something to
		// call.
		Assert.True(StandIn.Until(() => Find(path) != null), path);
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
		EngineLoop.Frames(30);
		Find(path).SendMessage(message);
	}

	// What the label at that path shows, once it shows something.
	static string Label(string path)
	{
		// The "is string t" pattern also fails on a null text, so a label that is missing or has
		// no text yet keeps the wait going.
		Assert.True(StandIn.Until(() => Find(path)?.GetComponent<UILabel>()?.text is string t && t != ""), path);
		return Find(path).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// With end left out, only the prefix is checked.
	/// </summary>
	static bool Asked(Server.StandInServer server, string start, string end = "") => server.Requests.Any(r => r.StartsWith(start) && r.EndsWith(end));

	// From the home screen: the special button opens the special top after its entrance request.
	static Server.StandInServer StartToSpecialTop()
	{
		// A story replayed in another test leaves this set (the game keeps it until the recollection screen wakes again).
		MenuSpecialRecollection.isBackRecollections = false;
		var server = StandIn.StartToHome();
		Tap("menu_sub_root/webview(Clone)/pos/btn_close");
		Tap("menu_sub_root/home_root(Clone)/buttons/btn_special");
		Assert.Equal("Try today's recommended quest!", Label("menu_sub_root/menu_special_top(Clone)/m_message"));
		Assert.True(Asked(server, "POST /game/eventstage/entrance/"));
		return server;
	}

	// The briefing's two steps, then the battle scene.
	static void Briefing()
	{
		Tap("menu_sub_root/briefing_friend_select(Clone)/btnNext");
		Tap("menu_sub_root/briefing_party_check(Clone)/btn_start");
		Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpStage"));
	}

	const string Levels = "menu_sub_root/special_level_root(Clone)";

	[Fact]
	public void TermQuestsListTheEventAndItsLevelsAHardLevelWantsMoreAPAndTheEasyOneStartsTheBattle()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToTerm");
			Tap("menu_sub_root/special_root(Clone)/scroll_offset/scrollview/listObj(Clone)");
			// The suffix /0 here against /1 in the key-locked test tells the two master list
			// requests apart.
			Assert.True(Asked(server, "POST /game/eventstage/list/get/master/term/", "/0"));
			Assert.Equal("Spring Dream", Label(Levels + "/title/subject"));
			Assert.True(Asked(server, "GET /game/eventstage/list/get/grade/term/", "/301"));
			Assert.Equal("AP 25", Label(Levels + "/m_scrollObject/listObj2(Clone)[0]/ap/ap_txt"));
			// The event message shown on arrival is dismissed before any row is tapped.
			Tap("EventManager/message");

			// The hard level costs 25 of the 21 AP.
			Tap(Levels + "/m_scrollObject/listObj2(Clone)[0]");
			Assert.Equal("Not enough AP", Label("menu_sub_root/common_popup_2btn(Clone)/pos/title_txt"));
			Tap("menu_sub_root/common_popup_2btn(Clone)/pos/btn_no");

			Tap(Levels + "/m_scrollObject/listObj2(Clone)[2]");
			Briefing();
			Assert.True(Asked(server, "POST /game/eventstage/start/term/", "/3011/0/0/0/0/0"));
		}
	}

	[Fact]
	public void WeeklyQuestsListTheirLevelsAndALevelStartsWithGameStartWeek()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToWeek");
			Tap("menu_sub_root/special_root(Clone)/scroll_offset/scrollview/listObj(Clone)");
			Assert.True(Asked(server, "POST /game/eventstage/list/get/master/week/"));
			Assert.Equal("Weekly Coin Quest", Label(Levels + "/title/subject"));
			Assert.True(Asked(server, "GET /game/eventstage/list/get/grade/week/", "/201"));
			// Hardest first: the hard level greyed until the ones below are cleared, the easy one open.
			Assert.True(Find(Levels + "/m_scrollObject/listObj2(Clone)[0]/overlap").activeSelf);
			Assert.False(Find(Levels + "/m_scrollObject/listObj2(Clone)[2]/overlap").activeSelf);
			Tap(Levels + "/m_scrollObject/listObj2(Clone)[2]");
			Briefing();
			Assert.True(Asked(server, "POST /game/eventstage/start/week/", "/2011/0/0/0/0/0"));
		}
	}

	[Fact]
	public void TheKeyLockedListShowsItsLockedEventUntilItClosesThenTheStageInfoPopup()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToKey");
			string row = "menu_sub_root/special_root(Clone)/scroll_offset/scrollview/listObj(Clone)";
			Assert.True(StandIn.Until(() => Find(row) != null));
			Assert.True(Asked(server, "POST /game/eventstage/list/get/master/term/", "/1"));
			// The row shows its lock, and no popup has appeared yet.
			Assert.True(Find(row + "/lock").activeSelf);
			Assert.Null(Find("menu_sub_root/common_popup_1btn(Clone)"));

			// The event closes 30 s after the server's time; the list checks every 20 s.
			EngineLoop.Frames(3000);
			Assert.Equal("Quests updated", Label("menu_sub_root/common_popup_1btn(Clone)/pos/title_txt"));
		}
	}

	[Fact]
	public void TheSpecialRecollectionListsTheLevelsStoriesAndReplaysTheClearedOne()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToTerm");
			Tap("menu_sub_root/special_root(Clone)/scroll_offset/scrollview/listObj(Clone)");
			Tap("EventManager/message");
			// Hidden after the tap, so the activeSelf wait below sees the replay show it again.
			Assert.False(Find("EventManager/message").activeSelf);
			Tap(Levels + "/m_recollectionButton");
			string rows = "menu_sub_root/special_level_recollection_root(Clone)/m_scrollObject/m_sroryButton(Clone)";
			Assert.Equal("Spring Dream II", Label(rows + "[1]/m_title"));
			Tap(rows + "[1]/m_button");
			Assert.True(StandIn.Until(() => Find("EventManager/message").activeSelf));
			Assert.Equal("Spring Dream: the dream of the normal level.", Label("EventManager/message/txt"));
		}
	}

	[Fact]
	public void TheRecommendedSubstoryOpensItsLevelsAndStartsWithGameStartSubstoryButNotWhenItIsNotListed()
	{
		using (var server = StartToSpecialTop()) {
			// A recommendation missing from the substory list: the error popup.
			var list = SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.ToList();
			SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.Clear();
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToRecommend");
			Assert.Equal("Not available", Label("menu_sub_root/common_popup_1btn(Clone)/m_title"));
			// The error comes without the master list ever being requested.
			Assert.False(Asked(server, "POST /game/substory/list/master/"));

			SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.AddRange(list);
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToRecommend");
			string levels = "menu_sub_root/substory_level_root(Clone)";
			Assert.Equal("Yuki's Dream", Label(levels + "/title/subject"));
			Assert.True(Asked(server, "POST /game/substory/list/master/"));
			Assert.True(Asked(server, "POST /game/substory/list/grade/", "/401"));

			// Back to the substory list, and its row to the levels again.
			Tap(levels + "/m_backButton");
			// Back leads to the substory list rather than the special top.
			Assert.Equal("04/01 00:00", Label("menu_sub_root/substory_root(Clone)/m_listView/listObj(Clone)/m_timeSchedule"));
			Tap("menu_sub_root/substory_root(Clone)/m_listView/listObj(Clone)");
			Tap(levels + "/m_scrollObject/listObj2(Clone)[1]");
			Briefing();
			Assert.True(Asked(server, "POST /game/substory/start/", "/4011/0/0/0/0/0"));
		}
	}

	[Fact]
	public void CancellingTheNotEnoughAPPopupOnTheSubstoryLevelsRefreshesAPAgain()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToRecommend");
			string levels = "menu_sub_root/substory_level_root(Clone)";
			Assert.Equal("Yuki's Dream", Label(levels + "/title/subject"));
			// The settle wait is written out so AP is zeroed right before the tap, after the level
			// rows have loaded.
			Assert.True(StandIn.Until(() => Find(levels + "/m_scrollObject/listObj2(Clone)[1]") != null && !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
			EngineLoop.Frames(30);
			SaveData.Data.ap = 0;
			Find(levels + "/m_scrollObject/listObj2(Clone)[1]").SendMessage("onButton");
			Assert.Equal("Not enough AP", Label("menu_sub_root/common_popup_2btn(Clone)/pos/title_txt"));
			// AP update requests are counted first, so the wait after cancelling sees a new one.
			int asked = server.Requests.Count(r => r.StartsWith("POST /user/ap/update/"));
			Tap("menu_sub_root/common_popup_2btn(Clone)/pos/btn_no");
			Assert.True(StandIn.Until(() => server.Requests.Count(r => r.StartsWith("POST /user/ap/update/")) > asked));
		}
	}

	[Fact]
	public void WithARecommendedBannerButNoWeeklyInfoTheTopStillOpensTheTermList()
	{
		// Cleared here too, since this test does not go through StartToSpecialTop.
		MenuSpecialRecollection.isBackRecollections = false;
		using (var server = StandIn.StartToHome()) {
			Tap("menu_sub_root/webview(Clone)/pos/btn_close");
			Tap("menu_sub_root/home_root(Clone)/buttons/btn_special");
			// Waits for the entrance reply so that clearing WEEK_STAGE_INFO happens after the
			// reply has set it.
			Assert.True(StandIn.Until(() => SCAPI_EventStageEntrance.Data.RESULT == 1 && SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO != null));
			SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO = null;
			Assert.Equal("Try today's recommended quest!", Label("menu_sub_root/menu_special_top(Clone)/m_message"));
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToTerm");
			Tap("menu_sub_root/special_root(Clone)/scroll_offset/scrollview/listObj(Clone)");
			Assert.Equal("Spring Dream", Label(Levels + "/title/subject"));
		}
	}

	const string Ranking = "menu_sub_root/ranking_root(Clone)";
	const string Detail = "menu_sub_root/ranking_detail(Clone)";

	[Fact]
	public void DreamMastersListsTheRankingsAndARankingsDetailStartsItsBattle()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToDreamMasters");
			string row = Ranking + "/accordion/masters/childRoot/prefabAccordionElement(Clone)";
			Assert.True(StandIn.Until(() => Find(row + "/rankingTyepIcon") != null));
			Assert.True(Asked(server, "POST /rankingstage/list/get/open/"));
			// The sprite shows the ranking type from the open list.
			Assert.Equal("atb_icon_128_e", Find(row + "/rankingTyepIcon").GetComponent<UISprite>().spriteName);
			// activeInHierarchy shows the minor group's row is visible, not just present.
			Assert.True(Find(Ranking + "/accordion/minor/childRoot/prefabAccordionElement(Clone)").activeInHierarchy);

			Tap(row);
			Assert.Equal("1 - 3", Label(Detail + "/labelRankingRange"));
			// The suffix /10/1/0 tells this ranking's detail request from the group one's /11/1/1.
			Assert.True(Asked(server, "POST /rankingstage/detail/get/", "/10/1/0"));
			Assert.Equal("Sora", Label(Detail + "/ranking_area/prefabRankingPanel(Clone)/listItemContainer/prefabListItem(Clone)[0]/userName"));
			Tap(Detail, "OnClick_Start");
			Briefing();
			Assert.True(Asked(server, "POST /rankingstage/start/", "/10/1/0/0/0/0"));
		}
	}

	[Fact]
	public void TheGroupRankingWantsMoreAPAndItsRewardsComeByRequestOnTwoTabs()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToDreamMasters");
			Tap(Ranking + "/accordion/minor/childRoot/prefabAccordionElement(Clone)");
			Assert.Equal("AP 25", Label(Detail + "/banner_area/prefabgBanner(Clone)/cost/apCost"));
			Assert.True(Asked(server, "POST /rankingstage/detail/get/", "/11/1/1"));
			Tap(Detail, "OnClick_Start");
			// This popup sits inside the detail screen, not directly under menu_sub_root.
			Assert.Equal("Not enough AP", Label(Detail + "/common_popup_2btn(Clone)/pos/title_txt"));

			Tap(Detail + "/buttonReward");
			string rows = "menu_sub_root/ranking_reward(Clone)/listItemContainer/prefabListItem0(Clone)";
			Assert.Equal("Winning team", Label(rows + "/item_list/get_01/txt"));
			Assert.True(Asked(server, "POST /rankingstage/detail/get/reward/", "/11/1"));
			// CallbackOverall switches to the second tab, where the second row ([1]) holds the
			// range label.
			Tap("menu_sub_root/ranking_reward(Clone)", "CallbackOverall");
			Assert.Equal("2nd-10th", Label(rows + "[1]/item_list/get_01/txt"));
		}
	}

	[Fact]
	public void TheRankingStoryListsTheGradesAndPastRankingsComeByRequest()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToDreamMasters");
			Tap(Ranking, "OnClick_Story");
			string rows = "menu_sub_root/ranking_recollection(Clone)/m_scrollObject/list_recollection_story(Clone)";
			Assert.Equal("Grade 1 story", Label(rows + "[0]/m_title"));
			// The story of a grade not yet reached shows "???" as its title.
			Assert.Equal("???", Label(rows + "[2]/m_title"));

			Tap("menu_sub_root/ranking_recollection(Clone)/buttonBack");
			Tap(Ranking, "OnClick_PastRanking");
			Assert.Equal("Winter Masters", Label("menu_sub_root/past_ranking(Clone)/scrollview/prefabListItem(Clone)/stageName"));
			Assert.True(Asked(server, "POST /rankingstage/list/get/past/", "/0"));
		}
	}

	[Fact]
	public void PastRankingsThatDoNotComeLeaveByTheBackButton()
	{
		using (var server = StartToSpecialTop()) {
			Tap("menu_sub_root/menu_special_top(Clone)", "QuestToDreamMasters");
			Assert.True(StandIn.Until(() => Find(Ranking) != null));
			// Disposed before the past rankings are requested, so that request fails; back must
			// still close the screen.
			server.Dispose();
			Tap(Ranking, "OnClick_PastRanking");
			Tap("menu_sub_root/past_ranking(Clone)/buttonBack");
			Assert.True(StandIn.Until(() => Find("menu_sub_root/past_ranking(Clone)") == null));
		}
	}
}
