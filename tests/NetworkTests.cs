using UnityEngine;
using Xunit;

public class NetworkTests
{
	/// <summary>
	/// A success reply that regenerates the token as "t2".
	/// </summary>
	const string Ok = "{\"RESULT\":1,\"ACCESS_TOKEN_REGEN\":\"t2\",\"CURRENT_TIME\":1765000000000}";

	static ServerClient Start(Server.StandInServer server)
	{
		ServerClient sc = new GameObject("ServerClient").AddComponent<ServerClient>();
		sc.Init();
		sc.base_url = server.Url;
		return sc;
	}

	[Fact]
	public void RequestArgumentsReachTheClassPathAndFillItsData()
	{
		using (var server = StandIn.Start("user/profile/update/userRank", Ok)) {
			ServerClient sc = Start(server);
			sc.SESSION_ID = "s1";
			sc.ACCESS_TOKEN = "t1";
			sc.Request(ServerClient.SEQ.USER_RANK, 5, "a");
			Assert.True(EngineLoop.RunUntil(() => !sc.IsBusy(), 600));
			// The path is the API path, then "session@token", then each argument as its own
			// segment.
			Assert.Equal("POST /user/profile/update/userRank/s1@t1/5/a", server.Requests[0]);
			Assert.Equal(1, SCAPI_UserRank.Data.RESULT);
			Assert.Equal("t2", sc.ACCESS_TOKEN);
			Assert.True(sc.ServerTime >= 1765000000000);
			Assert.False(sc.IsError());
		}
	}

	[Fact]
	public void AFailedReplyMarksErrorAndTheQueueGoesOn()
	{
		using (var server = StandIn.Start("accessToken/create", "{\"RESULT\":-1,\"CURRENT_TIME\":1765000000000}", "user/profile/update/userRank", Ok)) {
			ServerClient sc = Start(server);
			sc.Request(ServerClient.SEQ.TOKEN);
			sc.Request(ServerClient.SEQ.USER_RANK, 3);
			Assert.True(EngineLoop.RunUntil(() => !sc.IsBusy(), 600));
			// The failed token request sets the error flag, yet the rank request is still sent:
			// two requests recorded.
			Assert.True(sc.IsError());
			Assert.Equal(2, server.Requests.Count);
		}
	}

	[Fact]
	public void AChainedNextRunsBeforeTheNextQueuedRequest()
	{
		using (var server = StandIn.Start(
			"session/create", "{\"RESULT\":1,\"SESSION_ID\":\"s9\",\"SESSION_DATA\":{\"user_id\":1,\"session_id\":\"s9\"},\"ACCESS_TOKEN_REGEN\":\"\",\"CURRENT_TIME\":1765000000000,\"IS_NEW\":false}",
			"accessToken/create", "{\"RESULT\":1,\"ACCESS_TOKEN_DATA\":{\"session_id\":\"s9\",\"access_token\":\"t9\"},\"CURRENT_TIME\":1765000000000}",
			"user/profile/update/userRank", Ok)) {
			// Created before the client so it exists while the session reply is handled.
			new GameObject("SDKRootController").AddComponent<SDKRootController>();
			ServerClient sc = Start(server);
			sc.Request(ServerClient.SEQ.SESSION);
			sc.Request(ServerClient.SEQ.USER_RANK, 7);
			Assert.True(EngineLoop.RunUntil(() => !sc.IsBusy(), 600));
			Assert.StartsWith("POST /session/create/", server.Requests[0]);
			// The session reply chains a token request with the new session id, sent ahead of the
			// queued rank request.
			Assert.Equal("POST /accessToken/create/s9", server.Requests[1]);
			// The rank request uses s9 and t9, one taken from each earlier reply.
			Assert.Equal("POST /user/profile/update/userRank/s9@t9/7", server.Requests[2]);
		}
	}

	[Fact]
	public void TheSubstoryGradeListKeepsTheRegeneratedToken()
	{
		using (var server = StandIn.Start("game/substory/list/grade", Ok, "user/profile/update/userRank", Ok)) {
			ServerClient sc = Start(server);
			sc.SESSION_ID = "s1";
			sc.ACCESS_TOKEN = "t1";
			sc.Request(ServerClient.SEQ.SUBSTORY_GRADE_LIST, 1);
			sc.Request(ServerClient.SEQ.USER_RANK, 5);
			Assert.True(EngineLoop.RunUntil(() => !sc.IsBusy(), 600));
			// t2 is the token the grade list's reply regenerated; the next request uses it instead
			// of t1.
			Assert.Equal("POST /user/profile/update/userRank/s1@t2/5", server.Requests[1]);
		}
	}
}
