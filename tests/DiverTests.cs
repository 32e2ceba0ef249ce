using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

// The Diver tab's jobs from the home screen, on the stand-in's data: free divers 5006 (Aka, Lv 40), 5007 (Shiro),
// 5008 (Ao), 5010 (Attack Seed); party 1 is 5001, 5002, 5003, 5004 (cost 29 of 35).
public class DiverTests
{
	/// <summary>
	/// The diver-select grid used by formation, power-up and evolve; its children are the rows that
	/// TapRow picks by position.
	/// </summary>
	const string List = "menu_sub_root/diver_select(Clone)/_scrollOffset/menuDiverScrollPrefab(Clone)/gridObject";

	// The menu settled: no request or screen change under way, then the screens' own opening waits.
	static void Settle()
	{
		// Until returns false when the wait runs out, and Assert.True turns that into a failure
		// instead of a tap on a busy screen.
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
		EngineLoop.Frames(30);
	}

	static void Tap(string path, string message = "onButton")
	{
		Settle();
		StandIn.Tap(path, message);
	}

	// A tap on the n-th of the same-named rows under a list.
	static void TapRow(string list, string row, int n, string message = "onButton")
	{
		Settle();
		// The list's path is the assertion message, so a timeout names the list that never
		// appeared.
		Assert.True(StandIn.Until(() => GameObject.Find(list) != null), list);
		// Rows are counted only among direct children named row, in transform order. For example,
		// n = 5 is the sixth such row. ElementAt throws when fewer than n + 1 exist, which fails
		// the test.
		GameObject.Find(list).transform.Cast<Transform>().Where(t => t.name == row).ElementAt(n).gameObject.SendMessage(message);
	}

	/// <summary>
	/// The null-conditional lets Until poll a label whose object has not been created yet.
	/// </summary>
	static string Label(string path) => GameObject.Find(path)?.GetComponent<UILabel>().text;

	/// <summary>
	/// Logged paths are decoded before matching, so party and material lists compare as plain
	/// "[5001,...]" text. The last match wins, and null means no such request was made; several
	/// tests assert exactly that.
	/// </summary>
	static string Request(Server.StandInServer server, string start) =>
		server.Requests.Select(WebUtility.UrlDecode).LastOrDefault(r => r.StartsWith(start));

	// The home screen, its notice closed, then the Diver tab and one of its buttons.
	static Server.StandInServer Open(string button)
	{
		// The caller owns the returned server and disposes it through its using block.
		var server = StandIn.StartToHome();
		Tap("menu_sub_root/webview(Clone)/pos/btn_close");
		Tap("Menu/m_FooterRoot", "OnClickTabDiver");
		Tap("menu_sub_root/menu_diver_root(Clone)/table/" + button + "(Clone)/pos");
		return server;
	}

	[Fact]
	public void PartyFormationRefusesADiverOverTheCostAndSendsTheNewParty()
	{
		using (var server = Open("menu_party_formation")) {
			string party = "menu_sub_root/formation_party_check(Clone)/page_scrollview_offset/page_scrollview/ListPanel";
			// Opens the select list for the fourth slot of party 1, the slot the next taps fill.
			Tap(party + "/formation_party_list(Clone)/divers/diver_04/diver_info(Clone)");

			// Murasaki (cost 12) in Shiro's place would make 36 of 35: greyed, and a tap opens nothing.
			TapRow(List, "faceicon_for_list_v2(Clone)", 5);
			EngineLoop.Frames(30);
			// The banner_peke overlay on the row is what marks it greyed.
			Assert.True(GameObject.Find(List).transform.GetChild(5).Find("banner_peke").gameObject.activeSelf);
			Assert.Null(GameObject.Find("menu_sub_root/scroll_side/diver_profile_window(Clone)"));

			// Row 8 keeps the total under the limit: the cost label reaches 32 of 35 once its
			// profile's Yes puts it in the slot.
			TapRow(List, "faceicon_for_list_v2(Clone)", 8);
			Tap("menu_sub_root/scroll_side/diver_profile_window(Clone)/_btnYes");
			Assert.True(StandIn.Until(() => Label(party + "/formation_party_list(Clone)/diver_total/03.t_cost/t_cost_value") == "32"));
			Assert.Equal("2392", Label(party + "/formation_party_list(Clone)/diver_total/01.t_hp/t_hp_value"));
			// The party is only sent on leaving the screen through its back button.
			Tap("menu_sub_root/formation_party_check(Clone)/btn_back");
			Assert.True(StandIn.Until(() => Request(server, "POST /user/party/member/update/") != null));
			// Each party id, 301 to 305, is followed by its four slots, with 0 for an empty slot.
			// Only party 301's fourth slot changed, from 5004 to 5008.
			Assert.EndsWith("/301/[5001,5002,5003,5008]/302/[5005,5001,0,0]/303/[5002,0,0,0]/304/[5003,0,0,0]/305/[5004,0,0,0]/301",
				Request(server, "POST /user/party/member/update/"));
		}
	}

