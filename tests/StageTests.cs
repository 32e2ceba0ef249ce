using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StageTests
{
	// A tap once the menu has settled: no request or screen change under way, then the screens' own opening waits.
	static void Tap(string path, string message = "onButton")
	{
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
		EngineLoop.Frames(30);
		StandIn.Tap(path, message);
	}

	[Fact]
	public void FromTheHomeScreenTheMapAndTheBriefingStartStageOneOnAFullFieldWithTheFirstWave()
	{
		using (var server = StandIn.StartToHome()) {
			Tap("menu_sub_root/webview(Clone)/pos/btn_close");
			Tap("Menu/m_FooterRoot", "OnClickTabQuest");
			Tap("menu_sub_root/StageSelectRoot(Clone)/scroll/map_root_01(Clone)/m_buttons0/m_smallStageButton(Clone)/m_button");
			Tap("menu_sub_root/StageSelectRoot(Clone)/stage_info(Clone)/m_okButton");
			Tap("menu_sub_root/briefing_friend_select(Clone)/btnNext");
			Tap("menu_sub_root/briefing_party_check(Clone)/btn_start");
			Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpStage" && GameFieldObject.Instance.GameStatus == GameFieldObject.GAME_STATUS.INPUT));

			// Stage 1, no cooperator and no items; the saved party goes in the body.
			int start = server.Requests.FindIndex(r => r.StartsWith("POST /game/start/"));
			Assert.EndsWith("/1/0/0/0/0/0", server.Requests[start]);
			Assert.Contains("\"d\":[{\"d1\":1001,\"d2\":10},", WebUtility.UrlDecode(server.Bodies[start]));
			BlockObject[,] field = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks;
			Assert.True(StandIn.Until(() => GameSystem.Instance.playData.RESUME_INFO.started));
			int[] turn = field.Cast<BlockObject>().Select(b => (int)b.element).ToArray();
			Assert.Equal(63, field.Length);
			Assert.All(field.Cast<BlockObject>(), b => Assert.True(ElementUtil.IsGem(b.element) && b.Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE)));
			Assert.Equal(new[] { 300, 300 }, GameSystem.Instance.enemy_manager.enemy_list.Select(e => e.Hitpoint));

			// A field with no chain left gets one made.
			GameFieldGemManager gems = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
			for (int y = 0; y < GlobalDefine.fieldY; y++) {
				for (int x = 0; x < GlobalDefine.fieldX; x++) {
					field[x, y].element = (ELEMENT)((x + 3 * y) % 6);
				}
			}
			Assert.False(gems.CheckDeleteBlock());
			gems.ChangeBlock_One();
			Assert.True(gems.CheckDeleteBlock());

			// Quitting mid-battle suspends it for the next start.
			string suspended = ApplicationPath.PersistentPathPreferInternal("/PlayData.dat");
			File.Delete(suspended);
			EngineLoop.Quit();
			Assert.True(File.Exists(suspended));

			// The next start offers the suspended battle and resumes it on the field of its turn.
			string save = EngineLoop.DataPath;
			EngineLoop.Reset();
			EngineLoop.DataPath = save;
			SceneManager.LoadScene("MpLogo");
			Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpTitle" && !ServerClient.Instance.IsBusy()));
			StandIn.Tap("Title/title_root/btn_start");
			StandIn.Tap("GameSystem/Panel_Center_Center/resumePopupRc(Clone)/pos/btn_yes");
			Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpStage" && GameFieldObject.Instance.GameStatus == GameFieldObject.GAME_STATUS.INPUT));
			Assert.Equal(turn, SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks.Cast<BlockObject>().Select(b => (int)b.element));
		}
	}
}
