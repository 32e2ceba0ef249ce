/*
 * Loads platform-suffixed asset bundles and the sprites, textures, audio clips and encrypted XML
 * text inside them, mostly through the SDK's ResourceManager singleton. Awake gives that manager
 * the bundle extension and the storage directory picked by GetStoragePath, so it must run before
 * any load request. Sprite and texture loads are asynchronous: Load requests the bundle if the
 * file is not yet known, then requests the object with completion handlers that free the bundle
 * and can push the texture into a UITexture. Audio and XML bypass the manager and read files
 * directly from the same storage directory.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Gallerex.Sdk;
using Gallerex.Sdk.Manager;
using Gallerex.Sdk.Util;
using UnityEngine;

public class GameResourceManager : UnitySingleton<GameResourceManager>
{
    private const string SPRITE_EXT = ".png";
    private const string ASSETBUNDLE_EXTENSION = ".unity3d";
    public const string ASSETBUNDLE_PATH = "/dldata";

    /// <summary>
    /// Recomputed on every GetStoragePath call, and that call can delete a directory, so repeated
    /// calls have side effects.
    /// </summary>
    private static string storagePath;
    private ResourceManager resourceManager;
    /// <summary>
    /// Appended to every bundle name, e.g. "title" becomes bundle "title_android", while object
    /// keys passed to the manager stay unsuffixed.
    /// </summary>
    private string targetSuffix = "_android";

    private void Awake()
    {
        resourceManager = UnitySingleton<ResourceManager>.Instance;
        //assetBundle拡張子
        resourceManager.ASSETBUNDLE_EXTENSION = ASSETBUNDLE_EXTENSION;
        //assetBundle保存パス
        resourceManager.ASSETBUNDLE_SAVE_PATH = GetStoragePath();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 記憶領域のパスを返す
    /// </summary>
    /// <returns></returns>
    public static string GetStoragePath()
    {
        // Starts from the internal persistent dldata path; the checks below may switch to the
        // external files copy instead.
        storagePath = ApplicationPath.PersistentPathPreferInternal(ASSETBUNDLE_PATH);

        var dirDldata = ApplicationPath.externalFilesDir;
        var DlDataDir = new DirectoryInfo(dirDldata + "//dldata");
        var cacheDir = new DirectoryInfo(storagePath);

        // Runs only when the external dldata directory exists and is a different directory;
        // otherwise the internal path is returned unchanged.
        if (DlDataDir.FullName != cacheDir.FullName && DlDataDir.Exists)
        {
            if (!cacheDir.Exists)
            {
                storagePath = DlDataDir.FullName;
            }
            else if (cacheDir.GetFiles().Length < DlDataDir.GetFiles().Length || cacheDir.LastWriteTime < DlDataDir.LastWriteTime)
            {
                // External wins when the internal copy has fewer top-level files or an older write
                // time, e.g. 3 files versus 5. The internal copy is then deleted recursively, so
                // only one directory remains.
                storagePath = DlDataDir.FullName;

                Directory.Delete(cacheDir.FullName, true);
            }
            else
            {
                // Otherwise the internal copy is kept and the external one is deleted recursively.
                Directory.Delete(DlDataDir.FullName, true);
            }
        }

        return storagePath;
    }

    /// <summary>
    /// 指定したファイルを非同期でロードする
    /// </summary>
    /// <param name="fileName">ファイル名</param>
    /// <param name="loadEndEvent">ロード完了時に実行するイベント</param>
    /// <param name="priority">優先度</param>
    private void Load(string fileName, ResourceManager.CallbackLoadEndEvent loadEndEvent = null, int priority = 0)
    {
        // The bundle request is issued only while the manager reports NONE for this file; later
        // calls go straight to LoadData.
        if (resourceManager.GetLoadState(fileName) == ResourceManager.LoadState.NONE)
        {
            resourceManager.LoadAssetBundleData(String.Empty, fileName + targetSuffix, 0);
        }

        // The object key is the bare name and the bundle name carries the suffix, e.g. "bg" is
        // read from "bg_android"; loadEndEvent is forwarded as given.
        resourceManager.LoadData (String.Empty, fileName, fileName + targetSuffix, null, priority, loadEndEvent);
    }

    /// <summary>
    /// オブジェクトを取得する
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fileName">ファイル名</param>
    /// <returns></returns>
    private T Get<T>(string fileName) where T : UnityEngine.Object
    {
        return resourceManager.GetObject<T>(fileName);
    }

    /// <summary>
    /// 指定したAssetBundleファイルが存在するかどうかを返す
    /// </summary>
    /// <param name="assetBundleName">ファイル名</param>
    /// <returns></returns>
    public bool ExistsDataFile(string assetBundleName)
    {
        return resourceManager.ExistsAssetBundleData (assetBundleName + targetSuffix);
    }

    /// <summary>
    /// 読み込みが完了しているかどうか
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public bool IsLoaded(string fileName)
    {
        // END and ERROR both count as loaded, so true means the request finished, not that it
        // succeeded.
        switch (resourceManager.GetLoadState(fileName))
        {
            case ResourceManager.LoadState.END:
            case ResourceManager.LoadState.ERROR:
                return true;
        }

        return false;
    }
    
    //読み込み中かどうか
    public bool IsLoading(string fileName)
    {
        var state = resourceManager.GetLoadState(fileName);
        // Only START counts as in progress; any other state gives false.
        if (state == ResourceManager.LoadState.START)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 全てのリソースを解放する
    /// </summary>
    public void ReleaseAll()
    {
        // Bundles are released first, then the manager's remaining resources.
        resourceManager.ReleaseAllAssetBundle();
        resourceManager.ReleaseAll();
    }

    /// <summary>
    /// 指定したファイルのリソースを解放する
    /// </summary>
    /// <param name="fileName"></param>
    public void Release(string fileName)
    {
        resourceManager.Release(fileName);
    }

    /// <summary>
    /// 指定したファイルを非同期でロードする
    /// </summary>
    /// <param name="fileName">ファイル名</param>
    /// <param name="loadEndEvent">ロード完了時に実行するイベント</param>
    public void LoadSprite(string fileName, ResourceManager.CallbackLoadEndEvent loadEndEvent = null)
    {
        if (resourceManager.GetLoadState(fileName) == ResourceManager.LoadState.NONE)
        {
            // The bundle release is added only when the bare name's state is NONE, and it runs
            // after any handler the caller passed.
            loadEndEvent += () => resourceManager.ReleaseAssetBundle(fileName + SPRITE_EXT + targetSuffix);
        }
        // Loads under the name with .png appended, e.g. "icon" becomes object "icon.png" in bundle
        // "icon.png_android"; Sprite must be given the same bare name.
        Load(fileName + SPRITE_EXT, loadEndEvent);
    }

    /// <summary>
    /// スプライトファイルのイメージを取得する
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public Sprite Sprite(string fileName)
    {
        return resourceManager.GetObject<Sprite>(fileName + SPRITE_EXT);
    }

    /// <summary>
    /// 指定したファイルを非同期でロードする
    /// </summary>
    /// <param name="fileName">ファイル名</param>
    /// <param name="loadEndEvent">ロード完了時に実行するイベント</param>
    public void LoadTexture(string fileName, ResourceManager.CallbackLoadEndEvent loadEndEvent = null)
    {
        if (resourceManager.GetLoadState(fileName) == ResourceManager.LoadState.NONE)
        {
            // Frees the bundle once the texture has loaded; this is attached only when the file's
            // state is NONE.
            loadEndEvent += () => resourceManager.ReleaseAssetBundle(fileName + targetSuffix);
        }
        Load(fileName, loadEndEvent);
    }

    /// <summary>
    /// テクスチャファイルのイメージを取得する
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public Texture Texture(string fileName)
    {
        return resourceManager.GetObject<Texture>(fileName);
    }

    /// <summary>
    /// 指定したファイルを非同期でロードし、指定したゲームオブジェクトにセットする
    /// </summary>
    /// <param name="obj">対象のゲームオブジェクト</param>
    /// <param name="tag">対象となる子ゲームオブジェクト</param>
    /// <param name="fileName">ファイル名</param>
    /// <param name="loadEndEvent">ロード完了時に実行するイベント</param>
    public void LoadTexture(GameObject obj, string tag, string fileName, ResourceManager.CallbackLoadEndEvent loadEndEvent = null)
    {
        if (resourceManager.GetLoadState(fileName) == ResourceManager.LoadState.NONE)
        {
            // On a first request (state NONE) this handler frees the bundle and sets the texture.
            // Together with the handler below, the texture is then assigned twice; later requests
            // assign it once.
            loadEndEvent += () =>
            {
                resourceManager.ReleaseAssetBundle(fileName + targetSuffix);
                Texture(obj, tag, fileName);
            };
        }
        loadEndEvent += () => Texture(obj, tag, fileName);
        Load(fileName, loadEndEvent);
    }

    /// <summary>
    /// 指定したファイルを指定したゲームオブジェクトにセットする
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="tag"></param>
    /// <param name="fileName"></param>
    public void Texture(GameObject obj, string tag, string fileName)
    {
        // Does nothing when obj is null, the child is not found, or no UITexture is present.
        if (obj != null) {
            UITexture tex = null;
            // A non-null tag is used as a child path for Transform.Find, not as a Unity tag; a
            // null tag targets obj's own UITexture.
            if (tag != null) {
                // タグで指定したオブジェクトへセットする
                Transform childObj = obj.transform.Find (tag);
                if (childObj != null) {
                    tex = childObj.GetComponent<UITexture> ();
                }
            } else {
                // オブジェクト自身のuitextureにセットする
                tex = obj.GetComponent<UITexture> ();
            }

            if (tex != null) {
                tex.mainTexture = resourceManager.GetObject<Texture>(fileName);
            }
        }
    }

    /// <summary>
    /// 指定したファイルを同期でロードする
    /// </summary>
    /// <param name="fileName">ファイル名</param>
    public AudioClip LoadAudio(string fileName)
    {
        // Runs synchronously. The path is storage + "/" + lowercased name + "_android.unity3d",
        // e.g. "BGM_Title" opens "bgm_title_android.unity3d" but looks up asset "BGM_Title".
        // Returns null when the bundle cannot be opened.
        AudioClip clip = null;

        // ファイルを読み込む
        string fullpath = GetStoragePath() + "/" + fileName.ToLower() + targetSuffix + ASSETBUNDLE_EXTENSION;

        var ab = AssetBundle.LoadFromFile(fullpath);
        if (ab == null)
        {
            // 読み込み失敗
        }
        else
        {
            // オーディオファイル取得
            clip = ab.LoadAsset(fileName) as AudioClip;

            // Unload(false) releases the bundle while leaving the already loaded clip usable.
            ab.Unload(false);
        }

        return clip;
    }

    /// <summary>
    /// 指定したファイルを非同期でロードする
    /// </summary>
    /// <param name="fileName">ファイル名</param>
    public IEnumerator LoadAudioAsync(string fileName, CallbackLoadAudioEndEvent loadEndEvent)
    {
        // ファイルを読み込む
        string fullpath = GetStoragePath() + "/" + fileName.ToLower() + targetSuffix + ASSETBUNDLE_EXTENSION;

        // Must be run with StartCoroutine. Uses the same path rule as LoadAudio and waits for the
        // bundle without blocking.
        var resultAB = AssetBundle.LoadFromFileAsync(fullpath);
        yield return new WaitUntil(() => resultAB.isDone);

        //読み込み完了
        if (resultAB.assetBundle == null)
        {
            Debug.LogError("LoadAudioAsync : not found assetbundle :" + fullpath);
            AudioClip clip = null;
            // Failure still invokes loadEndEvent with null, so both branches call it and it must
            // be non-null.
            loadEndEvent(clip);
        }
        else
        {
            //アセット読み込み
            var resultAC = resultAB.assetBundle.LoadAssetAsync(fileName);
            yield return new WaitUntil(() => resultAC.isDone);

            // オーディオファイル取得
            var clip = resultAC.asset as AudioClip;

            // A missing or non-audio asset logs the bundle's asset names and still passes null to
            // the callback.
            if (!clip)
            {
                Debug.LogError("LoadAudioAsync : Asset is not found in assetbundle :", fileName, fullpath);
                Debug.LogError("AssetBundle contains :", resultAB.assetBundle.GetAllAssetNames().Aggregate((string a, string b) => a + ", " + b));
            }
            // Unloaded with false before the callback so the clip stays valid.
            resultAB.assetBundle.Unload(false);
            
            loadEndEvent(clip);
        }
    }
    public delegate void CallbackLoadAudioEndEvent(AudioClip clip);

    public string LoadXML(string filename, string path = null)
    {
        // Reads "xml_" + name + ".dat" from the storage directory, e.g. "stage" gives
        // "xml_stage.dat". File.ReadAllText throws if the file is absent, and the text goes
        // through DCrypt.Decrypt before being returned.
        string fullpath = GetStoragePath() + "/xml_" + filename + ".dat";

        // テキストを読み込む
        var txt = File.ReadAllText (fullpath);

        // ロード完了
        txt = DCrypt.Decrypt(txt);
        return txt;
    }
}
