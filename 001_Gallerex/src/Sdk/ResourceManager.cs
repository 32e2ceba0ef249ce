/*
 * Bundles and assets share one state map keyed by name, so a bundle name and an asset key must
 * differ. LoadAssetBundleData loads a bundle file asynchronously and records END or ERROR.
 * LoadData waits while that bundle is loading, then takes the asset out of it and caches it for
 * GetObject. The release methods drop names back to NONE so they can be loaded again.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Gallerex.Sdk.Manager
{
	// Loads asset bundles from ASSETBUNDLE_SAVE_PATH and the assets in them; every load ends in END or ERROR and calls its callback.
	public class ResourceManager : MonoBehaviour
	{
		public enum LoadState
		{
			NONE,
			START,
			END,
			ERROR,
		}

		public delegate void CallbackLoadEndEvent();

		public string ASSETBUNDLE_EXTENSION;
		public string ASSETBUNDLE_SAVE_PATH;

		private Dictionary<string, LoadState> states = new Dictionary<string, LoadState>();
		private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
		private Dictionary<string, Object> objects = new Dictionary<string, Object>();

		private string BundlePath(string bundleName)
		{
			// Example: save path "/data", name "ui" and extension ".ab" give "/data/ui.ab".
			return Path.Combine(ASSETBUNDLE_SAVE_PATH, bundleName + ASSETBUNDLE_EXTENSION);
		}

		public LoadState GetLoadState(string name)
		{
			LoadState state;
			// An unknown name reads as NONE.
			return states.TryGetValue(name, out state) ? state : LoadState.NONE;
		}

		public bool ExistsAssetBundleData(string bundleName)
		{
			return File.Exists(BundlePath(bundleName));
		}

		public void LoadAssetBundleData(string url, string bundleName, int priority)
		{
			// Repeat calls for a bundle that is loading, loaded or failed do nothing, so a failed
			// bundle stays ERROR until it is released.
			if (GetLoadState(bundleName) == LoadState.NONE) {
				states[bundleName] = LoadState.START;
				StartCoroutine(LoadBundle(bundleName));
			}
		}

		private IEnumerator LoadBundle(string bundleName)
		{
			AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(BundlePath(bundleName));
			yield return request;
			// A failed load stores null, which LoadAsset and ReleaseAssetBundle both check for.
			bundles[bundleName] = request.assetBundle;
			states[bundleName] = request.assetBundle != null ? LoadState.END : LoadState.ERROR;
		}

		public void LoadData(string url, string key, string bundleName, object option, int priority, CallbackLoadEndEvent callback = null)
		{
			if (GetLoadState(key) == LoadState.NONE) {
				states[key] = LoadState.START;
			}
			// The coroutine starts even when the key already has a state; in that case it only
			// runs the callback.
			StartCoroutine(LoadAsset(key, bundleName, callback));
		}

		private IEnumerator LoadAsset(string key, string bundleName, CallbackLoadEndEvent callback)
		{
			// Only START waits. A bundle never requested reads as NONE, so the asset load goes
			// ahead at once, finds no bundle and ends in ERROR.
			while (GetLoadState(bundleName) == LoadState.START) {
				yield return null;
			}
			if (GetLoadState(key) == LoadState.START) {
				AssetBundle bundle;
				Object asset = bundles.TryGetValue(bundleName, out bundle) && bundle != null ? bundle.LoadAsset(key) : null;
				if (asset != null) {
					objects[key] = asset;
				}
				states[key] = asset != null ? LoadState.END : LoadState.ERROR;
			}
			if (callback != null) {
				callback();
			}
		}

		public T GetObject<T>(string key) where T : Object
		{
			Object asset;
			// A cached asset of another type gives null.
			return objects.TryGetValue(key, out asset) ? asset as T : null;
		}

		public void ReleaseAssetBundle(string bundleName)
		{
			AssetBundle bundle;
			if (bundles.TryGetValue(bundleName, out bundle) && bundle != null) {
				// Unload(false) leaves assets already taken from the bundle usable.
				bundle.Unload(false);
			}
			bundles.Remove(bundleName);
			states.Remove(bundleName);
		}

		public void ReleaseAllAssetBundle()
		{
			// The keys are copied first because ReleaseAssetBundle removes entries from bundles.
			foreach (string bundleName in new List<string>(bundles.Keys)) {
				ReleaseAssetBundle(bundleName);
			}
		}

		public void ReleaseAll()
		{
			// Only cached assets lose their state here, so keys that ended in ERROR keep it.
			foreach (string key in objects.Keys) {
				states.Remove(key);
			}
			objects.Clear();
		}

		public void Release(string key)
		{
			objects.Remove(key);
			states.Remove(key);
		}
	}
}
