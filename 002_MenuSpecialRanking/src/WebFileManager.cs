/*
 * Downloads images from URLs into per-type folders under the temporary cache and applies them as
 * UITexture textures on game objects. Texture queues a FileInfo on downloadFileList. Update then
 * starts DownloadFile, which saves each response as name.png (or skips the request when that file
 * exists) and moves the entry to loadFileList. Update likewise starts Load, which reads the cached
 * PNG into a Texture2D and assigns it. The cache file is named after the given name, so entries
 * with the same name and type reuse one file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class WebFileManager : SingletonMonoBehaviour<WebFileManager>
{
	public enum TYPE
	{
		BANNER = 0,
		FACEBOOK,
		DIVER,
		COUNT
	}

	private WWW curWWW;
	private FileInfo currentFile = null;
	private FileInfo currentDownFile = null;
	public List<FileInfo> loadFileList = new List<FileInfo>();
	public List<FileInfo> downloadFileList = new List<FileInfo>();
	public class FileInfo
	{
		public TYPE type;
		public string url;
		public string name;
		public string replaceTag;
		public GameObject replaceObject;
	}

	public bool IsDownloading
	{
		get
		{
			// True while loads are queued, a load is running, or downloads are queued while one is
			// in progress.
			return (loadFileList.Count > 0 || currentFile != null || (downloadFileList.Count > 0 && currentDownFile != null));
		}
	}

	private string[] filePath = new string[(int)TYPE.COUNT];

	void Awake ()
	{
		// Any extra instance destroys its own object, so only the singleton remains and persists
		// across scene loads.
		if(this != WebFileManager.Instance) {
			GameObject.Destroy(this.gameObject);
			return;
		}

		GameObject.DontDestroyOnLoad(this.gameObject);

		filePath[(int)TYPE.BANNER] = "/Banner";
		filePath[(int)TYPE.FACEBOOK] = "/Facebook";
		filePath[(int)TYPE.DIVER] = "/Diver";

		// Creates each type's folder, since File.WriteAllBytes does not create missing
		// directories.
		for(int i = 0;i < (int)TYPE.COUNT;i++){
			string path = Application.temporaryCachePath + filePath[i];
			if(!Directory.Exists(path)){
				Directory.CreateDirectory(path);
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Each coroutine is started only while its current item is null, so a new one does not
		// begin while the previous one holds an item.
		if(currentDownFile == null && downloadFileList.Count > 0) {
			StartCoroutine(DownloadFile());
		}

		if(currentFile == null && loadFileList.Count > 0) {
			StartCoroutine(Load());
		}
	}

	public void DeleteData()
	{
		for (int i = 0; i < (int)TYPE.COUNT; i++)
		{
			string path = Application.temporaryCachePath + filePath[i];
			if (!Directory.Exists(path)) {
				continue;
			}
			// Deleting and recreating the folder empties it but keeps the path available for later
			// downloads.
			Directory.Delete(path, true);
			Directory.CreateDirectory(path);
		}
	}

	public void ClearData(TYPE type)
	{
		string path = Application.temporaryCachePath + filePath[(int)type];
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
			Directory.CreateDirectory(path);
		}
		else
		{
			Directory.CreateDirectory(path);
		}
	}

	private IEnumerator DownloadFile() 
	{
		while(downloadFileList.Count > 0){
			currentDownFile = downloadFileList[0];
			if(currentDownFile != null){
				var index = (int)currentDownFile.type;
				string outFilename = Application.temporaryCachePath + filePath[index] + "/" + currentDownFile.name + ".png";
				
				// A file already in the cache goes straight to loading without a request.
				if(File.Exists(outFilename)){
					loadFileList.Add(currentDownFile);
					downloadFileList.Remove(currentDownFile);
					continue;
				}
				using (curWWW = new WWW(currentDownFile.url))
				{
					// The entry is removed once the request finishes. On an error nothing is
					// written and the entry is dropped, not retried.
					yield return curWWW;
					downloadFileList.Remove(currentDownFile);

					if (curWWW.isDone)
					{
						if (string.IsNullOrEmpty(curWWW.error))
						{
							File.WriteAllBytes(outFilename, curWWW.bytes);
							loadFileList.Add(currentDownFile);
						}
						else
						{
							Debug.LogError(new object[]{"download error:", curWWW.error});
						}

						curWWW.Dispose();
						curWWW = null;
						currentDownFile = null;
					}
					else
					{
						Debug.LogError("download error");
						curWWW.Dispose();
						curWWW = null;
					}
				}
			}else{
				downloadFileList.Remove(currentDownFile);
			}
		}
		currentDownFile = null;
	}

	private IEnumerator Load()
	{
		while(loadFileList.Count > 0){
			currentFile = loadFileList[0];
			loadFileList.Remove(currentFile);

			// Entries whose target object is gone are discarded before any file is read.
			if(currentFile.replaceObject == null){
				currentFile = null;
				continue;
			}
			
			yield return new WaitForEndOfFrame();
			Texture2D texture = LoadTexture(currentFile.name, currentFile.type);
			
			// Checked again after the frame wait, because a destroyed Unity object compares equal
			// to null.
			if(currentFile.replaceObject != null){
				UITexture tex = null;
				// With replaceTag, the UITexture is looked up on the child at that path via
				// Transform.Find; without it, on the object itself.
				if(currentFile.replaceTag != null){
					Transform child = currentFile.replaceObject.transform.Find(currentFile.replaceTag);
					if(child != null){
						tex = child.GetComponent<UITexture>();
					}
				}else{
					tex = currentFile.replaceObject.GetComponent<UITexture>();
				}
				if(tex != null){
					tex.mainTexture = texture;
				}else{
					Debug.LogError("ff:Texture:Tex:Error:" + currentFile.replaceObject.name + ":" + currentFile.replaceTag);
				}
            }
			
			currentFile = null;
		}
	}

	private Texture2D LoadTexture(string filename)
	{
		byte[] bytes = File.ReadAllBytes(filename);
		// The 0x0 texture is resized by LoadImage to the PNG's size. Apply with
		// makeNoLongerReadable true then releases the CPU-side copy.
		Texture2D texture2D = new Texture2D(0, 0, TextureFormat.ARGB32, false);
		texture2D.LoadImage(bytes);
		texture2D.Apply(false, true);
		
		return texture2D;
	}

	public Texture2D LoadTexture(string currentFileName, TYPE type)
	{
		int index = (int)type;
		string filename = Application.temporaryCachePath + filePath[index] + "/" + currentFileName + ".png";
		return LoadTexture(filename);
	}

	/// <summary>
	/// Takes the last path segment and cuts it at the first dot: "a/b/face_01.png" gives "face_01".
	/// </summary>
	public string UrlToName(string url)
	{
		string[] items = url.Split('/');
		if(items.Length <= 0){
			return null;
		}
		string name = items[items.Length - 1];
		
		string[] items2 = name.Split('.');

		return items2[0];
	}

	public void Texture(GameObject obj, string tag, string faceID, string url, TYPE type)
	{
		if(faceID == null){
			return;
		}
		if(url == null){
			return;
		}
		// Only URLs containing "http" are queued; others are logged and dropped.
		if(!url.Contains("http")){
			Debug.LogError("WebFileManagerError:" + url);
			return;
		}

		FileInfo fileInfo = new FileInfo();
		fileInfo.type = type;
		fileInfo.name = faceID;
		fileInfo.url = url;
		fileInfo.replaceObject = obj;
		fileInfo.replaceTag = tag;
		
		downloadFileList.Add(fileInfo);
	}

	public void Texture(GameObject obj, string tag, string url, TYPE type)
	{
		Texture(obj, tag, UrlToName(url), url, type);
	}
}
