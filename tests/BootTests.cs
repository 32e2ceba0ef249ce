using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void TheGameStartsFromTheLogoThroughTheDownloadAndTheLoginBonusToTheHomeScreen()
	{
		using (var server = StandIn.StartToHome()) {
			Assert.Contains("GET /patch/patch001.zip", server.Requests);
			Assert.True(File.Exists(Path.Combine(EngineLoop.DataPath, "dldata", "xml_enemydata.dat")));
			Assert.Equal("Player", GameObject.Find("Menu/m_HeaderRoot/nameLabel").GetComponent<UILabel>().text);
			Assert.Equal("12500", GameObject.Find("Menu/m_HeaderRoot/coinLabel").GetComponent<UILabel>().text);
			// The story events came with the download: a defined one is found, one that no data defines does not start.
			Assert.True(EventManager.Instance.Start("op", 1, 0, 0, false));
			Assert.False(EventManager.Instance.Start("op", 99));
			Assert.False(EventManager.Instance.IsActive());
		}
	}
}
