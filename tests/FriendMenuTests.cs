using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Friends, the menu list and its screens, the title's extras: each from the home screen (or the title) as the player runs them.
public class FriendMenuTests
{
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
		StandIn.Tap(path, message);
	}

	static string Text(string path)
	{
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && GameObject.Find(path) != null), path);
		EngineLoop.Frames(30);
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static void Type(string input, string text)
	{
		EngineLoop.KeyboardText = text;
		Tap(input, "onTouch");
	}

	static Server.StandInServer Home()
	{
		var server = StandIn.StartToHome();
		Tap("menu_sub_root/webview(Clone)/pos/btn_close");
		return server;
	}

	// What the stand-in got (it adds from its own thread under this lock).
	static bool Sent(Server.StandInServer server, Func<string, bool> match)
	{
		lock (server.Requests) return server.Requests.Any(match);
	}

	static void Row(int n) => Tap(Rows + "[" + n + "]");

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
			SaveData.Data.friendMax = 20;
			Tap(row, "onButton03");
			Tap(Confirm);
			Assert.True(StandIn.Until(() => Sent(server, r => r == "POST /friend/request/accept/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/7002")));
			Assert.Equal("2", Text(Friend + "/friend_value/txt/friend_value"));
			Assert.Empty(SaveData.Data.noticeList);

			Tap(Friend + "/friend_tab/pos/1.btn_list");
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
			Tap("menu_sub_root/friend_sort_popup(Clone)", "onButton11");
			Assert.Equal("Rank", Text(Friend + "/btn_sort/sort_txt"));

			Tap(Friend + "/friend_tab/pos/2.btn_notice");
			string window = "menu_sub_root/friend_window_notice(Clone)";
			string row = window + "/pos/scroll_offset/scrollview/friend_list_02(Clone)";
			Tap(window, "StateToBulkActions");
			// The row's marks start shown here (the prefab would start them hidden): the first tap clears them.
			Tap(row, "onButton03");
			Tap(row, "onButton03");
			Tap(window, "BulkActionsOK");
			Assert.Equal("Accept 1 and decline 0 requests?", Text("menu_sub_root/common_popup_2btn_small(Clone)/m_description"));
			Tap("menu_sub_root/common_popup_2btn_small(Clone)/m_button2");
			Assert.True(StandIn.Until(() => Sent(server, r => r == "POST /friend/request/bulkacceptdecline/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/[7002]/[]")));
			Assert.Equal("2", Text(Friend + "/friend_value/txt/friend_value"));
			Assert.Empty(SaveData.Data.noticeList);
		}
		using (var server = Home()) {
			Tap("Menu/m_FooterRoot", "OnClickTabFriend");
			Tap(Friend + "/friend_tab/pos/2.btn_notice");
			Tap("menu_sub_root/friend_window_notice(Clone)/pos/scroll_offset/scrollview/friend_list_02(Clone)", "onButton02");
			Tap(Confirm);
			Assert.True(StandIn.Until(() => Sent(server, r => r == "POST /friend/request/decline/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/7002")));
			Assert.True(StandIn.Until(() => SaveData.Data.noticeList.Count == 0));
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

			Type(Invite + "/input/input_frame/input_value", "ABCD1234");
			Tap(Invite + "/btn_search");
			Assert.Equal("Enter a valid player ID.", Text(Popup));
			Assert.False(Sent(server, r => r.Contains("/inviteCode/")));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");

			Type(Invite + "/input/input_frame/input_value", "NOBODY99");
			Tap(Invite + "/btn_search");
			Assert.Equal("No player has this ID.", Text(Popup));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");

			Type(Invite + "/input/input_frame/input_value", "SORA5555");
			Tap(Invite + "/btn_search");
			string found = "menu_sub_root/friend_window_invite(Clone)/friend_entry_check_popup(Clone)/pos";
			Assert.Equal("Sora", Text(found + "/friend_list_pos/friend_list_02(Clone)/base/name/txt"));
			Tap(found + "/btn_yes");
			Assert.Equal("Friend request sent.", Text("menu_sub_root/friend_window_invite(Clone)/common_popup_1btn(Clone)/pos/txt"));
			Assert.True(Sent(server, r => r == "GET /user/profile/search/inviteCode/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/SORA5555"));
			Assert.True(Sent(server, r => r == "POST /friend/request/create/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/100005"));
		}
	}

	// No button of this version carries the invite tab's Facebook params (3004, 3005): the root's own callback is called with them.
	static void FacebookTab(int param)
	{
		Tap("Menu/m_FooterRoot", "OnClickTabFriend");
		Tap(Friend + "/friend_tab/pos/3.btn_invite");
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
		EngineLoop.Frames(30);
		var root = GameObject.Find(Friend).GetComponent<MenuFriendRoot>();
		typeof(MenuFriendRoot).GetMethod("selectCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(root, new object[] { 0, param });
	}

	[Fact]
	public void FacebookSignsInToInviteAFriendAndToAskOneWhoPlaysButACancelledSignInReturnsToTheInviteTab()
	{
		try {
			using (var server = Home()) {
				FacebookTab(3004);
				string row = "menu_sub_root/friend_window_list_fb_invite(Clone)/pos/scroll_offset/scrollview/friend_list_fb(Clone)";
				Assert.Equal("Kai", Text(row + "/username_txt"));
				Assert.True(MenuFacebookAPI.Instance.IsLogin());
				Assert.True(Sent(server, r => r.StartsWith("POST /user/facebook/login/")));
				Tap(row, "onButton01");
				Assert.Equal("Invite your Facebook friends.", Text(Popup));
			}
			using (var server = Home()) {
				FacebookTab(3005);
				string row = "menu_sub_root/friend_window_list_fb_prefer(Clone)/pos/scroll_offset/scrollview/friend_list_02(Clone)";
				Assert.Equal("Sora", Text(row + "/username_txt"));
				Assert.True(Sent(server, r => r == "GET /auth/fbappusers?fbappid=fbapp-1&fbappuids[]=fb-200"));
				Tap(row, "onButton01");
				Assert.Equal("Friend request sent.", Text(Popup));
				Assert.True(Sent(server, r => r == "POST /friend/request/create/5f3a9c1e7b2d4a60@c41d8e2f9a7b3650/100005"));
			}
			Facebook.FB.Logout();
			Environment.SetEnvironmentVariable("FACEBOOK_LOGIN", "cancel");
			using (var server = Home()) {
				FacebookTab(3004);
				Assert.True(StandIn.Until(() => GameObject.Find("menu_sub_root/friend_window_invite(Clone)") != null && GameObject.Find("menu_sub_root/friend_window_list_fb_invite(Clone)") == null));
				Assert.False(MenuFacebookAPI.Instance.IsLogin());
				Assert.False(Sent(server, r => r.StartsWith("POST /user/facebook/login/")));
			}
		} finally {
			Environment.SetEnvironmentVariable("FACEBOOK_LOGIN", null);
			Facebook.FB.Logout();
		}
	}
}
