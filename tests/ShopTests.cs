using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OnePF;
using UnityEngine;
using Xunit;

// Gacha, shop, currency shop, present box and missions, each from the home screen as the player reaches it.
public class ShopTests
{
	const string Shop = "menu_sub_root/menu_shop_select(Clone)";
	const string DcShop = "menu_sub_root/menu_dc_shop_root(Clone)";
	const string Box = "menu_sub_root/menu_presentbox(Clone)";
	const string Missions = "menu_sub_root/menu_mission(Clone)";

	// A tap once the menu has settled: no request or screen change under way, then the screens' own opening waits.
	static void Tap(string path, string message = "onButton")
	{
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
		EngineLoop.Frames(30);
		// The path is the assertion message, so a timeout names the object that never appeared.
		Assert.True(StandIn.Until(() => At(path) != null), path);
		At(path).SendMessage(message);
	}

	// The object at a path from a root whose steps may name the Nth of same-named children as name[N], or null.
	static GameObject At(string path)
	{
		// Only the first step is searched scene-wide by GameObject.Find; each later step searches
		// the direct children of the one before.
		string[] steps = path.Split('/');
		GameObject go = GameObject.Find(steps[0]);
		// The loop stops once a step finds nothing, and null comes back.
		for (int i = 1; go != null && i < steps.Length; i++) {
			string name = steps[i];
			// For example, "gacha_window(Clone)[0]" gives n = 0 and the name
			// "gacha_window(Clone)". A step without a bracket keeps n = 0, its first match. A
			// malformed index makes int.Parse throw.
			int n = 0, open = name.IndexOf('[');
			if (open >= 0) {
				n = int.Parse(name.Substring(open + 1).TrimEnd(']'));
				name = name.Substring(0, open);
			}
			Transform t = go.transform;
			// ElementAtOrDefault gives null when fewer than n + 1 children share the name.
			go = Enumerable.Range(0, t.childCount).Select(c => t.GetChild(c).gameObject).Where(c => c.name == name).ElementAtOrDefault(n);
		}
		return go;
	}

	static Server.StandInServer Home()
	{
		var server = StandIn.StartToHome();
		Tap("menu_sub_root/webview(Clone)/pos/btn_close");
		return server;
	}

	static string Text(string path) => At(path)?.GetComponent<UILabel>().text;
	static string Msg(string key) => SingletonMonoBehaviour<MessageData>.Instance.Get("menu", key);
	/// <summary>
	/// The two balances together make the DC shown to the player. For example, 50 at the start of
	/// the gacha and currency tests.
	/// </summary>
	static int Dc => SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;

