/*
 * Downloads one file on a background thread, resumes from a partial temporary file, and then
 * renames the result into the install folder. DownloadStart stores the paths and suffixes, makes
 * sure both folders exist, and starts a DownThread unless the finished file is already installed.
 * The worker thread writes its progress text into perStr and its result into flag (-1 running, 1
 * moved into place, 0 failed). Update polls these fields every frame on the main thread, shows the
 * text, and drops the DownThread reference once flag is set. OnDestroy sets the worker's gameOver
 * so its read loop stops.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;  
using System.Threading;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using UnityEngine.UI;
using LuaFramework;

public class WishDownload : MonoBehaviour {
    private string wish_DownLoadURL;
    private string wish_Temporarypath;
    private string wish_Installpath;
    private string wish_FileName;
    private string wish_Temporarysuffix;
    private string wish_Filesuffix;

    private Thread wish_Thread;
    public GameObject txtObj;
    private Text txt;
    

    private DownThread DW;

    // Use this for initialization
    void Start () {
        Debug.Log("Start");
        // Raises the per-host cap on concurrent HttpWebRequest connections; this applies to every
        // request the process makes afterwards.
        ServicePointManager.DefaultConnectionLimit = 512;
        // txtObj must carry a Text component, because updateTxt writes into txt every frame while
        // a download runs.
        txt = txtObj.GetComponent<Text>();
    }

    private void Pause()
    {
        Debug.Log("Pause");
    }

    void OnDestroy()
    {
        Debug.Log("OnDestroy");
        // DW is null when no download was started, or after Update has already handled a result,
        // so there is nothing to stop.
        if (DW != null)
        {
            DW.stop();
        }
    }

    private void downloadSuc ()
    {
        Debug.Log("下载完成");
    }

    void Update()
    {
        if (DW!=null)
        {
            // perStr is written by the worker thread; it is empty until the first chunk arrives,
            // and after that it holds the last percentage set.
            updateTxt(DW.perStr);
            if(DW.flag==1)
            {
                downloadSuc();
                // Clearing DW ends the polling, so the success or failure handling runs once per
                // download.
                DW = null;
            }
            else if(DW.flag==0)
            {
                // While flag is still -1, neither branch runs and polling continues; a failure
                // replaces the progress text.
                updateTxt("下载失败");
                DW = null;
            }
            
        }
    }

    public void updateTxt(string pro)
    {
        txt.text = pro;
    }

    public void DownloadStart(string URL, string FileName, string Temporarypath, string Installpath, string Temporarysuffix, string Filesuffix)
    {
        wish_DownLoadURL = URL;  
        wish_FileName = FileName;  
        wish_Temporarypath = Temporarypath;  
        wish_Installpath = Installpath;  
        wish_Temporarysuffix = Temporarysuffix;  
        wish_Filesuffix = Filesuffix;  

        // Both folders are created first because the worker opens the temporary file and later
        // moves it into the install folder without creating directories.
        CheckFolder(wish_Temporarypath);
        CheckFolder(wish_Installpath);
        CheckFile(wish_FileName, URL);
    }

    public void DoanloadClick ()
    {
        // Both paths are Util.DataPath here, so the temporary ".zxt" file and the finished ".zip"
        // file sit in the same folder and differ only by suffix.
        string url = AppConst.DownloadUrl;
        Debug.Log("DoanloadClick path="+Application.streamingAssetsPath);
        DownloadStart(url, "streamAssets", Util.DataPath, Util.DataPath,".zxt",".zip");
    }

    private void CheckFolder(string path)
    {
        if (Directory.Exists(path) == false)
        {
            Directory.CreateDirectory(path);
        }
    }

    public delegate void progessUpdate();

    public void CheckFile(string fileName, string url)
    {
        // The installed path is install path + "/" + fileName + final suffix, e.g. "streamAssets"
        // is checked as ".../streamAssets.zip"; if that file exists, no thread starts and DW stays
        // null.
        if (File.Exists(wish_Installpath + "/" + fileName + wish_Filesuffix))
        {
            
        }
        else
        {
            DownFile(fileName, url);
        }
    }

    private void DownFile(string fileName,string url)
    {
        // The worker receives the bare temporary name and the full temporary path; only the full
        // path, held in its name field, is used to open, resume and move the file.
        DW = new DownThread(fileName + wish_Temporarysuffix, wish_Temporarypath + "/" + fileName + wish_Temporarysuffix, url, wish_Filesuffix, wish_Temporarysuffix, wish_Temporarypath, wish_Installpath);
        wish_Thread = new Thread(new ThreadStart(DW.Down));  
        wish_Thread.Start();  
    }

    private class DownThread
    {
        private string name;
        private string url;
        private string fileName;
        private long DownloadByte;
        private string Filesuffix;
        private string Temporarysuffix;
        private string Temporarypath;
        private string Installpath;
        /// <summary>
        /// perStr, flag and gameOver are the fields shared with the main thread: the worker writes
        /// the first two, and WishDownload writes the third through stop.
        /// </summary>
        public string perStr = string.Empty;
        public int flag = -1;
        public bool gameOver;

        public DownThread(string fileName,string name, string url , string Filesuffix, string Temporarysuffix, string Temporarypath, string Installpath)
        {
            this.fileName = fileName;
            this.name = name;
            this.url = url;

            this.Filesuffix = Filesuffix;
            this.Temporarysuffix = Temporarysuffix;
            this.Temporarypath = Temporarypath;
            this.Installpath = Installpath;
        }

        public void stop() {
            gameOver = true;
        }

        /// <summary>
        /// Sends a HEAD request and returns the reported Content-Length for a 200 reply, or 0 for
        /// any other status or a WebException.
        /// </summary>
        private long GetHttpLength(string url)  
        {  
            long length = 0;  
            try  
            {  
                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)WebRequest.CreateDefault(new Uri(url));  
                req.Method = "HEAD";  
                HttpWebResponse rsp = (System.Net.HttpWebResponse)req.GetResponse();  
                if (rsp.StatusCode == HttpStatusCode.OK)  
                {  
                    length = rsp.ContentLength;  
                }  
                rsp.Close();  
                return length;  
            }  
            catch (System.Net.WebException ex)  
            {
                Debug.Log("exception=" + ex.ToString());
                return 0;  
            }  
        }

        public void Down()  
        {  
            DownloadByte = 0;
            long lStartPos = 0;
            FileStream fs;
            double totalLen = 0;
            // An existing temporary file means an earlier run stopped partway. Writing resumes at
            // its end, and the full size comes from HEAD, since a ranged reply's Content-Length
            // covers only the remaining bytes.
            if (File.Exists(name)) {
                fs = File.OpenWrite(name);
                lStartPos = fs.Length;
                // OpenWrite starts at position 0, so seeking Length bytes from the current
                // position lands at the end of the file.
                fs.Seek(lStartPos, SeekOrigin.Current);
             
                totalLen = GetHttpLength(url);
            }
            else {
                fs = new FileStream(name,FileMode.Create);
                lStartPos = 0;
            }

            Debug.Log("lStartPos="+lStartPos);
            HttpWebResponse rsp = null;

            try  
            {
                HttpWebRequest req = (System.Net.HttpWebRequest)WebRequest.Create(url);  
                // The Range header asks only for bytes after those already saved, e.g. 40960 saved
                // bytes request byte 40960 onward.
                if (lStartPos > 0) {
                    req.AddRange((int)lStartPos);
                }  

                double saveLen = lStartPos;

                rsp = (System.Net.HttpWebResponse)req.GetResponse();  
                // A 200 reply means the server sent the whole file, so the partial file is
                // truncated and counting restarts at zero with the reply's length as the total.
                // Any other status keeps the saved bytes and the HEAD length.
                if (rsp.StatusCode == HttpStatusCode.OK)  
                {  
                    totalLen = rsp.ContentLength;  
                    fs.SetLength(0);
                    saveLen = 0;
                }  
                else  
                {  
                    
                }

                Debug.Log("totalLen=" + totalLen + "  status=" + rsp.StatusCode.ToString());
                Stream stream = rsp.GetResponseStream();  
                byte[] b = new byte[1024 * 8];  
                int nReadSize = 0;  
                nReadSize = stream.Read(b, 0, 1024 * 8);
                while (nReadSize > 0)
                {
                    // gameOver is checked once per 8 KB chunk, so a stop request takes effect
                    // before the next write. The temporary file stays partial for a later resume,
                    // and flag is not changed.
                    if (gameOver)
                    {
                        fs.Close();
                        stream.Close();
                        Thread.CurrentThread.Abort();
                        return;
                    }

                    fs.Write(b, 0, nReadSize);
                    saveLen += nReadSize;

                    // The percentage is cumulative bytes over the full size, e.g. 32768 saved of
                    // 98304 gives 33.333..., which Math.Round turns into "33.3%".
                    double per = saveLen / totalLen * 100;
                    perStr = string.Empty + Math.Round(per, 1) + "%";
                    Debug.Log("nReadSize=" + nReadSize + "   per=" + perStr);
                    nReadSize = stream.Read(b, 0, 1024 * 8);  
                }

                // Builds the final path by swapping the text after the last dot for Filesuffix and
                // then the folder, e.g. ".../streamAssets.zxt" becomes ".../streamAssets.zip" with
                // Temporarypath replaced by Installpath.
                string save = name.Substring(0, name.LastIndexOf("."));  
                save = save + Filesuffix;  
                save = save.Replace(Temporarypath, Installpath);

                // Closing the FileStream first releases the temporary file before File.Move
                // renames it.
                fs.Close();
                stream.Close();

                if (File.Exists(name))  
                {
                    Debug.Log(name);
                    Debug.Log(save);
                    try {
                        File.Move(name, save);
                        flag = 1;
                    }
                    catch (Exception e)
                    {
                        flag = 0;
                        Debug.Log(e.ToString());
                        // The rethrow reaches the outer handler, which sets flag to 0 again, logs
                        // again and closes fs again.
                        throw;
                    }
                }
            }  
            catch (Exception e)
            {
                // Any failure in the request, the read or the move ends here with flag 0, which
                // Update shows as a failure; the partial temporary file is kept.
                flag = 0;
                Debug.Log(e.ToString());
                fs.Close();
                if (rsp != null) rsp.Close();
            }  
        }  
    }
}
