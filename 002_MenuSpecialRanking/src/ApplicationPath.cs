/*
 * Resolves app storage directories. The four Android directory properties share one lazy lookup:
 * it asks the current activity for its files, cache, external files and external cache
 * directories, and keeps their canonical paths in static fields. The other properties read Unity's
 * Application paths on each call. PersistentPathPreferInternal chooses between the internal files
 * directory and Application.persistentDataPath by which one already holds the given path.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// ネイティブコード 内部／外部パス自動判別クラス
/// 
/// 下記の環境by Android 4.4(KitKat)以降。
/// ・/data/data/[パッケージ名]/files
/// ・/mnt/sdcard/Android/data/[パッケージ名]/files
/// ・/data/data/[パッケージ名]/cache
/// ・/mnt/sdcard/Android/data/[パッケージ名]/cache
/// </summary>
public static class ApplicationPath
{
	//--------------------------------
	// フィールド
	//--------------------------------
	static string _filesDir;
	static string _cacheDir;
	static string _externalFilesDir;
	static string _externalCacheDir;
	
	/// <summary>
	/// Set at the start of cache(), so the activity is queried at most once per process. If a call
	/// throws partway, the fields not yet filled stay null and the lookup is not retried.
	/// </summary>
	static bool _cached = false;
	//--------------------------------
	// プロパティ
	//--------------------------------
		
	/// <summary>
	/// filesDirプロパティ
	/// </summary>
	public static string filesDir {
		get {
			// Every Android directory getter calls cache() first, so whichever one is read first
			// fills all four fields.
			cache();
			return _filesDir;
		}
	}

	/// <summary>
	/// cacheDirプロパティ
	/// </summary>
	public static string cacheDir {
		get {
			cache();
			return _cacheDir;
		}
	}

	/// <summary>
	/// externalFilesDirプロパティ
	/// </summary>
	public static string externalFilesDir {
		get {
			cache();
			return _externalFilesDir;
		}
	}

	/// <summary>
	/// externalCacheDirプロパティ
	/// </summary>
	public static string externalCacheDir {
		get {
			cache();
			return _externalCacheDir;
		}
	}
	
	/// <summary>
	/// dataPathプロパティ
	/// </summary>
	public static string dataPath {
		get {
			return Application.dataPath;
		}
	}
	
	/// <summary>
	/// persistentDataPathプロパティ
	/// </summary>
	public static string persistentDataPath {
		get {
			return Application.persistentDataPath;
		}
	}
	
	/// <summary>
	/// temporaryCachePathプロパティ
	/// </summary>
	public static string temporaryCachePath {
		get {
			return Application.temporaryCachePath;
		}
	}
	
	/// <summary>
	/// streamingAssetsPathプロパティ
	/// </summary>
	public static string streamingAssetsPath {
		get {
			return Application.streamingAssetsPath;
		}
	}
	
	/// <summary>
	/// path を利用して persistent系パスを作る
	/// 
	/// PersistentPathPreferInternalを利用してファイルやディレクトリの存在を確認して、
	/// ファイルやディレクトリが存在する場合は内部のパスを、
	/// 存在しない場合は Application.persistentDataPath + path を返します。
	/// </summary>
	/// <param name="path">Path.</param>
	public static string PersistentPathPreferInternal (string path) {
		// path is appended as-is with no separator inserted, so it needs its own leading '/'.
		if (string.IsNullOrEmpty(filesDir)) {
			// /data/data....ってパスが取得できないため、
			// 従来通りの振る舞いをさせる
			return Application.persistentDataPath + path;
		}

		// まずインターナルのパスをつくっておく
		string inPath = filesDir + path;
		
		// 使用するパスをインターナルの方にする
		string usePath = inPath;
		
		// インターナル側にパスはあるかな？
		if (File.Exists(inPath) == false && Directory.Exists(inPath) == false) {
			// なければエクスターナルのパス
			string exPath = Application.persistentDataPath + path;
			
			// エクスターナル側にパスはあるかな？
			if (File.Exists(exPath) == true || Directory.Exists(exPath) == true) {
				// あるのならエクスターナルにする
				usePath = exPath;
			} else {
				// ないならどっちも使われないため、 inPathにする（inPathが使われる）
			}
		}
		
		// Example with path "/save.dat": if filesDir + "/save.dat" exists, it is returned.
		// Otherwise, if persistentDataPath + "/save.dat" exists, that path is returned. If neither
		// exists, the internal path is returned, so new files go internal.
		return usePath;
	}

	/// <summary>
	/// Each Java object is disposed by its using block once its path string has been read.
	/// </summary>
	static void cache () {
		if (_cached == true) {
			return;
		}

		_cached = true;
		using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				// android.content.Context#getFilesDir()
				// "/data/data/パッケージ名/files"を取得
				using (var filesDir = activity.Call<AndroidJavaObject>("getFilesDir")) {
					// getCanonicalPath resolves links and relative parts, so the stored string is
					// an absolute, normalized path.
					_filesDir = filesDir.Call<string>("getCanonicalPath");
				}

				// android.content.Context#getCacheDir()
				// "/data/data/パッケージ名/cache"を取得
				using (var cacheDir = activity.Call<AndroidJavaObject>("getCacheDir")) {
					_cacheDir = cacheDir.Call<string>("getCanonicalPath");
				}

				// android.content.Context#getExternalFilesDir()
				// "/mnt/sdcard/Android/data/パッケージ名/files"を取得
				using (var externalFilesDir = activity.Call<AndroidJavaObject>("getExternalFilesDir", null)) {
					// The external directories can come back null, for example when shared storage
					// is not mounted. In that case the field stays null, and readers of
					// externalFilesDir or externalCacheDir must handle null.
					_externalFilesDir = externalFilesDir != null ? externalFilesDir.Call<string>("getCanonicalPath") : null;
				}

				// android.content.Context#getExternalCacheDir()
				// "/mnt/sdcard/Android/data/パッケージ名/cache"を取得
				using (var externalCacheDir = activity.Call<AndroidJavaObject>("getExternalCacheDir")) {
					_externalCacheDir = externalCacheDir != null ? externalCacheDir.Call<string>("getCanonicalPath") : null;
				}
			}
		}
	}
}
