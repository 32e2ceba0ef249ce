/*
 * Unpacks a zip archive held in memory into one folder on a low-priority background thread,
 * reporting per-file progress and calling back once finished. Initialize starts the worker, and
 * Progress can be polled from the main thread while it runs.
 */
using System;
using System.Threading;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip; //SharpZipLib - http://www.icsharpcode.net/opensource/sharpziplib/

//ダウンロードしたデータを解凍する
public class UnZipThreadManager : MonoBehaviour {

	ThreadWorker worker;
	Thread thread;
	
	/// <summary>
	/// The callback is invoked on the worker thread, not on Unity's main thread: false after a full
	/// extraction, true when a write fails.
	/// </summary>
	public void Initialize(byte[] data, string outFolder, Action<bool> act)
	{
		//Worker生成
		worker = new ThreadWorker(data, outFolder, act);
		//スレッド生成
		thread = new Thread(new ThreadStart(worker.DoWork));
		//フォアグラウンドスレッドだとゲームが終了したときにスレッドが終わらずUnity自体の解凍が困難になる。
		//バックグラウンドスレッドに設定するとゲームが終了したときにスレッドが終わる。
		thread.IsBackground = true;
		//スレッドの実行優先度を低めに設定
		thread.Priority = System.Threading.ThreadPriority.BelowNormal;
		//スレッドの処理を開始
		thread.Start();
	}
	
	//Progressの値
	public float Progress
	{
		// Reads 1 when there is no worker, for example after Clear. Clear only drops the
		// references and does not stop a running thread.
		get{ return (worker != null) ? worker.Progress : 1f; }
	}
	
	//ダウンロードしたデータの解凍
	class ThreadWorker
	{
		Action<bool> completeCallback;
		STATUS status;
		
		byte[] data;
		string outFolder;
		
		int totalFileCount;
		int progressFileCount;
		
		public ThreadWorker(byte[] data, string outFolder, Action<bool> act)
		{
			this.data = data;
			this.outFolder = outFolder;
			this.completeCallback = act;
		}
		
		public float Progress{ get; set; }
		
		/// <summary>
		/// The archive is read twice, once to count files and once to extract them. Entry paths are
		/// flattened, so "a/b/c.png" is written to outFolder/c.png, and files with the same name
		/// overwrite each other. Example: after 3 of 4 files Progress is 0.75. An archive with no
		/// files leaves Progress at 0 and still reports success.
		/// </summary>
		public void DoWork()
		{
			MemoryStream ms = new MemoryStream(data);
			ZipInputStream zs = new ZipInputStream(ms);
			
			//解凍するファイル数を取得
			totalFileCount = GetFileCount();
			progressFileCount = 0;
			
			if (!Directory.Exists (outFolder)) {
			Directory.CreateDirectory (outFolder);
			}
			//ダウンロードしたデータを解凍
			ZipEntry zipEnt;
			while((zipEnt = zs.GetNextEntry()) != null){
				if(!zipEnt.IsDirectory){
					//ファイル名
					string fileName = Path.GetFileName(zipEnt.Name);
					
					//解凍したデータの出力先
					string outPath = Path.Combine(outFolder, fileName);
					FileStream fs = new FileStream (outPath, FileMode.Create, FileAccess.Write);
					//解凍
					byte[] buffer = new byte[2048];
					int size;
					// Only write errors are caught here. Read errors from the zip stream are not
					// handled.
					while((size = zs.Read(buffer,0,buffer.Length)) > 0)
					{
						try
						{
						fs.Write (buffer, 0, size);
						}
						catch(Exception)
						{
							completeCallback(true);
							fs.Close();
							ms.Close();
							zs.Close();
							return;
						}
					}
					fs.Close();
					
					progressFileCount++;
					if(totalFileCount > 0)
					{
						Progress = (float)progressFileCount/(float)totalFileCount;
					}
				}
			}
			
			ms.Close();
			zs.Close();
			
			completeCallback(false);
		}
		
		//解凍するファイル数を取得する
		int GetFileCount()
		{
			MemoryStream ms = new MemoryStream(data);
			ZipInputStream zs = new ZipInputStream(ms);
			ZipEntry zipEnt;
			
			int fileCount = 0;
			while((zipEnt = zs.GetNextEntry()) != null){
				if(!zipEnt.IsDirectory){
					fileCount++;
				}
			}
			
			ms.Close();
			zs.Close();
			
			return fileCount;
		}
		
		//ステータス
		enum STATUS
		{
			RUN = 0,//実行中
			COMPLETE,//完成
			FAILURE,//失敗
		}
	}
	
	public void Clear()
	{
		worker = null;
		thread = null;
	}	
}
