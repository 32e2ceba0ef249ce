using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Friends, the menu list and its screens, the title's extras: each from the home screen (or the title) as the player runs them.
public class FriendMenuTests
{
	/// <summary>
	/// Scene paths shared by several tests; "(Clone)" is the name Unity gives an instantiated
	/// prefab, so each path resolves only while that screen is open.
	/// </summary>
	const string Friend = "menu_sub_root/friend_header(Clone)";
	const string Invite = "menu_sub_root/friend_window_invite(Clone)/pos/scroll_offset/scrollview/scroll_pos/friend_id";
	const string Popup = "menu_sub_root/common_popup_1btn(Clone)/pos/txt";
	const string Confirm = "menu_sub_root/common_popup_2btn_small(Clone)/pos/btn_yes";
	const string Rows = "menu_sub_root/menu_option_select(Clone)/table/menu_option_list(Clone)";

	// A tap once the menu has settled: no request or screen change under way, then the screens' own opening waits.
	static void Tap(string path, string message = "onButton")
	{
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
		EngineLoop.Frames(30);
		// The message defaults to onButton, the handler most buttons here take; Type passes
		// onTouch for input fields instead.
		StandIn.Tap(path, message);
	}

	static string Text(string path)
	{
		// Unlike Tap this does not wait for a screen change to end; the path is passed as the
		// assertion message so a timeout names the missing object.
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && GameObject.Find(path) != null), path);
		EngineLoop.Frames(30);
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static void Type(string input, string text)
	{
		// The keyboard text is staged before the input is touched, so it is already waiting when
		// the touch is handled.
		EngineLoop.KeyboardText = text;
		Tap(input, "onTouch");
	}

	static Server.StandInServer Home()
	{
		// The caller owns the returned server and disposes it; the web view closed next is open on
		// arrival at home.
		var server = StandIn.StartToHome();
		Tap("menu_sub_root/webview(Clone)/pos/btn_close");
		return server;
	}

	// What the stand-in got (it adds from its own thread under this lock).
	static bool Sent(Server.StandInServer server, Func<string, bool> match)
	{
		// Requests are recorded as "METHOD /path" strings, so matches compare whole lines or
		// prefixes.
		return server.Requests.Any(match);
	}

	// The Nth of the same-named rows under a list, as the player's "name[N]" names it.
	static GameObject Nth(string path, int n)
	{
		// GameObject.Find resolves to one object of that name; its parent is then searched for all
		// siblings that share the name.
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu() && GameObject.Find(path) != null), path);
		EngineLoop.Frames(30);
		Transform list = GameObject.Find(path).transform.parent;
		// Filtering by the last path segment leaves other children out: Nth(items, 1) skips the
		// first option_itemlist_list(Clone) and returns the second. ElementAt throws when fewer
		// than n+1 such rows exist.
		return Enumerable.Range(0, list.childCount).Select(list.GetChild).Where(t => t.name == path.Substring(path.LastIndexOf('/') + 1)).ElementAt(n).gameObject;
	}

	/// <summary>
	/// The index counts rows of the option list currently shown, so OpenMenu(0, 1) taps row 0, then
	/// row 1 of the list that row 0 brought up.
	/// </summary>
	static void Row(int n) => Nth(Rows, n).SendMessage("onButton");

	[Fact]
	public void TheFriendListShowsItsCountAndRowsAndAcceptsARequestUnlessFullAndRemovesAFriend()
	{
		using (var server = Home()) {
			Tap("Menu/m_FooterRoot", "OnClickTabFriend");
			Assert.Equal("1", Text(Friend + "/friend_value/txt/friend_value"));
			Assert.Equal("Yuki", Text("menu_sub_root/friend_window_list(Clone)/pos/scroll_offset/scrollview/friend_list_02(Clone)/base/name/txt"));

			Tap(Friend + "/friend_tab/pos/2.btn_notice");
			string row = "menu_sub_root/friend_window_notice(Clone)/pos/scroll_offset/scrollview/friend_list_02(Clone)";
			Assert.Equal("Haru", Text(row + "/base/name/txt"));
			// A full list refuses the accept with its popup and sends nothing.
			SaveData.Data.friendMax = 1;
			Tap(row, "onButton03");
			Assert.Equal("Could not register the friend.", Text(Popup));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");
			// Put back before the second try so the same accept can go through.
			SaveData.Data.friendMax = 20;
			Tap(row, "onButton03");
			// The accept asks for confirmation in a two-button popup; the request is sent only
			// after yes.
			Tap(Confirm);
			Assert.True(StandIn.Until(() => Sent(server, r => r == "POST /friend/request/accept/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/7002")));
			// Accepting raises the count from 1 to 2 and empties the notice list, so exactly one
			// request was pending.
			Assert.Equal("2", Text(Friend + "/friend_value/txt/friend_value"));
			Assert.Empty(SaveData.Data.noticeList);

			Tap(Friend + "/friend_tab/pos/1.btn_list");
			// On a list row, onButton01 is the delete action, again behind the yes popup.
			Tap("menu_sub_root/friend_window_list(Clone)/pos/scroll_offset/scrollview/friend_list_02(Clone)", "onButton01");
			Tap(Confirm);
			Assert.True(StandIn.Until(() => Sent(server, r => r.StartsWith("POST /friend/delete/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/"))));
			Assert.Equal("1", Text(Friend + "/friend_value/txt/friend_value"));
		}
	}

	[Fact]
	public void ARequestIsDeclinedAloneOrAcceptedInBulkAndTheListSorts()
	{
		using (var server = Home()) {
			Tap("Menu/m_FooterRoot", "OnClickTabFriend");
			Tap(Friend + "/btn_sort");
			// onButton11 on the sort popup picks the order the label then names as Rank.
			Tap("menu_sub_root/friend_sort_popup(Clone)", "onButton11");
			Assert.Equal("Rank", Text(Friend + "/btn_sort/sort_txt"));

			Tap(Friend + "/friend_tab/pos/2.btn_notice");
			string window = "menu_sub_root/friend_window_notice(Clone)";
			string row = window + "/pos/scroll_offset/scrollview/friend_list_02(Clone)";
			// Bulk mode: after this, row buttons toggle marks instead of acting at once.
			Tap(window, "StateToBulkActions");
			// The row's marks start shown here (the prefab would start them hidden): the first tap clears them.
			Tap(row, "onButton03");
			Tap(row, "onButton03");
			// BulkActionsOK counts the marks into the confirmation text: one to accept, none to
			// decline.
			Tap(window, "BulkActionsOK");
			Assert.Equal("Accept 1 and decline 0 requests?", Text("menu_sub_root/common_popup_2btn_small(Clone)/m_description"));
			Tap("menu_sub_root/common_popup_2btn_small(Clone)/m_button2");
			// Accepted ids and declined ids go as two bracketed lists; the declined list here is
			// [].
			Assert.True(StandIn.Until(() => Sent(server, r => r == "POST /friend/request/bulkacceptdecline/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/[7002]/[]")));
			Assert.Equal("2", Text(Friend + "/friend_value/txt/friend_value"));
			Assert.Empty(SaveData.Data.noticeList);
		}
		// A second boot, so the decline starts from the same pending request the bulk path used.
		using (var server = Home()) {
			Tap("Menu/m_FooterRoot", "OnClickTabFriend");
			Tap(Friend + "/friend_tab/pos/2.btn_notice");
			Tap("menu_sub_root/friend_window_notice(Clone)/pos/scroll_offset/scrollview/friend_list_02(Clone)", "onButton02");
			Tap(Confirm);
			Assert.True(StandIn.Until(() => Sent(server, r => r == "POST /friend/request/decline/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/7002")));
			// The notice list is polled as well, not read once after the request was seen.
			Assert.True(StandIn.Until(() => SaveData.Data.noticeList.Count == 0));
			// Declining leaves the count at 1, unlike accepting.
			Assert.Equal("1", Text(Friend + "/friend_value/txt/friend_value"));
		}
	}

	[Fact]
	public void TheInviteTabSearchesAnIdAndSendsARequestButRefusesOnesOwnIdAndAnUnknownOne()
	{
		using (var server = Home()) {
			Tap("Menu/m_FooterRoot", "OnClickTabFriend");
			Tap(Friend + "/friend_tab/pos/3.btn_invite");
			Assert.Equal("ABCD1234", Text("menu_sub_root/friend_window_invite(Clone)/pos/scroll_offset/scrollview/scroll_pos/your_id/your_id/your_id_value"));

			// The player's own ID, shown above, is refused before any search: no inviteCode
			// request is recorded.
			Type(Invite + "/input/input_frame/input_value", "ABCD1234");
			Tap(Invite + "/btn_search");
			Assert.Equal("Enter a valid player ID.", Text(Popup));
			Assert.False(Sent(server, r => r.Contains("/inviteCode/")));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");

			// An unknown ID gets a popup of its own.
			Type(Invite + "/input/input_frame/input_value", "NOBODY99");
			Tap(Invite + "/btn_search");
			Assert.Equal("No player has this ID.", Text(Popup));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");

			Type(Invite + "/input/input_frame/input_value", "SORA5555");
			Tap(Invite + "/btn_search");
			// A found player opens a check popup inside the invite window; its yes sends the
			// create request.
			string found = "menu_sub_root/friend_window_invite(Clone)/friend_entry_check_popup(Clone)/pos";
			Assert.Equal("Sora", Text(found + "/friend_list_pos/friend_list_02(Clone)/base/name/txt"));
			Tap(found + "/btn_yes");
			// This popup hangs under the invite window, not directly under menu_sub_root, so the
			// shared Popup path would not find it.
			Assert.Equal("Friend request sent.", Text("menu_sub_root/friend_window_invite(Clone)/common_popup_1btn(Clone)/pos/txt"));
			Assert.True(Sent(server, r => r == "GET /user/profile/search/inviteCode/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/SORA5555"));
			// The create request carries the found player's numeric id, not the typed invite code.
			Assert.True(Sent(server, r => r == "POST /friend/request/create/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/100005"));
		}
	}

	// No button of this version carries the invite tab's Facebook params (3004, 3005): the root's own callback is called with them.
	static void FacebookTab(int param)
	{
		Tap("Menu/m_FooterRoot", "OnClickTabFriend");
		Tap(Friend + "/friend_tab/pos/3.btn_invite");
		// The settle wait is written out because the call below does not go through Tap.
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
		EngineLoop.Frames(30);
		// selectCallback is non-public, so reflection calls it with the arguments (0, param).
		var root = GameObject.Find(Friend).GetComponent<MenuFriendRoot>();
		typeof(MenuFriendRoot).GetMethod("selectCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(root, new object[] { 0, param });
	}

	[Fact]
	public void FacebookSignsInToInviteAFriendAndToAskOneWhoPlaysButACancelledSignInReturnsToTheInviteTab()
	{
		// The finally block clears the login variable and logs out even when an assert fails,
		// since both last beyond the test.
		try {
			using (var server = Home()) {
				// 3004 signs in to Facebook, passes the sign-in to the server, then lists the
				// friends to invite.
				FacebookTab(3004);
				string row = "menu_sub_root/friend_window_list_fb_invite(Clone)/pos/scroll_offset/scrollview/friend_list_fb(Clone)";
				Assert.Equal("Kai", Text(row + "/username_txt"));
				Assert.True(MenuFacebookAPI.Instance.IsLogin());
				Assert.True(Sent(server, r => r.StartsWith("POST /user/facebook/login/")));
				Tap(row, "onButton01");
				Assert.Equal("Invite your Facebook friends.", Text(Popup));
			}
			using (var server = Home()) {
				// 3005 asks the server which Facebook friends play, by app id and Facebook user
				// id, and lists them.
				FacebookTab(3005);
				string row = "menu_sub_root/friend_window_list_fb_prefer(Clone)/pos/scroll_offset/scrollview/friend_list_02(Clone)";
				Assert.Equal("Sora", Text(row + "/username_txt"));
				Assert.True(Sent(server, r => r == "GET /auth/fbappusers?fbappid=fbapp-1&fbappuids[]=fb-200"));
				// Here onButton01 sends a friend request to the matching player's id.
				Tap(row, "onButton01");
				Assert.Equal("Friend request sent.", Text(Popup));
				Assert.True(Sent(server, r => r == "POST /friend/request/create/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/100005"));
			}
			// Logged out first so the next 3004 must sign in again, this time with the sign-in
			// cancelled.
			Facebook.FB.Logout();
			Environment.SetEnvironmentVariable("FACEBOOK_LOGIN", "cancel");
			using (var server = Home()) {
				FacebookTab(3004);
				// A cancelled sign-in leaves the invite window up and never builds the Facebook
				// list.
				Assert.True(StandIn.Until(() => GameObject.Find("menu_sub_root/friend_window_invite(Clone)") != null && GameObject.Find("menu_sub_root/friend_window_list_fb_invite(Clone)") == null));
				Assert.False(MenuFacebookAPI.Instance.IsLogin());
				Assert.False(Sent(server, r => r.StartsWith("POST /user/facebook/login/")));
			}
		} finally {
			Environment.SetEnvironmentVariable("FACEBOOK_LOGIN", null);
			Facebook.FB.Logout();
		}
	}

	static void OpenMenu(params int[] rows)
	{
		// Each later index is counted in the list the previous row brought up.
		Tap("Menu/m_HeaderRoot", "OnClickButtonMenu");
		foreach (int n in rows) Row(n);
	}

	/// <summary>
	/// transform.Find also reaches inactive children, which GameObject.Find skips, so a hidden
	/// button can still be checked.
	/// </summary>
	static bool Active(string screen, string path) => GameObject.Find(screen).transform.Find(path).gameObject.activeSelf;

	[Fact]
	public void TheNameChangeSendsANewNameToTheHeaderButLeavesOkOffForAnUnchangedOrStrippedNameAndShowsATabooReply()
	{
		using (var server = Home()) {
			// Row 0, then row 1 of its list, opens the name change screen.
			OpenMenu(0, 1);
			string screen = "menu_sub_root/option_username_change(Clone)";
			// "Player" is the unchanged current name; "Yu&ki" is one the input strips. OK stays
			// hidden for both.
			foreach (string name in new[] { "Player", "Yu&ki" }) {
				Type(screen + "/pos/input/input_txt", name);
				// A few frames let the screen update OK after the text arrives.
				EngineLoop.Frames(5);
				Assert.False(Active(screen, "pos/btn_ok"), name);
			}
			Type(screen + "/pos/input/input_txt", "Taboo");
			Tap(screen + "/pos/btn_ok");
			Assert.Equal("This name cannot be used.", Text(Popup));
			Assert.Equal("Player", SaveData.Data.UserName);
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");

			Type(screen + "/pos/input/input_txt", "Hikari");
			Tap(screen + "/pos/btn_ok");
			Assert.Equal("Your name was changed.", Text(Popup));
			Assert.True(Sent(server, r => r == "POST /user/profile/update/userName/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/Hikari"));
			// The header label takes the new name once the reply is handled.
			Assert.Equal("Hikari", Text("Menu/m_HeaderRoot/nameLabel"));
		}
	}

	[Fact]
	public void ANameChangeThatCannotReachTheServerShowsTheNetworkErrorAndKeepsTheOldName()
	{
		using (var server = Home()) {
			OpenMenu(0, 1);
			string screen = "menu_sub_root/option_username_change(Clone)";
			Type(screen + "/pos/input/input_txt", "Hikari");
			Tap(screen + "/pos/btn_ok");
			Assert.Equal("Your name was changed.", Text(Popup));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");

			Type(screen + "/pos/input/input_txt", "Sora");
			// The settle wait is written out so the server can be disposed between it and the tap;
			// Tap would do both at once.
			Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
			EngineLoop.Frames(30);
			server.Dispose();
			StandIn.Tap(screen + "/pos/btn_ok");
			Assert.Equal("Could not connect to the server.", Text(Popup));
			// The first change took effect, so the failed one must leave "Hikari".
			Assert.Equal("Hikari", SaveData.Data.UserName);
		}
	}

	[Fact]
	public void TheMenuListShowsPlayerInfoTheItemsAndTheLoginBonusList()
	{
		using (var server = Home()) {
			// Row 0, then row 0 again, opens the player info window.
			OpenMenu(0, 0);
			Assert.Equal("12500", Text("Menu/player_info_root(Clone)/window/gold/value"));
			Tap("Menu/player_info_root(Clone)/window/btn_ok");
			// Once the info window closes, the same list remains; its row 2 opens the item list.
			Row(2);
			string items = "menu_sub_root/option_itemlist_select(Clone)/scroll_offset/scroll/option_itemlist_list(Clone)";
			Assert.Equal("AP Recovery", Nth(items, 1).transform.Find("name_item_txt").GetComponent<UILabel>().text);
			Assert.Equal("x3", Nth(items, 1).transform.Find("unit_value").GetComponent<UILabel>().text);
			Assert.True(Sent(server, r => r.StartsWith("GET /user/item/list/")));
		}
		using (var server = Home()) {
			// In a new boot, row 3 of that list is the login bonus screen.
			OpenMenu(0, 3);
			Assert.Equal("Total 12 days, 3 in a row", Text("menu_sub_root/menu_login_bonus(Clone)/m_totalLoginLabel"));
			Assert.Equal("Login bonus day 4", Text("menu_sub_root/menu_login_bonus(Clone)/m_tomorrowItemLabel"));
		}
	}

	[Fact]
	public void ACampaignCodeIsSentAndAWrongOneGetsItsMessage()
	{
		using (var server = Home()) {
			// Row 1 of the top list opens the campaign list, each of whose rows takes a code.
			OpenMenu(1);
			string row = "menu_sub_root/option_campaign_select(Clone)/scroll_offset/scroll/option_campaign_list(Clone)";
			Assert.Equal("Magazine campaign", Text(row + "/title"));
			Type(row + "/input/input_txt", "MAG2024");
			Tap(row + "/btn_ok");
			Assert.Equal("Your reward has been sent to the present box.", Text(Popup));
			Assert.True(Sent(server, r => r == "POST /event/serialcode/regist/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/1/MAG2024"));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");
			Type(row + "/input/input_txt", "WRONG1");
			Tap(row + "/btn_ok");
			Assert.Equal("This code is not valid.", Text(Popup));
		}
	}

	[Fact]
	public void EcoModeOptionsAndTheGalleriesKeepTheirSettingsAndTheLastRowReturnsToTheTitle()
	{
		using (var server = Home()) {
			// Row 2 opens the eco mode popup under GameSystem, outside menu_sub_root.
			OpenMenu(2);
			Tap("GameSystem/Panel_Center_Center/ecomode_popup(Clone)/pos/btn_eco");
			Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));

			Row(3);
			string options = "menu_sub_root/option_option(Clone)/pos";
			Assert.True(StandIn.Until(() => GameObject.Find(options + "/music/volume_slider/Slider") != null));
			// The slider value is set directly; the screen stores it, and it is read back as a BGM
			// volume of 0.
			GameObject.Find(options + "/music/volume_slider/Slider").GetComponent<UISlider>().value = 0f;
			// The switch takes a press and a release as separate messages, two frames apart.
			Tap(options + "/atb/switch", "onTap");
			EngineLoop.Frames(2);
			StandIn.Tap(options + "/atb/switch", "onRelease");
			EngineLoop.Frames(5);
			Assert.Equal(0, SaveData.GetVolume(SaveData.VOLUME_ID.BGM));
			Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB));
			// With HIDE_ATB set, the switch's on mark is hidden.
			Assert.False(Active(options, "atb/switch/on"));

			// A fresh OpenMenu from the options screen; row 4, then row 0, opens the gallery.
			OpenMenu(4, 0);
			Assert.Equal("No.1", Text("menu_sub_root/option_gallery(Clone)/scroll_offset/scroll/faceicon_for_list_v2(Clone)/sub_txt"));
			// Row 5 loads the title scene.
			OpenMenu(5);
			Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpTitle"));
		}
	}

	[Fact]
	public void TheTitlesSupportPopupClearsTheCacheSoThePatchIsFetchedAgainAndSetsEcoMode()
	{
		using (var server = StandIn.StartToHome()) {
			// The data path is kept across Reset, so the boot below reads the same save and
			// downloaded files.
			string save = EngineLoop.DataPath;
			EngineLoop.Reset();
			EngineLoop.DataPath = save;
			// Loading the logo scene runs the title flow from the start; the Until waits for the
			// title's tap_switch animator flag.
			SceneManager.LoadScene("MpLogo");
			Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpTitle" && GameObject.Find("Title/title_root").GetComponent<Animator>().GetBool(Animator.StringToHash("tap_switch"))));
			string popup = "GameSystem/Panel_Center_Center/titlePopupRc(Clone)/pos";
			StandIn.Tap("Title/title_root/bg_img/btn_support");
			StandIn.Tap(popup + "/Table/btn_02");
			// Confirming the cache clear deletes the downloaded enemy data file.
			StandIn.Tap("GameSystem/Panel_Center_Center/cachePopupRc(Clone)/pos/btn_yes");
			Assert.False(File.Exists(Path.Combine(save, "dldata", "xml_enemydata.dat")));
			// btn_04 opens the title's own eco popup, a different prefab from the menu's one.
			StandIn.Tap(popup + "/Table/btn_04");
			StandIn.Tap("GameSystem/Panel_Center_Center/ecomodePopup(Clone)/pos/btn_eco");
			Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));

			StandIn.Tap(popup + "/btn_close");
			EngineLoop.Frames(30);
			StandIn.Tap("Title/title_root/btn_start");
			EngineLoop.Frames(10);
			// infoOkButtonCallback is sent straight to Title to accept the dialog shown after
			// start.
			GameObject.Find("Title").SendMessage("infoOkButtonCallback");
			Assert.True(StandIn.Until(() => File.Exists(Path.Combine(save, "dldata", "xml_enemydata.dat"))));
			// The patch was fetched once at the first boot and again after the cache was cleared:
			// 2 in all.
			Assert.Equal(2, server.Requests.Count(r => r == "GET /patch/patch001.zip"));
		}
	}

	[Fact]
	public void ACampaignListThatDoesNotComeShowsTheNetworkErrorAndBackLeaves()
	{
		using (var server = Home()) {
			Tap("Menu/m_HeaderRoot", "OnClickButtonMenu");
			// Disposed after the menu opens but before row 1, so the campaign list request fails.
			server.Dispose();
			Row(1);
			Assert.Equal("Could not connect to the server.", Text(Popup));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");
			// The back button still leaves the empty list.
			Tap("menu_sub_root/option_campaign_select(Clone)/btn_back");
			Assert.True(StandIn.Until(() => GameObject.Find("menu_sub_root/option_campaign_select(Clone)") == null));
		}
	}

	[Fact]
	public void AFriendRequestTheServerNeverGetsShowsTheNetworkError()
	{
		using (var server = Home()) {
			Tap("Menu/m_FooterRoot", "OnClickTabFriend");
			Tap(Friend + "/friend_tab/pos/3.btn_invite");
			Type(Invite + "/input/input_frame/input_value", "SORA5555");
			Tap(Invite + "/btn_search");
			string found = "menu_sub_root/friend_window_invite(Clone)/friend_entry_check_popup(Clone)/pos";
			Assert.Equal("Sora", Text(found + "/friend_list_pos/friend_list_02(Clone)/base/name/txt"));
			// Disposed after the search, so only the create request fails.
			server.Dispose();
			Tap(found + "/btn_yes");
			Assert.Equal("Could not connect to the server.", Text(Popup));
		}
	}

	[Fact]
	public void TheBackKeyAsksToQuitAfterTheCooperatorRewardPopup()
	{
		using (var server = Home()) {
			// Home is left first, so going back to it shows the reward popup set up below.
			Tap("Menu/m_FooterRoot", "OnClickTabQuest");
			// The login's reply as a day with a cooperator reward brings it.
			SaveData.bGetCooperatorBonus = false;
			SCAPI_Login.Data.COOPERATE_INFO.cooperate_reward_point = 5;
			Tap("Menu/m_FooterRoot", "OnClickTabHome");
			// The reward popup is closed first; Escape then opens the two-button quit popup.
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");
			Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
			EngineLoop.Frames(30);
			EngineLoop.PressKey(KeyCode.Escape);
			Assert.True(StandIn.Until(() => GameObject.Find("GameSystem/Panel_Center_Center/common_popup_2btn(Clone)") != null));
		}
	}
}
