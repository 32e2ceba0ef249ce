/*
 * Request copies the form into a NetworkClient on the event manager host, using the configured
 * timeout and debug flag. It maps every outcome to ok or failed: a reply that isOK accepts
 * delivers its data dictionary, and a server-reported error passes its InCode. A transport error
 * becomes CONNECTION_ERROR with its text dropped, and a timeout becomes TIMEOUT_ERROR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gallerex.GALLANO;

namespace Gallerex.Impl
{
	// A reply of the currency and version APIs, and the request that fetches it: exactly one of ok or failed follows.
	internal class ApiResponse : BaseDTO
	{
		internal IDictionary Data { get { return deserializedData; } }

		internal static void Request(string url, Dictionary<string, string> form, Action<IDictionary> ok, Action<long> failed)
		{
			NetworkClient networkClient = new NetworkClient(GallerexEventManager.Create(), url);
			if (form != null) {
				foreach (KeyValuePair<string, string> field in form) {
					networkClient.AddData(field.Key, field.Value);
				}
			}
			networkClient.OnDone = (www) => {
				ApiResponse response = new ApiResponse();
				response.Update(www.text);
				if (response.isOK()) {
					ok(response.Data);
				} else {
					failed(response.error.InCode);
				}
			};
			networkClient.OnFail = (error) => failed(ErrorCode.CONNECTION_ERROR);
			networkClient.OnDisposed = () => failed(ErrorCode.TIMEOUT_ERROR);
			networkClient.SetDebugMode(Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;
			networkClient.Request();
		}
	}
}
