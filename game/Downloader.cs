/*
 * Downloads one remote file over HTTP to a local path, resuming when a shorter local copy exists.
 * DownloadIfHasInternet is a coroutine: a background thread sends a HEAD request for the size, the
 * coroutine compares that size with free disk space and with the local file, then runs Download,
 * which streams a byte range on another thread. The coroutine polls each worker thread's
 * completion flag once per frame. The byte counters are shared under threadLockObject. Stop raises
 * a flag that the worker checks between chunks, and lastError and isDownloading report the outcome
 * to callers.
 */
using System;
using UnityEngine;
using System.Net;
using System.Threading;

using System.Collections;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

public class Downloader {
    private string localPath = string.Empty;
    private string url = string.Empty;
    /// <summary>
    /// These byte counters are written by the download thread and read by Progress under
    /// threadLockObject.
    /// </summary>
    private long bytesDownloaded = 0;
    /// <summary>
    /// Download sets this to the range's last byte index.
    /// </summary>
    private long bytesTotal = 0;
    /// <summary>
    /// This is set true when a run starts and false at each yield break and at the normal end, so
    /// callers can poll it.
    /// </summary>
    public volatile bool isDownloading = false;
    /// <summary>
    /// The download thread checks this after every chunk. Only Stop sets it, and each new run
    /// clears it.
    /// </summary>
    private volatile bool stopDownload = false;
    /// <summary>
    /// A null value after a run means no error was recorded. Both the coroutine and the worker
    /// threads write it.
    /// </summary>
    public string lastError = null;
    private object threadLockObject = new object();
    private volatile object stopDownloadLock = new object();
	/// <summary>
	/// This is passed to the analytics start and completion calls for this download.
	/// </summary>
	private int bundleTier = 0;
	