	// From here on the game and the platform talk to a stand-in over a copy of the data with these files changed:
	// the servers' state after the step under test, which the fixed files cannot hold.
	static Server.StandInServer Then(Server.StandInServer server, params string[] pathAndJson)
	{
		// A fresh temporary folder per call, so repeated calls in one test never overwrite each
		// other.
		string root = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
		// Every file is copied with its relative layout, so the new server answers everything the
		// old one did.
		foreach (string file in Directory.GetFiles(server.DataPath, "*", SearchOption.AllDirectories)) {
			string to = Path.Combine(root, Path.GetRelativePath(server.DataPath, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		// Arguments come in pairs: a path without ".json", then that file's contents. An odd count
		// throws when the last path has no partner.
		for (int i = 0; i < pathAndJson.Length; i += 2) {
			string file = Path.Combine(root, pathAndJson[i] + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, pathAndJson[i + 1]);
		}
		// The first server keeps running until its own using disposes it.
		var next = new Server.StandInServer(root).Start();
		// Game API calls now go to the new server.
		ServerClient.Instance.base_url = next.Url;
		string host = "127.0.0.1:" + next.Port;
		// The two hosts are rewritten to the new port as well, so platform and download requests
		// reach the copied data too.
		EngineLoop.HostMap = new Dictionary<string, string> { { "sandbox.api.example:83", host }, { "cdn.game.example", host } };
		return next;
	}

	// The gacha screen, a look at the normal tab through the header's tabs as the player taps them, then the rare draw.
	static void OpenGacha()
	{
		const string Tabs = "menu_sub_root/menu_gacha_root(Clone)/gacha_header(Clone)/tabs/pos/";
		Tap("Menu/m_FooterRoot", "OnClickTabGacha");
		Tap(Tabs + "tab_normal", "OnClick");
		GachaRoot gacha = At("menu_sub_root/menu_gacha_root(Clone)").GetComponent<GachaRoot>();
		// Each tab tap waits until the tab has switched and its move is over before the next tap.
		Assert.True(StandIn.Until(() => gacha.curTab == gacha.tabNormal && !gacha.bTabMoving));
		Tap(Tabs + "tab_rare", "OnClick");
		Assert.True(StandIn.Until(() => gacha.curTab == gacha.tabRare && !gacha.bTabMoving));
		// The rare draw button belongs to the grid entry named "2" in the first gacha window.
		Tap("menu_sub_root/menu_gacha_root(Clone)/gacha_window(Clone)[0]/_objGrid/2/buttons", "onButton01");
	}

	[Fact]
	public void AGachaDrawAddsItsDiversAndShowsThem()
	{
		using (var server = Home()) {
			int divers = SaveData.Data.diverList.Count;
			OpenGacha();
			Assert.True(StandIn.Until(() => Text("menu_sub_root/normal_check_popup(Clone)/check_popup/gacha_info/txt") == "Draw for 5 DC? You have 50 DC."));
			Tap("menu_sub_root/normal_check_popup(Clone)/check_popup/btn_ok");
			// The draw adds two divers, and its request ends /2/1.
			Assert.True(StandIn.Until(() => SaveData.Data.diverList.Count == divers + 2));
			Assert.Contains(server.Requests, r => r.StartsWith("POST /gacha/play/") && r.EndsWith("/2/1"));
			Assert.True(StandIn.Until(() => At("menu_sub_root/gacha_in_root(Clone)/result_get_diver(Clone)") != null));
		}
	}

	[Fact]
	public void AGachaDrawThePlayerCannotPayOffersTheShop()
	{
		using (var server = Home()) {
			// With both balances at zero, the draw stops at the short-of-DC popup offering the
			// shop, and no play request is sent.
			SaveData.Data.GiftPoint = SaveData.Data.BuyPoint = 0;
			OpenGacha();
			Assert.True(StandIn.Until(() => Text("menu_sub_root/common_popup_2btn(Clone)/pos/title_txt") == Msg("gr_error_short_drop_title")));
			Assert.Equal(Msg("gr_go_to_shop_btn"), Text("menu_sub_root/common_popup_2btn(Clone)/pos/btn_yes/ok_txt"));
			Assert.DoesNotContain(server.Requests, r => r.Contains("/gacha/play/"));
		}
	}

	[Fact]
	public void EachShopRowBuysByItsId()
	{
		using (var server = Home()) {
			Tap("Menu/m_FooterRoot", "OnClickTabShop");
			// Each purchase opens a row, accepts its popup (whose prefab differs by row), and
			// checks the request by item id. It then waits for the done popup to close, so the
			// next Buy starts from the list.
			void Buy(int row, string popup, string id)
			{
				Tap(Shop + "/scroll_offset/scroll/Table/shop_list_02(Clone)[" + row + "]");
				Tap(Shop + "/" + popup + "(Clone)/pos/btn_yes");
				Assert.True(StandIn.Until(() => At(Shop + "/common_popup_1btn_small(Clone)") != null));
				Assert.Contains(server.Requests, r => r.StartsWith("POST /game/shop/purchase/") && r.EndsWith("/" + id));
				Tap(Shop + "/common_popup_1btn_small(Clone)/pos/btn_ok");
				Assert.True(StandIn.Until(() => At(Shop + "/common_popup_1btn_small(Clone)") == null));
			}
			Buy(0, "common_popup_2btn", "1");
			// Row 0 (id 1) leaves AP at 30 of 30, and DC drops from 50 to 45.
			Assert.Equal(new[] { 30, 30, 45 }, new[] { SaveData.Data.ap, SaveData.Data.apMax, Dc });
			Buy(1, "shop_popup_08", "2");
			Assert.Equal(105, SaveData.Data.CardMax);
			Buy(2, "common_popup_2btn", "5");
			Buy(4, "common_popup_2btn", "10");
		}
	}

	[Fact]
	public void TheShopRefusesABuyThePlayerCannotPayAndAnApRecoveryWithFullAp()
	{
		using (var server = Home()) {
			Tap("Menu/m_FooterRoot", "OnClickTabShop");
			Tap(Shop + "/scroll_offset/scroll/Table/shop_list_02(Clone)[0]");
			// The balances are zeroed after the row opens, so the check happens on Yes.
			SaveData.Data.GiftPoint = SaveData.Data.BuyPoint = 0;
			Tap(Shop + "/common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(StandIn.Until(() => Text(Shop + "/common_popup_2btn(Clone)/pos/title_txt") == Msg("sr_error_short_drop_title")));
			Assert.DoesNotContain(server.Requests, r => r.Contains("/game/shop/purchase/"));
			Tap(Shop + "/common_popup_2btn(Clone)/pos/btn_no");
			Assert.True(StandIn.Until(() => At(Shop + "/common_popup_2btn(Clone)") == null));

			// The server refuses the recovery while AP is full, and a skill charge it finds unpaid.
			SaveData.Data.GiftPoint = 50;
			int ap = SaveData.Data.ap;
			using (var full = Then(server, "game/shop/purchase/1", "{\"RESULT\": -5003, \"ACCESS_TOKEN_REGEN\": \"\", \"CURRENT_TIME\": 1711929600000}",
				"game/shop/purchase/5", "{\"RESULT\": -5002, \"ACCESS_TOKEN_REGEN\": \"\", \"CURRENT_TIME\": 1711929600000}")) {
				Tap(Shop + "/scroll_offset/scroll/Table/shop_list_02(Clone)[0]");
				Tap(Shop + "/common_popup_2btn(Clone)/pos/btn_yes");
				// The AP-full answer shows its own title and leaves AP as it was.
				Assert.True(StandIn.Until(() => Text(Shop + "/common_popup_1btn(Clone)/pos/title_txt") == Msg("sr_error_ap_full_title")));
				Assert.Contains(full.Requests, r => r.StartsWith("POST /game/shop/purchase/") && r.EndsWith("/1"));
				Assert.Equal(ap, SaveData.Data.ap);
				Tap(Shop + "/common_popup_1btn(Clone)/pos/btn_ok");
				Assert.True(StandIn.Until(() => At(Shop + "/common_popup_1btn(Clone)") == null));
				Tap(Shop + "/scroll_offset/scroll/Table/shop_list_02(Clone)[2]");
				Tap(Shop + "/common_popup_2btn(Clone)/pos/btn_yes");
				Assert.True(StandIn.Until(() => Text(Shop + "/common_popup_2btn(Clone)/pos/title_txt") == Msg("sr_error_short_drop_title")));
				// Row 2 (id 5) with its refusing answer shows the short-of-DC title, and no done
				// popup appears.
				Assert.Null(At(Shop + "/common_popup_1btn_small(Clone)"));
			}
		}
	}

	[Fact]
	public void TheStoreLeavesAnUnpaidPurchaseWithoutCurrencyAndATestPurchaseAddsIt()
	{
		using (var server = Home()) {
			Tap("Menu/m_HeaderRoot", "OnClickButtonDc");
			string row = DcShop + "/dc_shop_select(Clone)/list_bg/scroll_offset/scrollview/Table/viewDCItem(Clone)[1]";
			Assert.True(StandIn.Until(() => At(row) != null));
			// The extra frames let the list's opening finish before its purchase button is
			// pressed.
			EngineLoop.Frames(60);
			Tap(row, "OnClick_Purchase");
			Tap(DcShop + "/common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(StandIn.Until(() => Text(DcShop + "/common_popup_1btn(Clone)/pos/title_txt") == Msg("dc_error_net")));
			// The platform transaction is opened, but the unpaid purchase sends no history update
			// and DC stays 50.
			Assert.Contains("POST /currency/apps/1/appusers/eighteen_100001/transactions", server.Requests);
			Assert.DoesNotContain(server.Requests, r => r.Contains("/currency/history/update/"));
			Assert.Equal(50, Dc);
			Tap(DcShop + "/common_popup_1btn(Clone)/pos/btn_ok");

			// The store takes this one; the platform then holds the 5 paid DC.
			using (var paid = Then(server, "currency/apps/1/appusers/eighteen_100001", "{\"status\":\"ok\",\"currencies\":[{\"currency_id\":1,\"amount\":50},{\"currency_id\":3,\"amount\":5}]}")) {
				// The test purchase makes the store report success for the next buy.
				OpenIAB.SetTestPurchase(new Purchase { OrderId = "order-1", Token = "token-1", OriginalJson = "{}" });
				Tap(row, "OnClick_Purchase");
				Tap(DcShop + "/common_popup_2btn(Clone)/pos/btn_yes");
				Assert.True(StandIn.Until(() => At(DcShop + "/shop_popup_06(Clone)") != null));
				Assert.Contains("POST /currency/apps/1/appusers/eighteen_100001/transactions/tx-1", paid.Requests);
				Assert.True(StandIn.Until(() => paid.Requests.Any(r => r.StartsWith("POST /user/zero/currency/history/update/") && r.EndsWith("/3/1/tx-1"))));
				// DC rises from 50 by the 5 paid DC to 55.
				Assert.True(StandIn.Until(() => Dc == 55));
			}
		}
	}

	[Fact]
	public void ThePresentBoxGivesOneItemsOrAllAndTellsWhenItIsEmpty()
	{
		using (var server = Home()) {
			Tap("menu_sub_root/home_root(Clone)/buttons/btn_present");
			Assert.True(StandIn.Until(() => Text(Box + "/present_limit_top/value") == "2/200"));
			// The first row's acquire request ends with its id, 11002.
			Tap(Box + "/scroll_offset/scrollview/present_list(Clone)[0]");
			Assert.True(StandIn.Until(() => Text(Box + "/common_popup_1btn(Clone)/pos/txt") == Msg("pb_pop_recieve_present_txt")));
			Assert.Contains(server.Requests, r => r.StartsWith("POST /user/presentbox/acquire/") && r.EndsWith("/11002"));
			Tap(Box + "/common_popup_1btn(Clone)/pos/btn_ok");
			Tap(Box + "/receive/btn_without_diver");
			Assert.True(StandIn.Until(() => server.Requests.Any(r => r.StartsWith("POST /user/presentbox/acquire/multiple/item/"))));
			Tap(Box + "/common_popup_1btn(Clone)/pos/btn_ok");

			// After all are given the box is empty and the home badge goes.
			string[] empty = {
				"user/presentbox/list", "{\"RESULT\": 1, \"PRESENT_BOX_LIST\": [], \"ACCESS_TOKEN_REGEN\": \"\", \"CURRENT_TIME\": 1711929600000}",
				"user/profile/summaryInfo", File.ReadAllText(Path.Combine(server.DataPath, "user/profile/summaryInfo.json")).Replace("\"PRESENT_BOX_COUNT\": 2", "\"PRESENT_BOX_COUNT\": 0"),
			};
			using (var after = Then(server, empty)) {
				Tap(Box + "/receive/btn_receive_all");
				Assert.True(StandIn.Until(() => Text(Box + "/present_limit_top/value") == "0/200"));
				Assert.Contains(after.Requests, r => r.StartsWith("POST /user/presentbox/acquire/multiple/all/"));
				Tap(Box + "/common_popup_1btn(Clone)/pos/btn_ok");
				Tap(Box + "/btn_back");
				// The pattern matches only when the badge object exists, and then requires it
				// inactive.
				Assert.True(StandIn.Until(() => At("menu_sub_root/home_root(Clone)/buttons/btn_present/badge_pos/badge_root(Clone)") is GameObject b && !b.activeSelf));
				Tap("menu_sub_root/home_root(Clone)/buttons/btn_present");
				// Reopening the empty box shows the small no-present popup instead of the list.
				Assert.True(StandIn.Until(() => Text(Box + "/common_popup_1btn_small(Clone)/pos/txt") == Msg("pb_pop_no_present_txt")));
			}
		}
	}

	[Fact]
	public void AClearedMissionsRowOpensItsDetailAndClaimsIt()
	{
		using (var server = Home()) {
			// The header badge is found once and held, so its state can be read again after
			// claiming.
			GameObject badge = GameObject.Find("Menu/m_HeaderRoot/goHasUnrecieveMissionReward");
			Assert.True(badge.activeSelf);
			Tap("Menu/m_HeaderRoot", "OnClickButtonMission");
			Assert.True(StandIn.Until(() => At(Missions + "/table/prefabMissionItem(Clone)[0]") != null));
			EngineLoop.Frames(90);
			Tap(Missions + "/table/prefabMissionItem(Clone)[0]/button", "OnClick");
			Assert.True(StandIn.Until(() => Text(Missions + "/table/prefabMissionItem(Clone)[0]/labelMissionTitle") == "Raise a diver to Lv 20"));
			Assert.Contains(server.Requests, r => r.StartsWith("GET /mission/normal/acquire/") && r.EndsWith("/1001"));
			// The present list is fetched again only after the acquire request, which is why the
			// search starts from it.
			Assert.Contains(server.Requests.SkipWhile(r => !r.Contains("/mission/normal/acquire/")), r => r.StartsWith("GET /user/presentbox/list/"));
			Assert.Equal("Clear 5 stages", Text("menu_sub_root/mission_detail(Clone)/labelMissionTitle"));
			// The claimed mission's status in the cached list becomes Recieved.
			Assert.Equal(MissionInfo.Status.Recieved, SCAPI_MissionList_Normal.Data.RECEIVED_USER_MISSION_LIST.Find(m => m.missionId == 1001).status);

			// The term list, with its time-limit notice; claiming its cleared mission clears the header's badge.
			Tap("menu_sub_root", "ClosePopup");
			EngineLoop.Frames(90);
			// Switching to the term list shows its time-limit notice. Its first row claims mission
			// 3001, whose request ends /0/3001.
			Tap(Missions, "OnClick_ChangeMissionMode");
			Assert.True(StandIn.Until(() => Text(Missions + "/labelNotice") == Msg("mission_recieve_limit_notice")));
			EngineLoop.Frames(90);
			Tap(Missions + "/table/prefabMissionItem(Clone)[0]/button", "OnClick");
			Assert.True(StandIn.Until(() => server.Requests.Any(r => r.StartsWith("GET /mission/term/acquire/") && r.EndsWith("/0/3001"))));
			Assert.True(StandIn.Until(() => !badge.activeSelf));
		}
	}

	[Fact]
	public void AShopListThatDoesNotComeShowsTheErrorAndTheBackButtonLeaves()
	{
		using (var server = Home()) {
			// With the server gone, the shop list request fails. Its error popup must close, and
			// the back button must still leave the shop.
			server.Dispose();
			Tap("Menu/m_FooterRoot", "OnClickTabShop");
			Tap(Shop + "/common_popup_1btn(Clone)/pos/btn_ok");
			Tap(Shop + "/btn_back");
			Assert.True(StandIn.Until(() => At(Shop) == null));
		}
	}
}
