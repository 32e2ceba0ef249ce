/*
 * Keeps the app's downloaded patch data in one storage folder and serves assets from it.
 * DownloadFile() or BackGroundDownloadFile() copies the patch list from ServerClient into
 * downloadFileList. Update then starts DownloadZip whenever that queue has entries and no file is
 * in progress. DownloadZip fetches each zip with WWW, extracts it through UnZipThreadMan and adds
 * the file name to SaveData.Data.patchFileList. Texture, Sprite, LoadAudio and LoadXML read files
 * from the folder that GetStoragePath resolves, and hidden texture targets can be queued for the
 * Load coroutine. IsLoading and Progress report on the shared counters and flags.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// AssetFileManager
/// </summary>
public class AssetFileManager : SingletonMonoBehaviour<AssetFileManager>
{
	/// <summary>
	/// AssetBundleの利用の有無
	/// </summary>
	public bool UseAssetBundle;				// UseAssetBundleを使うかどうか

	/// <summary>
	/// ファイル構成表
	/// </summary>
	public class FileInfo
	{
		/// <summary>
		/// Load applies an entry only when this equals "texture".
		/// </summary>
		public string type;				// ファイルタイプ（画像だったらtexture）
		/// <summary>
		/// Full bundle path, built as storage path + "/" + filename + "." + targetSuffix +
		/// ".unity3d".
		/// </summary>
		public string url;				// 読み込むファイルのパス
		public string name;				// 名前は本スクリプト直接利用
		/// <summary>
		/// Child path passed to transform.Find; when null, the UITexture is taken from
		/// replaceObject itself.
		/// </summary>
		public string replaceTag;		// 置き換えオブジェクトの参照タグ
		/// <summary>
		/// If this is null when Load dequeues the entry, the entry is skipped.
		/// </summary>
		public GameObject replaceObject;	// 置き換えるオブジェクト

		public FileInfo() { }
	}
	/// <summary>
	/// セッション時ローカルキャッシュ構成差分構成表
	/// </summary>
	[Serializable]
	public class DownFileInfo
	{
		public string url;			// ダウンロード元のURL
		/// <summary>
		/// Added to SaveData.Data.patchFileList after a successful extraction, unless it is already
		/// listed.
		/// </summary>
		public string name;			// 名前のみを直接利用
		public bool tutorialFlag;	// Tutorialデータフラグ

		public DownFileInfo() { }
	}

	[SerializeField, HideInInspector]
	public List<FileInfo> loadFileList = new List<FileInfo>();
	/// <summary>
	/// Consumed from the front by DownloadZip.
	/// </summary>
	public List<DownFileInfo> downloadFileList = new List<DownFileInfo>();

    [SerializeField]
    UnZipThreadManager UnZipThreadMan;

	[SerializeField, HideInInspector]
	public bool AssetBundleReady = false;			// ダウンロードなどの契機のロードスタート
	[SerializeField, HideInInspector]
	public int DownloadNum = 0;						// 処理すべき総数
	[SerializeField, HideInInspector]
	public int DownloadedNum = 0;					// 現在の進捗の状況
	/// <summary>
	/// A non-null value tells Update that Load is already running, so a second Load is not started.
	/// </summary>
	private FileInfo currentFile = null;			// 画像ロードの一時バッファ
	/// <summary>
	/// A non-null value tells Update that DownloadZip is already running.
	/// </summary>
	private DownFileInfo currentDownFile = null;	// ダウンロードの一時バッファ
	private WWW curWWW = null;						// ダウンロードの本体
	/// <summary>
	/// Set by CheckTimeout, and also used as a wait flag while the error popup is open; the popup's
	/// OK callback clears it.
	/// </summary>
	private bool curWWW_timeout = false;			// タイムアウト発生
	private bool zipExtract = false;				// 解凍中かどうか
	private float zipProgress = 0.0f;				// 現在の進捗割合の状況
	/// <summary>
	/// When set, the next Update deletes retryDownloadFile and queues the whole patch list again.
	/// </summary>
	private bool retryDownload = false;				// リトライ状況が発生している
	private string retryDownloadFile = null;		// リトライ対象のファイル名
	/// <summary>
	/// Set by the OK button of popup_file_error; the next Update clears it and sends the player to
	/// MpTitle.
	/// </summary>
	private bool fileIO_Error = false;				// ファイルのアクセス不良
	private bool backGroundDownload = false;		// バックグラウンドダウンロード中
	/// <summary>
	/// Measured from the last time progress rose, not from the start of the download.
	/// </summary>
	private readonly float Timeout = 10.0f;			// ダウンロードのタイムアウト秒数
	/// <summary>
	/// Set to "android" in Awake and inserted into every bundle file name.
	/// </summary>
	private string targetSuffix = null;				// Android/iOSの区分
	/// <summary>
	/// When false, Texture(GameObject, ...) always loads at once instead of queueing.
	/// </summary>
	private bool loadASync = true;					// 非同期ロードの有無

	/// <summary>
	/// パス構成
	/// </summary>
	public static string assetBundlePath
	{
		// These folder names begin with "/", so they are appended straight onto base directories.
		get { return "/dldata"; }
	}
	public static string tutorialPath
	{
		get { return "/Tutorial"; }
	}
	public static string oldAssetBundlePath
	{
		get { return "/AssetBundles"; }
	}
	// 一時ストレージ記録
	private static string _storagePath;

	/// <summary>
	/// 動的パス情報
	/// </summary>
	public static string GetStoragePath()
	{
		return GetStoragePath(assetBundlePath);
	}

	/// <summary>
	/// 配信データの纏まりとして扱うためにストレージ情報を加工
	/// </summary>
	public static string GetStoragePath(string dlPath)
	{
		// The path chosen by ApplicationPath is compared below with the same folder under
		// externalFilesDir.
		_storagePath = ApplicationPath.PersistentPathPreferInternal(dlPath);

		// すでにデータ領域が作成されているか判定処理
		string externalDir = ApplicationPath.externalFilesDir;
		DirectoryInfo dirEx = new DirectoryInfo(externalDir + "/" + dlPath);
		DirectoryInfo dirIn = new DirectoryInfo(_storagePath);
		// When the two locations differ and the external folder exists, only one folder is kept.
		// The external one wins if the internal one is missing, has fewer files, or was written
		// earlier. For example, internal 3 files and external 5 means the external folder is used
		// and the internal one is deleted. Otherwise the external folder is deleted.
		if (dirIn.FullName != dirEx.FullName && dirEx.Exists)
		{
			if (!dirIn.Exists)
			{
				_storagePath = dirEx.FullName;
			}
			else if (dirIn.GetFiles().Length < dirEx.GetFiles().Length || dirIn.LastWriteTime < dirEx.LastWriteTime)
			{
				_storagePath = dirEx.FullName;
				Directory.Delete(dirIn.FullName, true); // 事実上の削除
			}
			else
			{
				Directory.Delete(dirEx.FullName, true); // 事実上の削除
			}
		}

		return _storagePath;
	}

	void Awake()
	{
		// Keeps only the registered singleton instance, which survives scene loads.
		if (this != SingletonMonoBehaviour<AssetFileManager>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		targetSuffix = "android";
		// Set to true whatever was serialized, so AssetBundleReady starts false until a download
		// pass completes.
		UseAssetBundle = true;
		if (UseAssetBundle)
		{
			AssetBundleReady = false;
		}
		else
		{
			AssetBundleReady = true;
		}
	}
	
	void Start()
	{
		if (!UseAssetBundle) return;
		// Deleting either legacy folder makes the recorded patch list stale, so the list is
		// cleared and saved once.
		bool isDelete = false;

		// 旧AssetBundleを削除
		if (Directory.Exists(GetStoragePath(oldAssetBundlePath)))
		{
			Directory.Delete(GetStoragePath(oldAssetBundlePath), true);
			isDelete = true;
		}
		if (Directory.Exists(GetStoragePath(tutorialPath)))
		{
			Directory.Delete(GetStoragePath(tutorialPath), true);
			isDelete = true;
		}
		if (isDelete)
		{
			SaveData.Data.patchFileList.Clear();
			SaveData.Save();
		}
		
		// フォルダを作成 ＆ パッチデータをクリア
		if (!Directory.Exists(GetStoragePath(assetBundlePath)))
		{
			// A freshly created folder holds no patches, so the recorded list is emptied to match.
			Directory.CreateDirectory(GetStoragePath(assetBundlePath));
			SaveData.Data.patchFileList.Clear();
			SaveData.Save();
		}

		// タイトルに戻す処理の作成
		if (Application.loadedLevelName != "MpTitle" && Application.loadedLevelName != "MpDebugOption" && SaveData.Data.patchFileList.Count <= 0)
		{
			// If no patches are recorded, any scene other than MpTitle or MpDebugOption sends the
			// player back to MpTitle.
			Application.LoadLevel("MpTitle");
		}
	}

	/// <summary>
	/// データを削除する
	/// </summary>
	/// <description>
	/// 　設定画面で使用する想定
	/// </description>
	public void DeleteData()
	{
		// The folder is deleted under both the internal and the external base directory. The
		// resolved storage folder is then recreated empty, together with an empty patch list.
		string appDir = ApplicationPath.filesDir;
		if (!string.IsNullOrEmpty(appDir))
		{
			if (Directory.Exists(appDir + assetBundlePath))
			{
				Directory.Delete(appDir + assetBundlePath, true);
			}
		}

		string extDir = ApplicationPath.externalFilesDir;
		if (!string.IsNullOrEmpty(extDir))
		{
			if (Directory.Exists(extDir + assetBundlePath))
			{
				Directory.Delete(extDir + assetBundlePath, true);
			}
		}

		// Cleared first; GetStoragePath then computes it again.
		_storagePath = string.Empty;
		if (Directory.Exists(GetStoragePath()))
		{
			Directory.Delete(GetStoragePath(), true);	// フォルダごと削除
		}
		Directory.CreateDirectory(GetStoragePath());	// フォルダを作成
		SaveData.Data.patchFileList.Clear();			// パッチデータもクリア

		// 初期化
		SaveData.Save();
		UseAssetBundle = true;
		if (UseAssetBundle)
		{
			AssetBundleReady = false;
		}
		else
		{
			AssetBundleReady = true;
		}
	}

	/// <summary>
	/// 更新すべきか判定
	/// </summary>
	public bool NeedDownloadFile()
	{
		if (!UseAssetBundle) return false;
		// Gives the same result as CheckDownloadFile.
		return SingletonMonoBehaviour<ServerClient>.Instance.DownloadPatchFiles.Count > 0 ? true : false;
	}

	/// <summary>
	/// ダウンロード処理
	/// </summary>
	public bool DownloadFile()
	{
		if (!UseAssetBundle) return false;

		// ダウンロードするファイルがあるかチェック
		if (SingletonMonoBehaviour<ServerClient>.Instance.DownloadPatchFiles.Count > 0)
		{
			// 初期化
			zipExtract = false;
			zipProgress = 0.0f;
			// Resets every progress field before queueing. The actual transfer begins on the next
			// Update, when DownloadZip starts.
			retryDownload = false;
			retryDownloadFile = null;
			DownloadNum = 0;
			DownloadedNum = 0;
			backGroundDownload = false;
			downloadFileList.Clear();

			// Download 作成
			foreach (DownloadPatchFile hdr in SingletonMonoBehaviour<ServerClient>.Instance.DownloadPatchFiles)
			{
				string url = hdr.url;
				string name = hdr.name;
				// Each call to the private overload adds one DownFileInfo to downloadFileList.
				DownloadFile(url, name, hdr.tutorialFlag);
				DownloadNum++;
				DownloadNum++;	// 展開処理を踏むため1ダウンロードではない
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// 更新すべき事項判定
	/// </summary>
	public bool CheckDownloadFile()
	{
		if (!UseAssetBundle) return false;

		// ダウンロードするファイルがあるかチェック
		if (SingletonMonoBehaviour<ServerClient>.Instance.DownloadPatchFiles.Count > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// バックグラウンドダウンロード処理
	/// </summary>
	public bool BackGroundDownloadFile()
	{
		if (!UseAssetBundle) return false;

		// ダウンロードするファイルがあるかチェック
		if (SingletonMonoBehaviour<ServerClient>.Instance.BackGroundDownloadPatchFiles.Count > 0)
		{
			// 初期化
			zipExtract = false;
			zipProgress = 0.0f;
			retryDownload = false;
			retryDownloadFile = null;
			DownloadNum = 0;
			DownloadedNum = 0;
			// In background mode DownloadZip shows no error popup; it retries failed downloads
			// silently.
			backGroundDownload = true;
			downloadFileList.Clear();

			// Download 作成
			foreach (DownloadPatchFile hdr in SingletonMonoBehaviour<ServerClient>.Instance.BackGroundDownloadPatchFiles)
			{
				string url = hdr.url;
				string name = hdr.name;
				DownloadFile(url, name, hdr.tutorialFlag);
				DownloadNum++;
				DownloadNum++;	// 展開処理を踏むため1ダウンロードではない
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// パッチダウンロードファイルの準備
	/// </summary>
	private void DownloadFile(string url, string name, bool flag)
	{
		if (UseAssetBundle)
		{
			DownFileInfo info = new DownFileInfo();
			info.name = name;
			info.url = url;
			info.tutorialFlag = flag;

			downloadFileList.Add(info);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// リトライ処理
		if(retryDownload)
		{
			// Flags are cleared first so the retry runs only once.
			retryDownload = false;	// リトライ処理を避ける
			currentDownFile = null;	// 残る可能性もある

			// 壊れたファイルを削除
			if (retryDownloadFile != null)
			{
				try
				{
					// If the corrupt zip cannot be deleted, the error popup is shown and nothing
					// is queued again.
					File.Delete(retryDownloadFile);
				}
				catch (Exception)
				{
					popup_file_error();
					return;
				}
			}

			// 再ダウンロード
			DownloadFile();
		}

		// Starts the next download only when no other file is in progress.
		if (downloadFileList.Count > 0 && currentDownFile == null && !retryDownload)
		{
			StartCoroutine(DownloadZip());
		}
		if (currentFile == null && loadFileList.Count > 0)
		{
			StartCoroutine( Load() );
		}

		// Handled here so the scene change happens in the frame after the popup's OK is pressed.
		if (fileIO_Error)
		{
			fileIO_Error = false;
			SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = false;
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
		}
	}
	
	/// <summary>
	/// ロード中状況
	/// </summary>
	public bool IsLoading()
	{
		// Returns true while a retry is pending, an image load is queued or running, downloads are
		// queued, or the step counter is below its total.
		if (retryDownload)
		{
			return true;
		}
		if (loadFileList.Count > 0 || currentFile != null)
		{
			return true;
		}
		if (downloadFileList.Count > 0)
		{
			return true;
		}
		if (DownloadNum > 0 && DownloadedNum < DownloadNum)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// 進捗状況
	/// </summary>
	public float Progress()
	{
		// During extraction this returns UnZipThreadMan's progress, otherwise the current WWW's
		// progress; between files it returns 0.
		if (zipExtract)
		{
			return zipProgress;
		}
		if(curWWW == null)
		{
			return 0.0f;
		}
		return curWWW.progress;
	}

	/// <summary>
	/// 破損クライアントデータの抑制処理
	/// </summary>
	private int ZipFileTest(string zipPath)
	{
		// Returns the number of zip entries plus one, so a zip with 4 entries gives 5. If the file
		// cannot be opened or read, it is marked for retry and the exception is rethrown.
		int count = 1;

		// Zip解凍を試す
		FileStream fs = null;
		try
		{
			fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read);
		}
		catch (Exception)
		{
			if (fs != null)
			{
				fs.Close();
			}
			retryDownload = true;
			retryDownloadFile = zipPath;
			throw;
		}

		try
		{
			ZipInputStream zis = new ZipInputStream(fs);
			ZipEntry entry = null;
			while ((entry = zis.GetNextEntry()) != null)
			{
				count++;
			}
			fs.Close();
		}
		catch (Exception)
		{
			fs.Close();
			retryDownload = true;
			retryDownloadFile = zipPath;
			throw;
		}
		return count;
	}

	/// <summary>
	/// タイムアウト処理
	/// </summary>
	private IEnumerator CheckTimeout() {
		float progress = 0f;
		float startTime = Time.time;
		curWWW_timeout = false;	// 一応毎回初期化したい

		// Ends when the WWW finishes or when progress stalls for Timeout seconds. For example,
		// progress that stops rising at t=3 times out at t=13.
		while (!curWWW_timeout && !curWWW.isDone)
		{
			if (Timeout > 0.0f && (Time.time - startTime) >= Timeout)	// (Timeout == 0) の場合はタイムアウト判定をとらない
			{
				curWWW_timeout = true;
				break;
			}

			// Any rise in progress restarts the timer, so a slow download that keeps moving is
			// never cut off.
			if (progress < curWWW.progress)
			{
				startTime = Time.time;
				progress = curWWW.progress;
			}
			yield return null;
		}

		yield return null;
	}

	/// <summary> client data error popup </summary>
	private void popup_file_error()
	{
		// Shows a one-button popup whose OK sets fileIO_Error. The download state is cleared at
		// once so no further file is started.
		GameObject popup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), Resources.Load("menu/menu_common/common_popup_1btn_small") as GameObject);
		MenuUtil.SetLayer(popup, gameObject.layer);
		ButtonObject btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		btn.LockEnable = false;
		btn.callBack = delegate(int idx, int param)
		{
			fileIO_Error = true;
		};
		MenuUtil.LabelText(popup, "pos/title_txt", string.Empty, false);
		MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "af_error_io"), false);
		currentDownFile = null;
		retryDownload = false;
		downloadFileList.Clear();
	}

	/// <summary>
	/// クライアントデータダウンロード
	/// </summary>
	private IEnumerator DownloadZip()
	{
		while(downloadFileList.Count > 0)
		{
			// 今回除いて削除
			currentDownFile = downloadFileList[0];
			downloadFileList.Remove(currentDownFile);
			if (currentDownFile == null) continue;

			string outFolder = GetStoragePath();
			// ダウンロードスタート
			curWWW = new WWW(currentDownFile.url);

			// Repeats until the download succeeds. After an error a new WWW for the same URL is
			// created and awaited again.
			while (curWWW != null)
			{
				// タイムアウト判定開始
				yield return StartCoroutine(CheckTimeout());
				bool bError = !string.IsNullOrEmpty(curWWW.error);
				if (curWWW_timeout || bError)	// 正常なアクセス以外ではタイムアウト判定が問題になる状況なので条件判定する
				{
					if (backGroundDownload)
					{
						// In background mode the flag is cleared and the loop simply carries on.
						curWWW_timeout = false;
					}
					else // ダウンロード表示時のみ遮蔽する
					{
						// ダウンロードエラーポップアップ表示
						GameObject popup_error = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), Resources.Load("menu/menu_common/common_popup_1btn_small") as GameObject);
						MenuUtil.SetLayer(popup_error, gameObject.layer);
						ButtonObject btn = popup_error.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
						btn.LockEnable = false;
						btn.callBack = delegate (int idx, int param)
						{
							curWWW_timeout = false;
						};
						MenuUtil.LabelText(popup_error, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_tt"), false);
						MenuUtil.LabelText(popup_error, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_c"), false);
						MenuUtil.LabelText(popup_error, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_r"), false);
						while (true)
						{
							curWWW_timeout = true;
							// ボタンが押されるまで待機
							while (!curWWW.isDone && !bError || bError)
							{
								if (curWWW_timeout == false)
								{
									break;
								}
								yield return new WaitForEndOfFrame();
							}

							MenuUtil.SetBool(popup_error, null, "switch", false);
							MenuUtil.DestroyObject(popup_error, 10);
							// 忙しく無い場合は無条件でループを解除
							break;
						}
					}
				}
				// ダウンロードが終了していたら中断
				if (curWWW.isDone && !bError)
				{
					break;
				}
				if (bError)
				{
					// エラーになった場合は再ダウンロード
					curWWW.Dispose();
					curWWW = null;
					curWWW = new WWW(currentDownFile.url);
				}
			}
			// First of the two steps counted for this file.
			DownloadedNum++;
			if (!string.IsNullOrEmpty(curWWW.error))
			{
				popup_file_error();
				yield break;
			}

			// ダウンロードしたファイルの解凍
			zipExtract = true;
			zipProgress = 0.0f;

			bool isError = false;
			// The callback clears zipExtract and records any failure; the loop below copies
			// UnZipThreadMan.Progress into zipProgress every frame until then.
			UnZipThreadMan.Initialize(curWWW.bytes, outFolder, (bool bError) =>
			{
				zipExtract = false;
				isError = bError;
			});
			while (zipExtract)
            {
                zipProgress = UnZipThreadMan.Progress;
                yield return null;
            }

			if (isError)
			{
				popup_file_error();
				// Exiting here skips the cleanup at the end, so AssetBundleReady keeps its current
				// value.
				yield break;
			}

			// すでに登録されているものは処理しない
			if (!SaveData.Data.patchFileList.Contains(currentDownFile.name))
			{
				SaveData.Data.patchFileList.Add(currentDownFile.name);
				SaveData.Save();
			}
			// Second step for this file.
			DownloadedNum++;

			// 後始末
			curWWW.Dispose();
			curWWW = null;
		}

		// 全部終わったので、クリーンアップ
		AssetBundleReady = true;	// 動的ロードスタートの合図
		retryDownload = false;
		DownloadedNum = 0;
		DownloadNum = 0;
		currentDownFile = null;
        UnZipThreadMan.Clear();
		backGroundDownload = false;
	}


	/// <summary>
	/// 安容量的な外部画像読み込み処理
	/// </summary>
	private IEnumerator Load()
	{
		while (loadFileList.Count > 0)
		{
			currentFile = loadFileList[0];
			loadFileList.Remove(currentFile);
			if (currentFile.replaceObject == null) continue;

			// ファイルの生データを取りだす
			yield return new WaitForEndOfFrame();
			AssetBundle bundle = AssetBundle.LoadFromFile(currentFile.url);

			// テクスチャの読み込み
			if (currentFile.type == "texture")
			{
				Texture texture = (Texture)bundle.LoadAsset(currentFile.name);
				// Unload(false) releases the bundle while keeping the texture that was already
				// loaded.
				bundle.Unload(false);

				// オブジェクトに置き換え
				if(currentFile.replaceObject != null)
				{
					UITexture tex = null;
					if (currentFile.replaceTag != null)
					{
						Transform child = currentFile.replaceObject.transform.Find(currentFile.replaceTag);
						if (child != null)
						{
							tex = child.GetComponent<UITexture>();
						}
					}
					else
					{
						tex = currentFile.replaceObject.GetComponent<UITexture>();
					}

					if (tex != null)
					{
						tex.mainTexture = texture;
					}
				}
			}
			currentFile = null;
		}
		currentFile = null;
	}

	/// <summary>
	/// ローカルに保存したスプライトを読み込む
	/// </summary>
	public Sprite Sprite( string filename, string rcPath = null, string ext = ".png")
	{
		if (UseAssetBundle)
		{
			// For filename "icon" this is "<storage>/icon.android.unity3d", and the asset inside
			// must also be named "icon".
			string path = GetStoragePath() + "/" + filename + "." + targetSuffix + ".unity3d" ;
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			if (bundle == null) return null;
			Sprite retval = (Sprite)bundle.LoadAsset(filename);
			bundle.Unload(false);
			return retval;
		}
		return null;
	}

	/// <summary>
	/// AssetBundle のテクスチャ呼び出し処理
	/// </summary>
	public Texture Texture(string filename, string rcPath = null, string ext = ".png")
	{
		if (UseAssetBundle)
		{
			string path = GetStoragePath() + "/" + filename + "." + targetSuffix + ".unity3d";
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			if (bundle == null) return null;
			Texture retval = (Texture)bundle.LoadAsset(filename);
			bundle.Unload(false);
			return retval;
		}
		return null;
	}

	/// <summary>
	/// 非同期ロードの設定
	/// </summary>
	public void ASync(bool async)
	{
		loadASync = async;
	}

	/// <summary>
	/// AssetBundle のテクスチャを指定オブジェクトに設定する
	/// </summary>
	public void Texture(GameObject obj, string tag, string filename, string rcPath = null)
	{
		if(UseAssetBundle)
		{
			// オブジェクトが非表示の場合は後で動的ロードするように動作を変更する
			if (!MenuUtil.Show(obj) && loadFileList.Count > 0 && loadASync)
			{
				FileInfo info = new FileInfo();
				info.name = filename;
				info.type = "texture";
				info.url = GetStoragePath() + "/" + filename + "." + targetSuffix + ".unity3d";
				info.replaceObject = obj;
				info.replaceTag = tag;

				loadFileList.Add(info);
			}
			else
			{
				string path = GetStoragePath() + "/" + filename + "." + targetSuffix + ".unity3d";
				AssetBundle bundle = AssetBundle.LoadFromFile(path);
				// If the bundle cannot be opened, the target's texture is left unchanged.
				if (bundle == null)
				{
					return;
				}

				Texture texture = (Texture)bundle.LoadAsset(filename);
				bundle.Unload(false);

				// オブジェクトに置き換え
				if (obj != null)
				{
					UITexture tex = null;
					if (tag != null)
					{
						Transform find = obj.transform.Find(tag);
						if (find != null)
						{
							tex = find.GetComponent<UITexture>();
						}
					}
					else
					{
						tex = obj.GetComponent<UITexture>();
					}

					if (tex != null)
					{
						tex.mainTexture = texture;
					}
				}
			}
		}
	}

	/// <summary>
	/// AssetBundle のオーディオ読み込み処理
	/// </summary>
	public AudioClip LoadAudio(string filename, string path, string ext)
	{
		if (UseAssetBundle)
		{
			// Uses the same bundle naming as Texture and Sprite.
			string path2 = GetStoragePath() + "/" + filename + "." + targetSuffix + ".unity3d";
			AssetBundle bundle = AssetBundle.LoadFromFile(path2);
			if (bundle == null) return null;
			AudioClip clip = (AudioClip)bundle.LoadAsset(filename);
			bundle.Unload(false);

			return clip;
		}
		else
		{
			return null;
		}
	}

	public string LoadXML(string filename, string path = null)
	{
		if (UseAssetBundle)
		{
		    // Reads "<storage>/xml_<filename>.dat" and passes the text through DCrypt.Decrypt;
		    // File.ReadAllText throws if the file is missing.
		    string datapath = GetStoragePath() + "/xml_" + filename + ".dat";
            string content = File.ReadAllText(datapath);

			// 復号化
			content = DCrypt.Decrypt(content);
			return content;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// 内部ストレージのパスに設定
	/// </summary>
	public void UseInternal()
	{
		string dir = ApplicationPath.filesDir;
		// If filesDir is empty, persistentDataPath is used instead.
		if (string.IsNullOrEmpty(dir))
		{
			dir = ApplicationPath.persistentDataPath;
		}

		_storagePath = dir + assetBundlePath;
		CheckStoragePath(_storagePath);
	}

	/// <summary>
	/// 外部ストレージのパスに設定
	/// </summary>
	public void UseExternal()
	{
		string dir = ApplicationPath.externalFilesDir;
		// Also falls back to persistentDataPath when the external directory does not exist.
		if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
		{
			dir = ApplicationPath.persistentDataPath;
		}

		_storagePath = dir + assetBundlePath;
		CheckStoragePath(_storagePath);
	}

	/// <summary>
	/// ストレージのパス確認
	/// </summary>
	private void CheckStoragePath(string path)
	{
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		// An empty folder holds no patches, so the recorded list is cleared and saved to match.
		if (Directory.GetFiles(path).Length == 0)
		{
			SaveData.Data.patchFileList.Clear();
			SaveData.Save();
		}
	}
}