    public Downloader(string localPath, string url, int tier) {
        this.localPath = localPath;
        this.url = url;
		this.bundleTier = tier;
    }

	
	/// <summary>
	/// Asks a Java helper, through the Android bridge, for the free space at the bundle tier path.
	/// The answer comes back as a decimal string. Off Android there is no Java helper: the free
	/// space of the drive that holds the tier path.
	/// </summary>
	static private string GetAvailableDiskSpace()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return new System.IO.DriveInfo(BundleManager.LocalPathForTiers()).AvailableFreeSpace.ToString();
		}
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.eggpunch2.utils.DiskUtils");
		using (AndroidJavaClass cls_UnityPlayer_2 = cls_UnityPlayer)
		{
			return cls_UnityPlayer_2.CallStatic<string>("getAvailableDiskSpace", new object[]
			{
				BundleManager.LocalPathForTiers()
			});
		}
	}
	
	/// <summary>
	/// Parses the decimal string. An unparseable answer leaves 0, which fails the free-space check
	/// for any non-empty remote file.
	/// </summary>
	private static long GetAvailableDiskSpaceInBytes()
	{
		long res = 0;
		long.TryParse(GetAvailableDiskSpace(),out res);
		
		return res;
	}

	
	
	
    /// <summary>
    /// Computes bytes written divided by bytesTotal, read under the worker's lock. For example,
    /// range 0..999 with 500 bytes written gives about 0.5. While bytesTotal is still 0, float
    /// division yields NaN or infinity instead of throwing.
    /// </summary>
    public float Progress {
        get {
            float p = 0f;
            lock(threadLockObject) {
                p = (float)bytesDownloaded / (float)bytesTotal;
            }
            return p;
        }
    }

    public System.Collections.IEnumerator DownloadIfHasInternet() {
        isDownloading = true;
        lastError = null;
        // Clearing the flag lets a new run proceed after an earlier Stop.
        lock(stopDownloadLock) {
            stopDownload = false;
        }

        Debug.Log("=Trying to download file: \"" + localPath + "\" from url: \"" + url + "\"");
		
        HttpWebRequest request = null;
		
		try
		{
        	// WebRequest.Create throws on a malformed or unsupported URL. The catch leaves request
        	// null, and the check below ends the run.
        	request = (HttpWebRequest)WebRequest.Create(url);
		}
		catch (Exception e)
		{
			Debug.Log("Exception while trying to download file " + localPath + " \n" + e.Message + "\n\n" + e.StackTrace + "\n\n\n" );
		}
		
        if (request == null) {
            Debug.LogWarning ("(request == null) url = " + url);
            isDownloading = false;
            yield break;
        }
        // HEAD returns only headers, which give the remote size and modification time without the
        // body.
        request.Method = "HEAD";
        bool ExceptionWhileRequestingSize = false;
        DateTime remoteLastModified = new DateTime();
        long remoteFileSize = 0;
        HttpWebResponse resp = null;
        bool isHeadRequestDone = false;

        // The blocking GetResponse runs off the main thread. Results come back through captured
        // locals, and isHeadRequestDone is set in every outcome.
        Thread headDownloaderThread = new Thread(delegate() {
            try {
                Debug.LogWarning("Creating responce " + url);
                resp = (HttpWebResponse)request.GetResponse();
                 remoteLastModified = resp.LastModified;
                 remoteFileSize = resp.ContentLength;
                Debug.Log("Remote file info: remoteLastModified, remoteFileSize = " + remoteLastModified + ", " + remoteFileSize);
                resp.Close();
                isHeadRequestDone = true;
            } catch (Exception exc) {
                ExceptionWhileRequestingSize = true;
                Debug.LogWarning("Error: " + exc);
                lastError = exc.ToString();
                isHeadRequestDone = true;
            }
            finally {
                isHeadRequestDone = true;
            }
        });
        Debug.LogWarning("Starting size request thread " + url);
        headDownloaderThread.Priority = System.Threading.ThreadPriority.BelowNormal;
        headDownloaderThread.Start();

        // Waits one frame at a time until the HEAD thread finishes, so the main thread keeps
        // running.
        while (!isHeadRequestDone) {
            yield return new WaitForEndOfFrame();
        }
		
		

		
        Debug.LogWarning("Finished requesting size " + url);
		
		
		// The full remote size is compared even when resuming. For example, a 100 MB file with 90
		// MB already local still needs 100 MB free.
		long availableDispFreeSpace = GetAvailableDiskSpaceInBytes();
		
		
		// If the HEAD request failed, remoteFileSize is still 0, so this check passes and the
		// error flag below ends the run.
		if (availableDispFreeSpace < remoteFileSize)
		{
			Debug.LogWarning("Cannot download bundle. Availalible free disk space is "+availableDispFreeSpace + ", size to download is " + remoteFileSize);
			
			
			lastError = "Not enough free disk space";
			
			isDownloading = false;
			
			yield break;
		}
		
		Debug.Log("Can proceed with bundle download. Availalible free disk space is "+availableDispFreeSpace + ", size to download is " + remoteFileSize);
		

        if (ExceptionWhileRequestingSize) {
            Debug.LogWarning("Error requesting size");
            isDownloading = false;
            yield break;
        }

        // Only sizes choose the range. With no file, bytes 0 to size−1 are fetched. A larger local
        // file is deleted and fetched again. A smaller one resumes at its length, and equal sizes
        // count as done.
        if (!System.IO.File.Exists(localPath)) {
            Debug.Log("File \"" + localPath + "\" doesn't exist. Download it from the server.");

            // The download runs as a coroutine through SceneManager.Instance and is awaited,
            // because this class is not a MonoBehaviour.
            yield return SceneManager.Instance.StartCoroutine(Download(localPath, url, 0, remoteFileSize - 1));
        } else {
            DateTime localLastModified = System.IO.File.GetLastWriteTime(localPath);

            long localFileSize = System.IO.File.Exists(localPath) ? new System.IO.FileInfo(localPath).Length : 0;
            
            if (localFileSize == remoteFileSize) {
                Debug.LogWarning("Local file " + localPath + " has the same size as remote and is not older than remote.");
                // Records the whole file as downloaded without transferring anything.
                bytesDownloaded = localFileSize;
            } else if (localFileSize > remoteFileSize) {
                Debug.LogWarning("Local file is larger than remote file, but not outdated. Will remove it and redownload from the scratch.");
                System.IO.File.Delete(localPath);
                yield return SceneManager.Instance.StartCoroutine(Download(localPath, url, 0, remoteFileSize - 1));
            }
            else if (localFileSize < remoteFileSize) {
                Debug.Log("Resume downloading from byte " + localFileSize);
                // For example, 400 local bytes of a 1000-byte file request bytes 400 to 999, which
                // are appended to the file.
                yield return SceneManager.Instance.StartCoroutine(Download(localPath, url, localFileSize, remoteFileSize - 1));
            }
        }

        isDownloading = false;

        yield break;
    }

    /// <summary>
    /// Only raises the flag. The worker stops after its current chunk, and the coroutine still
    /// waits for the thread to end.
    /// </summary>
    public void Stop() {
        lock(stopDownloadLock) {
            stopDownload = true;
        }
    }

    /// <summary>
    /// Reports an analytics start only for fresh downloads at offset 0, makes sure the folder and
    /// file exist, then streams the inclusive range on a lowest-priority thread while the coroutine
    /// waits a frame at a time.
    /// </summary>
    private System.Collections.IEnumerator Download(string localPath, string url, long startPosition, long endPosition) {
        Debug.Log("Download:  startPosition, endPosition = " + startPosition + ", " + endPosition);
        bytesDownloaded = startPosition;
        bytesTotal = endPosition;
        bool isDone = false;
        
        if ( startPosition == 0 ) {
            Statistics.Analytics.StartDonwloadBundle(bundleTier, DateTime.UtcNow);
        }

        if (!System.IO.Directory.Exists(localPath)) {
            // Builds the parent folder chain and an empty file before the thread opens the file
            // for writing.
            string directory = System.IO.Path.GetDirectoryName(localPath);
            CreateDirectory(new System.IO.DirectoryInfo(directory));

            if (!System.IO.File.Exists (localPath)) {
                System.IO.File.Create(localPath).Dispose();
            }
        }

        new Thread(delegate() {
            try {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 30000;
            // AddRange requests an inclusive byte range. The positions are cast to int, so offsets
            // must fit in an int.
            request.AddRange((int)startPosition, (int)endPosition);
            request.Method = "GET";
            request.MediaType = "application/octet-stream";
            HttpWebResponse resp = null;
            try {
                resp = (HttpWebResponse)request.GetResponse();
            } catch (WebException e) {
                lastError = "Exception in GetResponse: " + e.ToString();
                Debug.LogWarning(lastError);
            }

            if (resp != null) {
                System.IO.Stream stream = resp.GetResponseStream();

                // Appends when resuming from a non-zero offset; otherwise the file is truncated
                // and written from the beginning.
                System.IO.FileStream destFile = new System.IO.FileStream(localPath, startPosition > 0 ? System.IO.FileMode.Append: System.IO.FileMode.Create);

                // Reads in 51,200-byte chunks and flushes after each write, so the file length on
                // disk tracks bytesDownloaded for a later resume.
                int size = 1024 * 50;

                byte[] buf = new byte[size];

                
                while (true) {
                    int bytes = 0;
                    try {
                        bytes = stream.Read(buf, 0, size);
                        destFile.Write(buf, 0, bytes);
                        destFile.Flush();
                    } catch (Exception e) {
                        // A read or write failure is treated like end of stream: the error is
                        // kept, and the loop ends with what was already written.
                        bytes = 0;
                        lastError = "Error reading from stream: \n" + e.ToString();
                    }

                    if (bytes > 0) {
                        lock(threadLockObject) {
                            bytesDownloaded += bytes;
                        }
                    } else {
                        break;
                    }

                    lock(stopDownloadLock) {
                        if (stopDownload) {
                            break;
                        }
                    }
                }

                try {
                destFile.Flush();
                destFile.Close();
                stream.Close();
                // Any error during cleanup is ignored; the outcome is already in bytesDownloaded
                // and lastError.
                request.Abort();
                }
                catch(Exception)
                {
                }
            }
			
			
            } catch (Exception exc) {
                lastError = "Error downloading: \n" + exc.ToString();
                Debug.LogWarning(lastError);
            } finally {
			// Setting this in finally lets the waiting coroutine resume whatever the thread threw.
			isDone = true;
            }
        }) {Priority = System.Threading.ThreadPriority.Lowest}.Start();
        
        while (!isDone) {
            yield return new WaitForEndOfFrame();
        }
        
        // Completion is reported only when no error was recorded and no Stop was requested.
        if ( lastError == null && !stopDownload ) {
            Statistics.Analytics.CompleteDownloadBundle(bundleTier, DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Creates missing ancestors first by recursing up to the first parent that exists. Any failure
    /// is silently ignored.
    /// </summary>
    static void CreateDirectory(System.IO.DirectoryInfo directory) {
        try {
            if (!directory.Parent.Exists) {
                CreateDirectory(directory.Parent);
            }
            directory.Create();
        }catch(Exception){}
    }
}