	[Fact]
	public void PowerUpNeedsAMaterialAndTheCoinsThenRaisesTheBaseAndTakesTheCoins()
	{
		using (var server = Open("menu_party_powerup")) {
			// Row 0 of the select list is the base diver; the request checked below names it as
			// 5001.
			TapRow(List, "faceicon_for_list_v2(Clone)", 0);
			// No material: OK does nothing.
			Tap("menu_sub_root/powerup_check(Clone)/btn_ok");
			// The first material socket opens the material list. Its row 7 is Shiro, which the
			// request names as 5007.
			Tap("menu_sub_root/powerup_check(Clone)/material_select/faceicon_tree/faceicon_connect_1");
			TapRow("menu_sub_root/powerup_material_select(Clone)/scroll_offset/scroll/container", "faceicon_for_list_v2(Clone)", 7);
			Tap("menu_sub_root/powerup_material_select(Clone)/btn_ok");
			// Shiro (rarity 2, Lv 1, another attribute than Aka's) gives 200 EXP: type 11 of the reinforce table.
			Assert.True(StandIn.Until(() => Label("menu_sub_root/powerup_check(Clone)/material_select/get_exp") == "EXP +200"));
			// Shiro costs 1000 coins: with 999, OK does nothing.
			SaveData.Data.Money = 999;
			// The balance is one short of the cost, so this tap must open no confirmation popup
			// and send no request.
			Tap("menu_sub_root/powerup_check(Clone)/btn_ok");
			EngineLoop.Frames(30);
			Assert.Null(GameObject.Find("menu_sub_root/common_popup_2btn(Clone)"));
			Assert.Null(Request(server, "POST /diver/reinforce/"));

			// With the balance restored, the check later expects 12300, which is 200 under the
			// 12500 set here.
			SaveData.Data.Money = 12500;
			Tap("menu_sub_root/powerup_check(Clone)/btn_ok");
			// Only the confirmation popup's Yes sends the reinforce.
			Tap("menu_sub_root/common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(StandIn.Until(() => Request(server, "POST /diver/reinforce/") != null));
			Assert.EndsWith("/5001/[5007]", Request(server, "POST /diver/reinforce/"));
			string level = "menu_sub_root/powerup_event(Clone)/prd_synthesis(Clone)/prd_success/exp_gauge/LV/lv_count_label";
			// The level label is polled because the synthesis result is shown by an animated
			// event, not at once.
			Assert.True(StandIn.Until(() => Label(level) == "11"));
			Assert.Equal(12300, SaveData.Data.Money);
		}
	}

	[Fact]
	public void ParameterPowerUpSendsTheSeedAndShowsTheAttackItAdds()
	{
		using (var server = Open("menu_party_param_powerup")) {
			TapRow(List, "faceicon_for_list_v2(Clone)", 0);
			Tap("menu_sub_root/powerup_check_param(Clone)/material_select/faceicon_tree/faceicon_connect_1");
			// Row 1 of the material list is the Attack Seed, sent as 5010.
			TapRow("menu_sub_root/powerup_material_select(Clone)/scroll_offset/scroll/container", "faceicon_for_list_v2(Clone)", 1);
			Tap("menu_sub_root/powerup_material_select(Clone)/btn_ok");
			Tap("menu_sub_root/powerup_check_param(Clone)/btn_ok");
			Assert.True(StandIn.Until(() => Request(server, "POST /diver/reinforce/parameter/") != null));
			Assert.EndsWith("/5001/[5010]", Request(server, "POST /diver/reinforce/parameter/"));
			string atk = "menu_sub_root/powerup_event(Clone)/prd_synthesis(Clone)/prd_success/result_param/attack_param_root/";
			Assert.True(StandIn.Until(() => Label(atk + "attack_up_param") == "+1"));
			Assert.Equal("310", Label(atk + "attack_param"));
			// The balance is 500 under the starting 12500 after the seed is used.
			Assert.Equal(12000, SaveData.Data.Money);
		}
	}

	[Fact]
	public void EvolveAsksOnPartyCostAndLocksThenSendsAndShowsTheNewDiver()
	{
		using (var server = Open("menu_party_evolve")) {
			// Aka (5006) in Shiro's slot of party 1: as Aka II (cost 12) the party would cost 36 of 35. And it is locked.
			int aka = SaveData.DiverInventoryIDToIndex(5006);
			// Slot index 3 of party index 0 is the fourth slot of party 1, Shiro's; Aka is put
			// there directly in the save.
			SaveData.SetPartySetsIndex(0, 3, aka);
			SaveData.GetDiverInfoIndex(aka).bLock = true;
			// Row 5 of the evolve list is Aka; the request below names 5006 as the base.
			TapRow(List, "faceicon_for_list_v2(Clone)", 5);
			Tap("menu_sub_root/evolve_check(Clone)/btn_ok");
			MessageData text = SingletonMonoBehaviour<MessageData>.Instance;
			// The cost warning comes first. Its Yes leads to the lock warning, and both must be
			// accepted before anything is sent.
			Assert.True(StandIn.Until(() => Label("menu_sub_root/common_popup_2btn(Clone)/pos/txt") == text.Get("menu", "ev_party_cost_over_text")));
			Tap("menu_sub_root/common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(StandIn.Until(() => Label("menu_sub_root/common_popup_2btn(Clone)/pos/txt") == text.Get("menu", "ev_lock_item_text")));
			Assert.Null(Request(server, "POST /diver/evolve/"));

			Tap("menu_sub_root/common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(StandIn.Until(() => Request(server, "POST /diver/evolve/") != null));
			Assert.EndsWith("/5006/[5007]", Request(server, "POST /diver/evolve/"));
			// Tapping the result closes the evolve event and opens the new diver's profile.
			Tap("menu_sub_root/evolve_event(Clone)/result_get_diver(Clone)");
			string window = "menu_sub_root/menu_evolve_root(Clone)/diver_profile_window(Clone)/";
			Assert.True(StandIn.Until(() => Label(window + "_diverName") == "Aka II"));
			Assert.Equal("1", Label(window + "_curLevel"));
			// Evolving took 1000 coins from the starting 12500.
			Assert.Equal(11500, SaveData.Data.Money);
		}
	}

	[Fact]
	public void SaleRefusesAPartyMemberAndSellsAFreeDiver()
	{
		using (var server = Open("menu_party_diverlist")) {
			string list = "menu_sub_root/diverlist(Clone)/scroll_offset/scroll/container", chosen = "menu_sub_root/diverlist(Clone)/sell/sell_info/select/exp_value";
			// A diver's profile closes by its cancel button, and by the back key.
			string profile = "menu_sub_root/scroll_side/diver_profile_window(Clone)";
			TapRow(list, "faceicon_for_list_v2(Clone)", 0);
			// The profile's cancel button takes the OnClick message, not onButton.
			Tap(profile + "/_btnCancel", "OnClick");
			Assert.True(StandIn.Until(() => GameObject.Find(profile) == null));
			TapRow(list, "faceicon_for_list_v2(Clone)", 1);
			// PressKey skips Tap's wait, so the screen is settled here first.
			Settle();
			EngineLoop.PressKey(KeyCode.Escape);
			Assert.True(StandIn.Until(() => GameObject.Find(profile) == null));

			Tap("menu_sub_root/diverlist(Clone)/sell/btn_sell");
			int divers = SaveData.Data.diverList.Count;
			// Row 0 is a party member: choosing it leaves the count at 0/50. Row 9, the free seed
			// 5010, makes it 1/50.
			TapRow(list, "faceicon_for_list_v2(Clone)", 0);
			Assert.Equal("0/50", Label(chosen));
			TapRow(list, "faceicon_for_list_v2(Clone)", 9);
			Assert.Equal("1/50", Label(chosen));
			Tap("menu_sub_root/diverlist(Clone)/sell/sell_info/btn_ok");
			string popup = "menu_sub_root/common_popup_2btn(Clone)/pos/prefabSubExchange(Clone)/";
			Assert.True(StandIn.Until(() => Label(popup + "_lblText") == SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell_info")));
			// Selling 5010 is shown as giving 100 coins and 5 points, and the balance then goes
			// from 12500 to 12600.
			Assert.Equal("100", Label(popup + "_lblCoin"));
			Assert.Equal("5", Label(popup + "_lblPoint"));
			Tap("menu_sub_root/common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(StandIn.Until(() => SaveData.Data.Money == 12600));
			Assert.EndsWith("/[5010]", Request(server, "POST /user/diver/sell/"));
			Assert.True(StandIn.Until(() => SaveData.Data.diverList.Count == divers - 1));
			// Once 5010 is gone, the test expects the inventory lookup to give 0, and the held
			// count to drop from 10 to 9.
			Assert.Equal(0, SaveData.DiverInventoryIDToIndex(5010));
			Assert.True(StandIn.Until(() => Label("menu_sub_root/item_resources(Clone)/lblHaveDiver") == "9"));
		}
	}

	[Fact]
	public void ASaleTheServerNeverGetsKeepsTheDiver()
	{
		using (var server = Open("menu_party_diverlist")) {
			Tap("menu_sub_root/diverlist(Clone)/sell/btn_sell");
			int divers = SaveData.Data.diverList.Count;
			TapRow("menu_sub_root/diverlist(Clone)/scroll_offset/scroll/container", "faceicon_for_list_v2(Clone)", 9);
			Tap("menu_sub_root/diverlist(Clone)/sell/sell_info/btn_ok");
			Settle();
			// The server stops after the popup has opened but before Yes. StandIn.Tap is called
			// directly, so the sell request gets no answer.
			server.Dispose();
			StandIn.Tap("menu_sub_root/common_popup_2btn(Clone)/pos/btn_yes");
			Settle();
			// The extra frames let any error handling finish before the save and the label are
			// compared.
			EngineLoop.Frames(60);
			Assert.Equal(divers, SaveData.Data.diverList.Count);
			Assert.Equal("10", Label("menu_sub_root/item_resources(Clone)/lblHaveDiver"));
		}
	}

	[Fact]
	public void GoddessSelectSendsTheChosenGoddessAndMarksItsRow()
	{
		using (var server = Open("menu_party_megami")) {
			string list = "menu_sub_root/megami_select(Clone)/scroll_offset/scroll";
			// Row 1 is goddess 8002. After use, the save's setGoddess reads 2 and the request ends
			// /8002/1.
			TapRow(list, "megami_list_v2(Clone)", 1);
			Tap("menu_sub_root/megami_detail(Clone)/m_selectButton");
			Assert.True(StandIn.Until(() => Request(server, "POST /user/goddess/use/") != null));
			Assert.EndsWith("/8002/1", Request(server, "POST /user/goddess/use/"));
			Assert.Equal(2, SaveData.Data.setGoddess);
			// The list is polled until it is rebuilt with row 1 marked. Row 0 must then be
			// unmarked.
			Assert.True(StandIn.Until(() => GameObject.Find(list) != null
				&& GameObject.Find(list).transform.GetChild(1).Find("selectGameObject").gameObject.activeSelf));
			Assert.False(GameObject.Find(list).transform.GetChild(0).Find("selectGameObject").gameObject.activeSelf);
		}
	}

	[Fact]
	public void ExchangeRefusesTooFewPointsThenBuysAndTakesThePoints()
	{
		using (var server = Open("menu_exchange_items")) {
			// The first row: AP Recovery for 10 points, once the list (and its balance of 100) is in.
			string row = "menu_sub_root/menu_exchange_items(Clone)/_widget/_exItemObject(Clone)";
			Settle();
			Assert.True(StandIn.Until(() => GameObject.Find(row) != null));
			// Nine points is one short of the 10 the row costs, so onConfirm must end at the
			// no-points popup without a request.
			SaveData.Data.ExChangePoint = 9;
			GameObject.Find(row).SendMessage("onConfirm");
			string nopoint = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "exshop_error_nopoint");
			Assert.True(StandIn.Until(() => Label("menu_sub_root/common_popup_1btn(Clone)/pos/txt") == nopoint));
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");
			Assert.Null(Request(server, "POST /game/pointexchange/purchase/"));

			SaveData.Data.ExChangePoint = 100;
			Tap(row, "onConfirm");
			Tap("menu_sub_root/menu_exchange_items(Clone)/_prefabPopup(Clone)", "OnConfirm");
			Assert.True(StandIn.Until(() => Request(server, "POST /game/pointexchange/purchase/") != null && !ServerClient.Instance.IsBusy()));
			Assert.EndsWith("/1/1/10", Request(server, "POST /game/pointexchange/purchase/"));
			// The balance of 100 set just before drops by the row's 10 to 90.
			Assert.Equal(90, SaveData.Data.ExChangePoint);
			Assert.True(StandIn.Until(() => Label("menu_sub_root/common_popup_1btn(Clone)/pos/txt") == "Exchanged for AP Recovery."));
		}
	}

	[Fact]
	public void AnEvolveTheServerNeverGetsShowsTheNetworkErrorAndNoNewDiver()
	{
		using (var server = Open("menu_party_evolve")) {
			TapRow(List, "faceicon_for_list_v2(Clone)", 5);
			Settle();
			server.Dispose();
			// With the server gone, the evolve request fails. The network-error popup shows, no
			// evolve event starts, and the coins stay at 12500.
			StandIn.Tap("menu_sub_root/evolve_check(Clone)/btn_ok");
			Assert.True(StandIn.Until(() => Label("menu_sub_root/common_popup_1btn(Clone)/pos/title_txt") == SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title")));
			Assert.Null(GameObject.Find("menu_sub_root/evolve_event(Clone)"));
			Assert.Equal(12500, SaveData.Data.Money);
		}
	}

	[Fact]
	public void APowerUpTheServerNeverGetsShowsTheNetworkErrorAndReturnsToTheCheck()
	{
		using (var server = Open("menu_party_powerup")) {
			TapRow(List, "faceicon_for_list_v2(Clone)", 0);
			Tap("menu_sub_root/powerup_check(Clone)/material_select/faceicon_tree/faceicon_connect_1");
			TapRow("menu_sub_root/powerup_material_select(Clone)/scroll_offset/scroll/container", "faceicon_for_list_v2(Clone)", 7);
			Tap("menu_sub_root/powerup_material_select(Clone)/btn_ok");
			Tap("menu_sub_root/powerup_check(Clone)/btn_ok");
			Settle();
			server.Dispose();
			// The reinforce confirmation is accepted after the server has stopped, so that request
			// gets no answer.
			StandIn.Tap("menu_sub_root/common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(StandIn.Until(() => Label("menu_sub_root/common_popup_1btn(Clone)/pos/title_txt") == SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title")));
			Assert.Null(GameObject.Find("menu_sub_root/powerup_event(Clone)"));
			// After the error's OK, the check screen's own OK opens the confirmation again, so the
			// screen is still usable.
			Tap("menu_sub_root/common_popup_1btn(Clone)/pos/btn_ok");
			Tap("menu_sub_root/powerup_check(Clone)/btn_ok");
			Assert.True(StandIn.Until(() => GameObject.Find("menu_sub_root/common_popup_2btn(Clone)/pos/btn_yes") != null));
		}
	}
}
