using System.Collections.Generic;
using Gallerex.GALLANO;
using UnityEngine;
using Xunit;

public class GallerexTests
{
	static Server.StandInServer Start(params string[] pathAndJson)
	{
		var server = StandIn.Start(pathAndJson);
		// App id 1 and "app-user-1" return in the sign-in body as appid=1&appuid=app-user-1.
		Settings.Initialize(1, "app-user-1", RuntimePlatform.IPhonePlayer, ENV_TYPE.SAND);
		return server;
	}

	[Fact]
	public void SignInGivesTheSessionOrTheSdkError()
	{
		using (var server = Start("auth/csessions", "{\"status\":\"ok\",\"csid\":\"cs-1\"}")) {
			string result = null;
			// The error callback prefixes its code, so a failure shows in result as "error <code>"
			// instead of "success".
			Auth.Authenticate(PlatformID.FACEBOOK, "token", (r) => result = r, (code) => result = "error " + code);
			EngineLoop.WaitIdle();
			Assert.Equal("success", result);
			Assert.Equal("cs-1", Auth.sessions.csid);
			Assert.Equal("POST /auth/csessions", server.Requests[0]);
			Assert.Equal("appid=1&appuid=app-user-1&pfid=1&pf_access_token=token", server.Bodies[0]);
		}
		using (var server = Start("auth/csessions", "{\"status\":\"ng\",\"error\":{\"code\":10020104}}")) {
			long code = 0;
			// With no callbacks passed, the error goes to this static event.
			GallerexEventManager.authAuthenticateErrorEvent = (c) => code = c;
			Auth.Authenticate(PlatformID.Facebook, "token");
			EngineLoop.WaitIdle();
			Assert.Equal(ErrorCode.AUTH_INVALID_PFUID_ERROR, code);
			// The server's error code maps to the named constant, and its message is kept on the
			// session.
			Assert.Equal("既に他のpfuidと紐付いています", Auth.sessions.error.Message);
		}
	}

	[Fact]
	public void SignInWithoutAServerIsAConnectionError()
	{
		using (var server = Start()) {
			// Mapping the API host to port 1 on the local address makes the connection fail.
			EngineLoop.HostMap["sandbox.api.example:83"] = "127.0.0.1:1";
			long code = 0;
			GallerexEventManager.authAuthenticateErrorEvent = (c) => code = c;
			Auth.Authenticate(PlatformID.FACEBOOK, "token");
			EngineLoop.WaitIdle();
			Assert.Equal(ErrorCode.CONNECTION_ERROR, code);
		}
	}

	[Fact]
	public void FacebookLookupSendsTheIdsAndAnErrorEmptiesTheList()
	{
		using (var server = Start("auth/fbappusers", "{\"status\":\"ok\",\"fbusers\":[{\"pfuid\":\"p1\",\"fbappuid\":\"f1\"}]}")) {
			List<FBUsers> users = null;
			Auth.FacebookIdToPlatformUserIds("app", new List<string> { "f1", "f2" }, (u) => users = u, (c) => { });
			EngineLoop.WaitIdle();
			// Each Facebook id becomes a repeated fbappuids[] query parameter, in list order.
			Assert.Equal("GET /auth/fbappusers?fbappid=app&fbappuids[]=f1&fbappuids[]=f2", server.Requests[0]);
			Assert.Equal("p1", Assert.Single(users).pfuid);
		}
		using (var server = Start("auth/fbappusers", "{\"status\":\"ng\",\"error\":{\"code\":10020103}}")) {
			long code = 0;
			GallerexEventManager.getPfuidByFBidErrorEvent = (c) => code = c;
			Auth.getPfuidByFBid("app", new List<string> { "f1" });
			EngineLoop.WaitIdle();
			Assert.Equal(ErrorCode.AUTH_CANNOT_GET_DATA_ERROR, code);
			// An error reply leaves pfuids empty rather than null.
			Assert.Empty(Auth.authFBUsers.pfuids);
		}
	}

	[Fact]
	public void PlatformLookupKeepsOnlyThisAppsEntry()
	{
		using (var server = Start("auth/cusers", "{\"status\":\"ok\",\"cusers\":[{\"cuid\":10,\"pfs\":[{\"pfid\":1,\"pfuid\":\"p1\"}],\"apps\":[{\"appid\":2,\"appuid\":\"other\"},{\"appid\":1,\"appuid\":\"mine\"}]},{\"cuid\":20,\"pfs\":[],\"apps\":[{\"appid\":2,\"appuid\":\"x\"}]}]}")) {
			List<PlatformUsers> users = null;
			GallerexEventManager.getAppuidByPfidSuccessEvent = (u) => users = u;
			Auth.getAppuidByPfid(PlatformID.FACEBOOK, new List<string> { "p1", "p2" });
			EngineLoop.WaitIdle();
			Assert.Equal("GET /auth/cusers?pfid=1&pfuids[]=p1&pfuids[]=p2", server.Requests[0]);
			// The second cuser has no entry for appid 1, so it is dropped, and the first keeps
			// appuid "mine", not "other".
			PlatformUsers user = Assert.Single(users);
			Assert.Equal(10, user.cuid);
			Assert.Equal("mine", user.appuid);
			// Index 1 holds the pfuid of the platform entry whose pfid is 1.
			Assert.Equal("p1", user.pfuids[1]);
		}
	}

	[Fact]
	public void DataStoreKeepsTheMonthlyTotalAndStatusAcrossRuns()
	{
		using (var server = Start()) {
			string save = EngineLoop.DataPath;
			DataStore.AddMonthlyPurchase(120);
			DataStore.AddMonthlyPurchase(480);
			DataStore.WriteStatus(TransactionStatus.PURCHASING);
			// Reset with the same data path shows the values were written out, not only held in
			// memory.
			EngineLoop.Reset();
			EngineLoop.DataPath = save;
			// 120 + 480 = 600.
			Assert.Equal(600, DataStore.readMonthlyPurchase());
			Assert.Equal(TransactionStatus.PURCHASING, DataStore.ReadStatus());
		}
	}

	[Fact]
	public void CryptRoundTripGivesTheTextBack()
	{
		// Non-ASCII text and a long number check that the round trip keeps every character.
		string text = "{\"user\":\"ユーザー\",\"value\":1234567890}";
		Assert.Equal(text, Crypt.Decrypt(Crypt.EnCrypt(text)));
	}
}
