/*
 * Calls the Gallerex auth endpoints over HTTP to create a session from a platform access token and
 * to look up users by Facebook app user ids or by platform user ids. Each public method builds a
 * URL from ENV.getBaseURL(), gives a NetworkClient its done, fail and disposed callbacks, applies
 * debug mode and timeout, and then calls Request(). Responses are parsed into one of three static
 * DTOs that every call shares, so a later response of the same kind replaces the data of an
 * earlier one. The obsolete overloads report through caller-supplied delegates, while their
 * replacements raise static GallerexEventManager events and keep server, connection and timeout
 * errors apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DebugEx4;
using Gallerex.Impl;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// Has only static members; the private constructor stops instances from being created.
	/// </summary>
	public class Auth {
		private Auth() {

		}

		/// <summary>
		/// Shared parse targets: each response of the matching request kind is written into the
		/// same instance, and sessions keeps its csid across calls.
		/// </summary>
		internal static AuthSessions sessions = new AuthSessions();
		internal static AuthFBUsers authFBUsers = new AuthFBUsers();
		internal static AuthPlatformUsers authPlatformUsers = new AuthPlatformUsers();

		[Obsolete("This is deprecated, please use Authenticate(PlatformID platformID,string token) instead.")]
		public static void Authenticate(PlatformID platformID, string token, Action<string> success, Action<long> failed) {
			string url = String.Format("{0}/auth/csessions", ENV.getBaseURL());

			Logger.Log (url);

			// The event manager is looked up by name in the scene on every call, so a
			// GallerexEventManager object must exist before any request is made.
			NetworkClient networkClient = new NetworkClient(gallerexEventManager, url);
			// The body is form-encoded, and appid and pfid are sent as decimal strings; pfid is
			// the enum's integer value.
			networkClient.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			networkClient.AddData("appid", "" + Settings.AppID);
			networkClient.AddData("appuid", Settings.AppUID);
			networkClient.AddData("pfid", "" + (int)platformID);
			networkClient.AddData("pf_access_token", token);

			Logger.Log ("appid:" + Settings.AppID);
			Logger.Log ("appuid:" + Settings.AppUID);
			Logger.Log ("pfid:" + (int)platformID);

			// A response that arrives is parsed first, and the outcome comes from isOK() rather
			// than from the transport, so a reply carrying a server error still reaches failed
			// with error.Code.
			networkClient.OnDone = (WWW www) => {
				Logger.Log (www.text);

				sessions.Update(www.text);

				if (sessions.isOK()) {
					success ("success");
				} else {
					failed(sessions.error.Code);
				}
			};
			// A transport failure and the disposal path both report NETWORK_ERROR, so callers of
			// this overload cannot tell a timeout from a connection error.
			networkClient.OnFail = (string error) => {
				Logger.Log (error);

				failed(ErrorCode.NETWORK_ERROR);

			};
			// The code treats disposal as a timeout, as its log text says.
			networkClient.OnDisposed = () => {
				Logger.Log ("[zero]Auth.cs# Authenticate(): Message= NETWORK TIMEOUT");
				failed(ErrorCode.NETWORK_ERROR);

			};

			// Debug mode and timeout come from Settings, and the request is configured with them
			// before Request() starts it.
			networkClient.SetDebugMode (Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;

			networkClient.Request ();
		}

		/// <summary>
		/// Results are delivered only through the static GallerexEventManager events; with no
		/// subscriber the outcome is dropped silently.
		/// </summary>
		public static void Authenticate(PlatformID platformID, string token) {
			string url = String.Format("{0}/auth/csessions", ENV.getBaseURL());

			Logger.Log (url);

			NetworkClient networkClient = new NetworkClient(gallerexEventManager, url);
			networkClient.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			networkClient.AddData("appid", "" + Settings.AppID);
			networkClient.AddData("appuid", Settings.AppUID);
			networkClient.AddData("pfid", "" + (int)platformID);
			networkClient.AddData("pf_access_token", token);

			// Unlike the obsolete overload, a server error is logged with its message and reported
			// as error.InCode.
			networkClient.OnDone = (WWW www) => {
				Logger.Log (www.text);

				sessions.Update(www.text);

				if (sessions.isOK()) {
					// Each event is checked for null before it is raised, because invoking a null
					// delegate would throw.
					if (GallerexEventManager.authAuthenticateSuccessEvent != null)
					{
						GallerexEventManager.authAuthenticateSuccessEvent("success");
					}
				} else {
					Logger.Log ("[zero]Auth.cs# Authenticate(): Message= " + sessions.error.Message);
					if (GallerexEventManager.authAuthenticateErrorEvent != null)
					{
						GallerexEventManager.authAuthenticateErrorEvent(sessions.error.InCode);
					}
				}
			};
			// A transport failure maps to CONNECTION_ERROR, and disposal, below, maps to
			// TIMEOUT_ERROR, so subscribers can tell the two apart.
			networkClient.OnFail = (string errorMessage) => {
				Logger.Log ("[zero]Auth.cs# Authenticate(): Message= " + errorMessage);
				if (GallerexEventManager.authAuthenticateErrorEvent != null)
				{
					GallerexEventManager.authAuthenticateErrorEvent(ErrorCode.CONNECTION_ERROR);
				}
			};
			networkClient.OnDisposed = () => {
				Logger.Log ("[zero]Auth.cs# Authenticate(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
				if (GallerexEventManager.authAuthenticateErrorEvent != null)
				{
					GallerexEventManager.authAuthenticateErrorEvent(ErrorCode.TIMEOUT_ERROR);
				}
			};

			networkClient.SetDebugMode (Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;

			networkClient.Request ();
		}

		[Obsolete("This is deprecated, please use getPfuidByFBid(string fbappid, List<string> fbappuids) instead.")]
		public static void FacebookIdToPlatformUserIds(
			string fbappid,
			List<string> fbappuids,
			Action<List<FBUsers>> success,
			Action<long> failed) {
			// Adds one repeated array parameter per id: ["a","b"] gives
			// "&fbappuids[]=a&fbappuids[]=b". An empty list adds nothing, so only fbappid is sent.
			string pfuids = string.Empty;
			foreach(string id in fbappuids) {
				pfuids += "&fbappuids[]=";
				pfuids += id;
			}
			
			string url = String.Format("{0}/auth/fbappusers?fbappid={1}{2}", ENV.getBaseURL(),
				                          fbappid,
				                          pfuids);
			Logger.Log (url);
			
			NetworkClient networkClient = new NetworkClient(gallerexEventManager, url);
			networkClient.OnDone = (WWW www) => {
				Logger.Log (www.text);

				authFBUsers.Update(www.text);
				
				if(authFBUsers.isOK()) {
					// success receives the shared authFBUsers.pfuids list itself, which the next
					// response clears and refills.
					success(authFBUsers.pfuids);
				} else {
					failed(authFBUsers.error.Code);
				}
			};
			// Unlike the other failure paths, the transport error text is not logged here.
			networkClient.OnFail = (string error) => {
				failed(ErrorCode.NETWORK_ERROR);
			};
			networkClient.OnDisposed = () =>
			{
				Logger.Log ("[zero]Auth.cs# FacebookIdToPlatformUserIds(): Message= NETWORK TIMEOUT");
				failed(ErrorCode.NETWORK_ERROR);
			};

			networkClient.SetDebugMode (Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;
			
			networkClient.Request ();
		}

		/// <summary>
		/// Builds the same query as FacebookIdToPlatformUserIds, but reports through events with
		/// InCode, CONNECTION_ERROR or TIMEOUT_ERROR.
		/// </summary>
		public static void getPfuidByFBid(
			string fbappid,
			List<string> fbappuids) {
			string pfuids = string.Empty;
			foreach(string id in fbappuids) {
				pfuids += "&fbappuids[]=";
				pfuids += id;
			}
			
			string url = String.Format("{0}/auth/fbappusers?fbappid={1}{2}", ENV.getBaseURL(),
				                           fbappid,
				                           pfuids);
			Logger.Log (url);
			
			NetworkClient networkClient = new NetworkClient(gallerexEventManager, url);
			networkClient.OnDone = (WWW www) => {
				Logger.Log (www.text);
				
				authFBUsers.Update(www.text);
				
				if(authFBUsers.isOK()) {
					if (GallerexEventManager.getPfuidByFBidSuccessEvent != null)
					{
						// The event argument is the shared list instance, so later responses
						// change what a stored reference sees.
						GallerexEventManager.getPfuidByFBidSuccessEvent(authFBUsers.pfuids);
					}
				} else {
					Logger.Log ("[zero]Auth.cs# FacebookIdToPlatformUserIds(): Message= " + authFBUsers.error.Message);
					if (GallerexEventManager.getPfuidByFBidErrorEvent != null)
					{
						GallerexEventManager.getPfuidByFBidErrorEvent(authFBUsers.error.InCode);
					}
				}
			};
			networkClient.OnFail = (string error) => {
				Logger.Log ("[zero]Auth.cs# FacebookIdToPlatformUserIds(): Message= " + error);
				if (GallerexEventManager.getPfuidByFBidErrorEvent != null)
				{
					GallerexEventManager.getPfuidByFBidErrorEvent(ErrorCode.CONNECTION_ERROR);
				}
			};
			networkClient.OnDisposed = () =>
			{
				Logger.Log ("[zero]Auth.cs# FacebookIdToPlatformUserIds(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
				if (GallerexEventManager.getPfuidByFBidErrorEvent != null)
				{
					GallerexEventManager.getPfuidByFBidErrorEvent(ErrorCode.TIMEOUT_ERROR);
				}
			};
			
			networkClient.SetDebugMode (Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;
			
			networkClient.Request ();
		}

		[Obsolete("This is deprecated, please use getAppuidByPfid(PlatformID platformid, List<string> platformuid) instead.")]
		public static void PlatformUidToAppUid(PlatformID platformid, List<string> platformuid, Action<List<PlatformUsers>> success, Action<long> failed) {
			// The query uses repeated pfuids[] parameters after pfid: for a platform whose integer
			// value is 2 and the ids ["7","9"], the query is "?pfid=2&pfuids[]=7&pfuids[]=9".
			string pfuids = string.Empty;
			foreach(string id in platformuid) {
				pfuids += "&pfuids[]=";
				pfuids += id;
			}
			string url = String.Format("{0}/auth/cusers?pfid={1}{2}", ENV.getBaseURL(), (int)platformid, pfuids);
			
			NetworkClient networkClient = new NetworkClient(gallerexEventManager, url);
			Logger.Log (url);

			networkClient.OnDone = (WWW www) => {
				Logger.Log (www.text);
				authPlatformUsers.Update(www.text);

				if(authPlatformUsers.isOK()) {
					// The list holds only users with an entry for the current Settings.AppID, so
					// it can be shorter than the list of ids sent.
					success(authPlatformUsers.platformUsers);
				} else {
					failed(authPlatformUsers.error.Code);
				}
			};
			networkClient.OnFail = (string error) => {
				failed(ErrorCode.NETWORK_ERROR);
			};
			networkClient.OnDisposed = () =>
			{
				Logger.Log ("[zero]Auth.cs# PlatformUidToAppUid(): Message= NETWORK TIMEOUT");
				failed(ErrorCode.NETWORK_ERROR);
			};

			networkClient.SetDebugMode (Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;

			networkClient.Request ();
		}

		/// <summary>
		/// This is the event-based replacement for PlatformUidToAppUid and uses the same cusers
		/// query.
		/// </summary>
		public static void getAppuidByPfid(PlatformID platformid, List<string> platformuid) {
			string pfuids = string.Empty;
			foreach(string id in platformuid) {
				pfuids += "&pfuids[]=";
				pfuids += id;
			}
			string url = String.Format("{0}/auth/cusers?pfid={1}{2}", ENV.getBaseURL(), (int)platformid, pfuids);
			
			NetworkClient networkClient = new NetworkClient(gallerexEventManager, url);
			Logger.Log (url);
			
			networkClient.OnDone = (WWW www) => {
				Logger.Log (www.text);
				authPlatformUsers.Update(www.text);
				
				if(authPlatformUsers.isOK()) {
					if (GallerexEventManager.getAppuidByPfidSuccessEvent != null)
					{
						// The subscriber receives the shared platformUsers list, which the next
						// cusers response replaces.
						GallerexEventManager.getAppuidByPfidSuccessEvent(authPlatformUsers.platformUsers);
					}
				} else {
					Logger.Log ("[zero]Auth.cs# getAppuidByPfid(): Message= " + authPlatformUsers.error.Message);
					if (GallerexEventManager.getAppuidByPfidErrorEvent != null)
					{
						GallerexEventManager.getAppuidByPfidErrorEvent(authPlatformUsers.error.InCode);
					}
				}
			};
			networkClient.OnFail = (string error) => {
				Logger.Log ("[zero]Auth.cs# getAppuidByPfid(): Message= " + error);
				if (GallerexEventManager.getAppuidByPfidErrorEvent != null)
				{
					GallerexEventManager.getAppuidByPfidErrorEvent(ErrorCode.CONNECTION_ERROR);
				}
			};
			networkClient.OnDisposed = () =>
			{
				Logger.Log ("[zero]Auth.cs# getAppuidByPfid(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
				if (GallerexEventManager.getAppuidByPfidErrorEvent != null)
				{
					GallerexEventManager.getAppuidByPfidErrorEvent(ErrorCode.TIMEOUT_ERROR);
				}
			};
			
			networkClient.SetDebugMode (Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;
			
			networkClient.Request ();
		}

		/// <summary>
		/// The lookup uses the full name of the GallerexEventManager type, so the scene object must
		/// be named exactly that, namespace included; if it is not, GameObject.Find returns null
		/// and the GetComponent call below throws.
		/// </summary>
		private static GameObject EventManager {
			get {
				return GameObject.Find (typeof(GallerexEventManager).ToString ());
			}
		}
		
		/// <summary>
		/// This value is passed to every NetworkClient the class creates.
		/// </summary>
		private static GallerexEventManager gallerexEventManager {
			get {
				return EventManager.GetComponent<GallerexEventManager> ();
			}
		}
	}
}
