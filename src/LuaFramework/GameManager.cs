/*
 * Drives startup on device builds. It sets up crash reporting, unpacks the packaged
 * StreamingAssets zip into the data path on first run or after a newer app package is installed,
 * and applies incremental patches before starting Lua. Control runs from Start through Init to
 * CheckExtractResource, which either extracts in OnExtractResource or goes straight to
 * OnUpgradeResource; on success that calls OnResourceInited, which loads resources and then
 * OnInitialize to run the Lua init script. In the editor, extraction and patching are skipped. The
 * launcher fetched in Start is shared by all these coroutines for progress and error UI, and
 * curVersionFlag lets UpdateToVersion stop the patch loop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;
using LuaFramework;
using LuaInterface;
using Debug = UnityEngine.Debug;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

using DG.Tweening;
using Octodiff.Core;
using Octodiff.Diagnostics;
namespace LuaFramework {

    public class GameManager : Manager {
        protected static bool initialize = false;
        private LaunchController launcher;

        private List<string> downloadFiles = new List<string>();
        public delegate void LuaInitOver();
        /// <summary>
        /// Cleared by UpdateToVersion when a patch download, manifest check or operation fails;
        /// OnUpgradeResource checks it after each patch to stop the chain.
        /// </summary>
        bool curVersionFlag = true;
         /// <summary>
         /// Becomes true only once OnInitialize has run the Lua init script; until then Update
         /// ignores the Escape key.
         /// </summary>
         private bool isComBase = false;

        
        public static string tokenStr = string.Empty;
        /// <summary>
        /// Counts consecutive failed checks in CheckPackageVersion; it is reset to zero after the
        /// third failure is handed to the launcher.
        /// </summary>
        private int tryConnectTimes = 0;

        /// <summary>
        /// UnzipWithPath yields a frame after every indicatorStep entries; with 1 it yields after
        /// each entry.
        /// </summary>
        private int indicatorStep = 1;

        /// <summary>
        /// doneCount holds the entries extracted so far by UnzipWithPath; it is reset at the start
        /// of each run and drives the progress percentage.
        /// </summary>
        private int totalCount = 0;
        private int doneCount = 0;

        /// <summary>
        /// Seconds CheckPackageVersion waits for the server before treating the request as timed
        /// out.
        /// </summary>
        private float timeOut = 5f;

        /// <summary>
        /// UnzipWithPath appends one line per finished archive.
        /// </summary>
        private string testString = string.Empty;

        private static Dictionary<string, int> dl = null;
		
		#region bugly 注册
		/// <summary>
		/// Crash reporting is set up only outside the Windows and macOS editors.
		/// </summary>
		private void Awake()
		{
            if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
            {
                BuglyAgent.ConfigDebugMode(true);
                BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
                BuglyAgent.EnableExceptionHandler();
            }
		}
		#endregion
		
		#region 埋点声明
		/// <summary>
		/// Forwards an analytics event to the TalkingDataScript on the object tagged UIRoot;
		/// callers in this class pass step 1 before an operation and step 2 after it.
		/// </summary>
		public void AddEvent(string eventId, int step, string des)
		{
			ixteria.TalkingDataScript talkDataIns = ixteria.TaggedGameObjects.FindGameObjectWithTag("UIRoot").GetComponent<ixteria.TalkingDataScript>();
			
			if(talkDataIns != null)
				talkDataIns.AddEvent(eventId, step, des);
		}
		#endregion
        // Use this for initialization
        void Start() {
            // AppConst.version feeds the version-check and patch URLs, so it is set before Init
            // starts any request.
            AppConst.version = Application.version;
			ixteria.TaggedGameObjects.StoreTaggedObjects();
            GameObject gm = ixteria.TaggedGameObjects.FindGameObjectWithTag("launch");
            // launcher must be assigned before Init, because even the editor path calls
            // OnResourceInited, which uses it.
            launcher = gm.GetComponent<LaunchController>();

            Init();
            ShowSetInfo();
            
            // Keeps the logo visible for 0.7 s, then fades it out over 0.3 s.
            GameObject logoImg = GameObject.Find("loading/logo");
            if(logoImg != null)
            {
                Sequence logosq = DOTween.Sequence();
                logosq.AppendInterval(0.7f);
                logosq.Append(logoImg.GetComponent<SpriteRenderer>().DOFade(0f, 0.3f).SetEase(Ease.InQuart));
            }
        }

        /// <summary>
        /// 初始化游戏管理器
        /// </summary>
        void Init() {
            DontDestroyOnLoad(gameObject);  //防止销毁自己

            // Writes the stored language back, defaulting to 1, so the key exists for later reads.
            PlayerPrefs.SetInt("language", PlayerPrefs.GetInt("language", 1));
            // Starts the extract/patch chain; most of it runs as coroutines, so Init returns
            // before resources are ready.
            CheckExtractResource(); //释放资源
			
	        Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Application.targetFrameRate = 60;
        }

        void OnApplicationPause(bool isPause) {
            // On device, resuming from pause asks the Lua ui.retry module to run AppResumeCheck;
            // pausing does nothing.
            if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor) {
                if (!isPause) {
                    LuaManager luamng = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
                    if (null != luamng) {
                        LuaTable tbModule = luamng.CallFunction("require", "ui.retry")[0] as LuaTable;
                        LuaFunction fun = tbModule["AppResumeCheck"] as LuaFunction;
                        fun.Call();
                    }
                }
            }
        }
        
        #region 资源
		#region 解压
        /// <summary>
        /// 解压 开始入口方法
        /// </summary>
        public void CheckExtractResource() {
            // Editor builds read assets in place, so extraction and patching are skipped.
            if(Application.platform==RuntimePlatform.OSXEditor||Application.platform==RuntimePlatform.WindowsEditor)
            {
                OnResourceInited();
            }
            else
            {
                // Extraction counts as done only when the marker file and files.txt both exist.
                // The marker is written last by OnExtractResource, so an interrupted extraction is
                // redone.
                bool isExists = Directory.Exists(Util.DataPath) &&
                  File.Exists(Util.DataPath + AppConst.unzipOverFile) && File.Exists(Util.DataPath + "files.txt");

                if(isExists)
                {
                    if(File.Exists(Util.DataPath + "appVersion.txt"))
                    {
                        string myAppVersion=File.ReadAllText(Util.DataPath + "appVersion.txt");
                        Debug.LogWarning("myAppVersion="+myAppVersion);
                        // A different recorded app version means a newer package was installed
                        // over old data. The marker is deleted and everything is extracted again.
                        if(myAppVersion!=Application.version)
                        {
                            Debug.LogWarning("覆盖安装");
                            if(File.Exists(Util.DataPath + AppConst.unzipOverFile))
                                File.Delete(Util.DataPath + AppConst.unzipOverFile);
                            StartCoroutine(OnExtractResource());
                            return;
                        }
                        else
                        {
                            Debug.LogWarning("myAppVersion=Application.version");
                        }
                    }
                
                    Debug.Log("android 大版本检测完成 开始热更");
                    // Without appVersion.txt the comparison is skipped and patching starts
                    // directly.
                    StartCoroutine(OnUpgradeResource());
                }
                else
                {
                    StartCoroutine(OnExtractResource());    //启动释放协程 
                }
            }
        }
		#endregion

        void Update() {
            // Escape, which Unity also reports for the Android back key, is handled only after the
            // Lua side has started.
            if(Input.GetKeyDown(KeyCode.Escape) && isComBase)
            {
                Debug.Log("escape");
                ixteria.Tools.onClickBack();
            }
        }

        /// <summary>
        /// Public entry points that restart the patch check or the package version check as
        /// coroutines on this object.
        /// </summary>
        public void extralCallUpdate()
        {
            StartCoroutine(OnUpgradeResource());
        }

        public void extralCallCheckpackage()
        {
            StartCoroutine(CheckPackageVersion());
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        IEnumerator OnExtractResource() {
			AddEvent("EVENT_Unzip", 1, "EVENT_Unzip_start"); //解压前 API 1
			
            string dataPath = Util.DataPath;  //数据目录
            string resPath = Util.AppContentPath(); //游戏包资源目录

            //删掉除var目录外的所有文件 
            if (Directory.Exists(dataPath))
            {
                // Clears the data folder of every top-level file and every subfolder except var,
                // which is preserved.
                DirectoryInfo dir = new DirectoryInfo(dataPath);
                FileInfo[] allFile = dir.GetFiles();
                foreach (FileInfo fi in allFile)
                {
                    File.Delete(fi.FullName);
                }
                DirectoryInfo[] allDir = dir.GetDirectories();
                foreach (DirectoryInfo d in allDir)
                {
                    if (d.Name != "var")
                        Directory.Delete(d.FullName, true);
                }
            }
            Directory.CreateDirectory(dataPath);
            string infile = resPath + "files.txt";
            string outfile = dataPath + "files.txt";
            if (File.Exists(outfile)) {
                File.Delete(outfile);
            }

            string message = "正在解包文件:>files.txt";

            ////临时显示资源更新因素
            launcher.gameObject.transform.FindChild("progress").gameObject.SetActive(true);
            // Shows the progress UI and starts a simulated progress animation before the real
            // unzip runs.
            launcher.Initiate("", 100, 1);
            yield return new WaitForEndOfFrame();
            launcher.SimulationProgressBegin(1);
            yield return new WaitForSeconds(0.5f);

            // On Android the packaged StreamingAssets sit inside the APK and can only be read
            // through WWW, so the zip is unpacked from memory.
            if(Application.platform == RuntimePlatform.Android)
            {
                 WWW www = new WWW(resPath + "StreamingAssets.zip");
                 yield return www;
                 yield return StartCoroutine(UnzipWithPath(resPath + "StreamingAssets.zip", dataPath, www.bytes));
            }
            else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                 // In the editor the zip is streamed straight from disk; afterwards any
                 // StreamingAssets.zip in the data path is removed.
                 yield return StartCoroutine(UnzipWithPath(resPath + "StreamingAssets.zip", dataPath, null));
                 File.Delete(dataPath + "StreamingAssets.zip");
            }
            else
            {
                 ZipUtil.Unzip(resPath + "StreamingAssets.zip", Util.DataPath);
            }
            
            // Any .meta files that came with the archive are removed from the extracted tree.
            string[] files = Directory.GetFiles(dataPath, "*.*", SearchOption.AllDirectories);
            
			for (int i = 0; i < files.Length; i++) {
                if(files[i].EndsWith(".meta"))
                {
                    File.Delete(files[i]);
                }
            }


			AddEvent("EVENT_Unzip", 2, "EVENT_Unzip_end"); //解压后 API 2
			
            message = "解包完成!!!";

            // The marker is created only after extraction finished; CheckExtractResource relies on
            // it.
            File.Create(Util.DataPath + AppConst.unzipOverFile).Close();
            facade.SendMessageCommand("UpdateMessage", message);
            yield return new WaitForSeconds(0.1f);

            message = string.Empty;
            // Extraction always continues into the patch check.
            StartCoroutine(OnUpgradeResource());
        }

        /// <summary>
        /// Maps the runtime platform to the folder name used in URLs; iOS shares macosx, and
        /// unlisted platforms get unknown.
        /// </summary>
        private static string GetPlatform() {
            switch(Application.platform) {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WP8Player:
                return "windows";
                    
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.IPhonePlayer:
                return "macosx";
                    
                case RuntimePlatform.Android:
                return "android";
                default:
                    return "unknown";
            }
        }
		
        IEnumerator CheckPackageVersion() { //新增热更包检测
            GameObject msgGmObj = GameObject.Find("launch/progress/msg");
            Text msgText=msgGmObj.GetComponent<Text>();
            msgText.text="Check new version...";
            string url = string.Format("{0}&version={1}&platform={2}&channel={3}", AppConst.GmUrl, AppConst.version, GetPlatform(), AppConst.channel);
            WWW www = new WWW(url);
            yield return new WaitForEndOfFrame();

            // curTime counts seconds of polling; -1 is a sentinel meaning the limit was hit, for
            // example after 5 s without a response.
            float curTime=0f;
            while (www != null && !www.isDone)
            {
                if(curTime>timeOut)
                {
                     Debug.Log("超时le ");
                     curTime=-1f;
                     break;
                }
                yield return new WaitForEndOfFrame();
                curTime+=Time.deltaTime;
            }
            // An error or timeout retries at once. On the third consecutive failure the launcher's
            // TryConnectDeal takes over and the counter resets.
            if (www.error != null||curTime==-1f)
            {
                msgText.text="Check new version error!";
                tryConnectTimes++;
                if(tryConnectTimes==3)
                {
                    Debug.LogError("CheckPackageVersion [failed]" + www.error);
                    launcher.TryConnectDeal();
                    tryConnectTimes=0;
                }
                else
                    StartCoroutine(CheckPackageVersion());
                
                yield break;
            }
            msgText.text = "Check new version complete.";
            Debug.Log(www.text);
            // A reply containing url means a new package is required, so its address goes to an
            // Update panel instead of continuing. Otherwise the normal extract/patch chain runs.
            if (string.Empty != www.text && www.text.Contains("url"))
            {
                NewVersionJsonParse jsonParse = NewVersionJsonParse.CreateFromJSON(www.text);
                GameObject canvas = GameObject.Find("LoadCanvas");
                GameObject obj = (GameObject)Instantiate(Resources.Load("prefabs/ui/Update"));
                obj.transform.SetParent(canvas.transform);
                obj.transform.localPosition = new Vector3(0, 0, 0);
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.SetActive(true);
                UpdatePanel script = (UpdatePanel)obj.GetComponent("UpdatePanel");
                script.setUrl(jsonParse.url);
            }
            else
            {
                CheckExtractResource();
            }
        }

        IEnumerator OnUpgradeResource() {
			Debug.Log("OnUpgradeResource begin");
            launcher.LogDetail("版本检测 ...", true);
			
            // version.manifest lists patch versions one per line, with newer versions later.
            string tUrl = string.Format("{0}/patch/{1}/{2}/v{3}/version.manifest",
                AppConst.PatchUrl, GetPlatform(), AppConst.channel, AppConst.version);

            WWW www = new WWW(tUrl);
            yield return www;
            if (www.error != null) {
                launcher.LogDetail ("更新失败！", true);
                Debug.Log("热更新服务器无响应");
                launcher.TryDeal();
                yield break;
            }
            
            // version.txt in the data path holds the current resource version, compared as an
            // exact string below.
            string currVersion = File.ReadAllText(Util.DataPath + "version.txt");
            List<string> updateList = new List<string>();
            string[] versionList = www.text.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);

            for (int i = versionList.Length - 1; i >= 0; --i) {
                string version = versionList[i];
                if(String.IsNullOrEmpty(version)) continue;

                if(version == currVersion) break;
                updateList.Add(version);
            }

            // If the current version never matched, every entry was collected and the update
            // fails. An empty manifest also fails, since both counts are 0. When the current
            // version is the newest, the list is empty and no patch runs.
            if(updateList.Count == versionList.Length) {
                Debug.Log("version not found for update!  error");
                OnUpdateFailed(string.Format("version not found for update!"));
                launcher.LogDetail ("版本未找到！ 当前版本是" + currVersion, true);
                yield break;
            }

            // After reversing, 1.1 then 1.2 are applied, fetching 1.0-1.1.zip and then
            // 1.1-1.2.zip; each step's target becomes the next step's source.
            updateList.Reverse();   //从旧到新顺序
            foreach(string nextVersion in updateList) {
				AddEvent("EVENT_Upgrade", 1, "EVENT_Upgrade_start");
                yield return UpdateToVersion(currVersion, nextVersion);
                // On failure the chain stops here and OnResourceInited is never reached.
                if(!curVersionFlag) yield break;
                currVersion = nextVersion;
				AddEvent("EVENT_Upgrade", 2, "EVENT_Upgrade_end");
            }
            Debug.Log("热更新检测并且更新完成 currVersion"+currVersion);
            // Clears Unity's cached downloads once all patches are applied.
            Caching.CleanCache();
			
            OnResourceInited();
        }

        /// <summary>
        /// Downloads the zip that takes prevVersion to currVersion, unpacks it into a fresh
        /// temporary folder and applies each line of its update.manifest to the data path.
        /// </summary>
        IEnumerator UpdateToVersion(string prevVersion, string currVersion) {
            curVersionFlag = true;
            string patchFile = string.Format("{0}-{1}.zip", prevVersion, currVersion);
            string patchUrl = string.Format("{0}/patch/{1}/{2}/v{3}/{4}",
                AppConst.PatchUrl, GetPlatform(), AppConst.channel, AppConst.version, patchFile);

            launcher.LogDetail ("下载补丁文件 ...", true);
            
            WWW www = new WWW(patchUrl);
            yield return www;
            if(www.error != null) {
                launcher.LogDetail(string.Format("从 {0} 更新到 {1} 失败", prevVersion, currVersion), true);
                curVersionFlag = false;
                launcher.TryDeal();
                yield break;
            }
            // The downloaded bytes go to the temporary cache so ZipUtil can unpack from a file.
            patchFile = Application.temporaryCachePath + "/" + patchFile;
            if (File.Exists(patchFile)) {
                File.Delete(patchFile);
            }
            FileStream patchWriter = File.Create(patchFile);
            patchWriter.Write(www.bytes, 0, www.bytes.Length);
            patchWriter.Close();

            launcher.LogDetail ("解压补丁资源 ...", true);
            yield return new WaitForEndOfFrame();
            // A random name gives each run its own folder; the .delta sibling receives patched
            // files before they replace the originals.
            string patchRoot = string.Format("{0}/{1}.{2}.patch", Application.temporaryCachePath, "Tribal", Path.GetRandomFileName());
            DirectoryInfo dirInfo = new DirectoryInfo(patchRoot);
            if (dirInfo.Exists) {
                dirInfo.Delete(true);
            }
            dirInfo.Create ();
            string deltaRoot = patchRoot + ".delta";
            dirInfo = new DirectoryInfo (deltaRoot);
            if (dirInfo.Exists) {
                dirInfo.Delete(true);
            }
            dirInfo.Create ();
            ZipUtil.Unzip(patchFile, patchRoot);
            File.Delete(patchFile);
            yield return new WaitForEndOfFrame();

            // Each line reads op|relativePath, with an MD5 as a third field for mod. Slashes in
            // the whole line are first normalized to the platform separator.
            string[] fileList = File.ReadAllLines(patchRoot + "/update.manifest");   //使用补丁包包含的manifest文件
			
            launcher.Initiate(launcher.getUpdateDes(prevVersion, currVersion), fileList.Length, 2);
            for(int i = 0; i < fileList.Length; ++i) {
                // Progress is reported with the index before the line is handled, so it runs from
                // 0 to length-1.
                launcher.UpdateProgress(i);

                string fileName = fileList[i];
                if(fileName == string.Empty) continue;

                fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
                fileName = fileName.Replace('/', Path.DirectorySeparatorChar);
                
                string[] tokens = fileName.Split('|');
                string oper = tokens[0].Trim();
                // A del, new or mod line with no path, or with a path that resolves outside the
                // data folder or the patch folder, aborts the whole patch as a corrupted manifest.
                if ((oper == "del" || oper == "new" || oper == "mod") &&
                    (tokens.Length < 2 || !IsInsideFolder(Util.DataPath, Util.DataPath + tokens[1].Trim()) ||
                     !IsInsideFolder(patchRoot, patchRoot + "/" + tokens[1].Trim()))) {
                    launcher.LogDetail ("update.manifest maybe corrupted!", true);
                    curVersionFlag = false;
                    yield break;
                }
                // del removes the file if present; a missing file is ignored.
                if (oper == "del") {
					
                    string prevVersionFile = Util.DataPath + tokens[1].Trim();
                    launcher.LogDetail ("[del] " + tokens[1].Trim(), false);
					
                    FileInfo file = new FileInfo(prevVersionFile);
                    if (file.Exists) {
                        file.Delete();
                    }
                }
                else if (oper == "new") {
                    // new replaces any existing file with the copy from the patch, creating parent
                    // folders as needed.
                    string relativePath = tokens[1].Trim();
                    string currVersionFile = Util.DataPath + relativePath;
                    DirectoryInfo parentDir = new FileInfo(currVersionFile).Directory;
                    if (!parentDir.Exists) {
                        parentDir.Create();
                    }
                    FileInfo file = new FileInfo(currVersionFile);
                    if (file.Exists) {
                         file.Delete();  
                    }

                    launcher.LogDetail ("[copy] " + relativePath, false);

                    File.Copy(patchRoot + "/" + relativePath, currVersionFile);
                }
                else if (oper == "mod") {
                    string relativePath = tokens[1].Trim();
                    string prevVersionFile = Util.DataPath + relativePath;
                    
                    // A file that already hashes to the target MD5 is at the new version, so its
                    // delta is skipped.
                    if(string.Equals(Util.md5file(prevVersionFile), tokens[2].Trim())) {
                        Debug.LogWarning("跳过已更新文件");
                        continue;  //溜过 更新时使用新版本已更新的文件
                    }
                

                    string deltaFile = patchRoot + "/" + relativePath + ".delta";
                    string currVersionFile = deltaRoot + "/" + Path.GetRandomFileName();

                    launcher.LogDetail ("[mod] " + relativePath, false);
                    
                    // The delta is applied into a temporary file in deltaRoot, which then replaces
                    // the original; the source is never overwritten while it is being read.
                    Patcher.PatchDeltaFile(prevVersionFile, deltaFile, currVersionFile);

                    File.Delete(prevVersionFile);
                    File.Move(currVersionFile, prevVersionFile);
                }
                else {
                    // Any other operation aborts the patch.
                    launcher.LogDetail ("update.manifest maybe corrupted!", true);
                    curVersionFlag = false;
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
            // The temporary folders are removed only after every line has been handled.
            Directory.Delete(patchRoot, true);
            Directory.Delete(deltaRoot, true);
        }

        /// <summary>
        /// Posts the failure, prefixed, as an UpdateMessage command.
        /// </summary>
        private void OnUpdateFailed(string file) {
            string message = "更新失败!>" + file;
            facade.SendMessageCommand("UpdateMessage", message);
        }

        /// <summary>
        /// 线程完成
        /// </summary>
        void OnThreadCompleted(NotiData data) {
            // Only UpdateDownload events are recorded, adding the parameter's text to
            // downloadFiles; extract notifications are ignored.
            switch (data.evName) {
                case "UpdateExtract": { //解压一个完成
                    break;
                }
                case "UpdateDownload": {
                    downloadFiles.Add(data.evParam.ToString());
                    break;
                }
            }
        }
        #endregion
        /// <summary>
        /// 资源初始化结束
        /// </summary>
        public void OnResourceInited() {
            // Turns off the launcher's deal state and loads the StreamingAssets resource manifest;
            // OnInitialize runs from its completion callback.
            launcher.SetActiveDeal(false);
            ResManager.Initialize("StreamingAssets", delegate() {
                OnInitialize();
            });
        }
		
        /// <summary>
        /// Tells the Lua login.Ali module to re-login with MessageJni.mToken; Reload passes this as
        /// the OnInitialize callback.
        /// </summary>
        private void SetReLoginFuc()
        {
            
            LuaManager luamng = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
                LuaTable tbModule = luamng.CallFunction("require", "login.Ali")[0] as LuaTable;
                LuaFunction fun = tbModule["SetReLogin"] as LuaFunction;
                fun.Call(true,MessageJni.mToken);
        }

        /// <summary>
        /// Restarts the Lua side in place. It kills all tweens without completing them, shows the
        /// launcher again over several frames, then reinitializes with the re-login callback.
        /// </summary>
        IEnumerator ReloadImpl() {
            launcher.SetActiveDeal(false);
            launcher.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            DOTween.KillAll(false);
            launcher.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            launcher.ShowUI();
            yield return new WaitForSeconds(0.2f);
            launcher.gameObject.SetActive(true);
            OnInitialize(SetReLoginFuc);
        }
		
        public void Reload() {
            StartCoroutine(ReloadImpl());
        }
        public void ShowSetInfo()
        {
            // Shows the app version followed by .1.1.1, since Convert.ToInt32(true) is 1; for
            // example, 2.0.5 displays as 2.0.5.1.1.1.
            if(GameObject.Find("LoadCanvas/logInfo")!=null)
            {
                GameObject.Find("LoadCanvas/logInfo").GetComponent<Text>().text 
                                        = Application.version + "."+Convert.ToInt32(true)+"."
                                            +Convert.ToInt32(true)+"."+Convert.ToInt32(true);
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void OnInitialize(LuaInitOver cb = null) {
            ShowSetInfo();
            // log and var are created under the data path and passed, with the data path, to the
            // Lua init script.
            string logPath = Util.DataPath + "log";
            if(!Directory.Exists(logPath)) {
                Directory.CreateDirectory(logPath);
            }

            string varPath = Util.DataPath + "var";
            if(!Directory.Exists(varPath)) {
                Directory.CreateDirectory(varPath);
            }
			
            // The callback runs after LuaManager.InitStart but before init is loaded, so it can
            // call Lua modules before the entry script executes.
            this.LuaManager.InitStart();
            if(cb != null) {
                cb();
            }
            LuaManager luamng = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            LuaFunction fun = luamng.CallFunction("loadfile", "init")[0] as LuaFunction;
            fun.Call(Util.DataPath, logPath, varPath);  //脚本执行入口
            // Enables the Escape handling in Update.
            isComBase = true;
        }
		
		#region UnityEngine.Object 测试
		/// <summary>
		/// Pool callbacks that only log the element.
		/// </summary>
		void OnPoolGetElement(TestObjectClass obj) //对象池-获取元素
		{
			Debug.Log("OnPoolGetElement--->>>"+obj);	
		}
		
		void OnPoolPushElement(TestObjectClass obj) //对象池-压入对象
		{
			Debug.Log("OnPoolPushElement--->>>"+obj);		
		}
		#endregion		

        /// <summary>
        /// 销毁
        /// </summary>
        void OnDestroy() {
            // Closes the Lua state when this object is destroyed.
            if (this.LuaManager != null) this.LuaManager.Close();
        }
		
		 public IEnumerator UnzipWithPath(string path, string dstPath, byte[] ZipByte) 
		 {
             // Total entries for progress: on Android a fixed 395 is used instead of opening the
             // zip, and elsewhere the count is read from the zip file.
             float count=0;
               if(Application.platform==RuntimePlatform.Android)
               {
                 count=395;
               }
                else
                {
                    ZipFile zipFile =  new ZipFile(path);
                    count=zipFile.Count;
                    zipFile.Close();
                }
             // Entries are written under dstPath cut at its last '/', so a path ending in '/'
             // loses only that slash.
             string dirPath = dstPath.Substring(0,dstPath.LastIndexOf('/'));
             ZipEntry zip = null;
             ZipInputStream zipInStream = null;
             // Reads from the file when no bytes are given, otherwise from the in-memory zip.
             if(ZipByte==null)
             {
                 zipInStream = new ZipInputStream(File.OpenRead(path));
             }
             else
             {
                 Stream s = new MemoryStream(ZipByte);
                 zipInStream = new ZipInputStream(s);
             }
             doneCount=0;
             while((zip= zipInStream.GetNextEntry()) != null) 
             {
                 Debug.Log("name is:"+zip.Name+" zipStream "+zipInStream);
                 UnzipFile(zip, zipInStream, dirPath);
                 doneCount++;
                 if(doneCount%indicatorStep==0)
                 {
                    yield return new WaitForEndOfFrame();
                 }
                 Debug.Log("doneCount="+doneCount);
                 // Maps progress into the 50–100 range. With 395 entries and 79 done, 79/395*100 =
                 // 20, halved to 10, plus 50 gives 60.
                 int per=(int)(doneCount/count*100)/2+50;
                     if(per>=100)
                         per=100;
                 launcher.UpdateProgress(per);
             }
            try {
                zipInStream.Close();
            } catch (Exception e) {
                Debug.Log("UnZip Error");
                throw e;
            }
            testString=testString+ "解压完成："+path+"\n";
         }
        
             
        /** 
           * 
           * @param zip zip文件实体 
           * @param zipInStream 待解压的zip流 
           * @param dirPath 解压目标文件夹 
           */ 
        private static void UnzipFile(ZipEntry zip, ZipInputStream zipInStream, String dirPath) 
        { 
            // Entries whose path escapes dirPath are skipped. Names ending in '/' become folders;
            // other entries are copied in 2048-byte chunks, replacing any existing file. Any
            // failure surfaces to the caller as a new Exception.
            try { 
                //文件
                if (!String.IsNullOrEmpty(zip.Name)) 
                { 
                    string filePath = dirPath; 
                    filePath = filePath+"/"+zip.Name;
                    if (!IsInsideFolder(dirPath, filePath))
                        return;
                     if (IsDirectory(filePath)) //目录
                        {
                            if (!Directory.Exists(filePath)) 
                                Directory.CreateDirectory(filePath);
                        } else //文件
                        { 
                            FileStream outStream = null; 
                            if (File.Exists(filePath)) 
                                File.Delete(filePath);                         
                            outStream = File.Create(filePath);
                            int length = 2048; 
                            byte[] buffer = new byte[2048]; 
                            while (true) 
                            { 
                                length = zipInStream.Read(buffer, 0, buffer.Length); 
                                if (length > 0) 
                                { 
                                    outStream.Write(buffer, 0, length); 
                                } else 
                                {
                                    break; 
                                } 
                            } 
                            outStream.Close(); 
                        } 
                } 
            } catch(Exception) { 
                throw new Exception();
            } 
        } 

        /** 
          * 判断是否是文件夹，根据是否具有特殊后缀来判断 
          * @param fileName 
          * @return 
          */ 
        private static bool IsInsideFolder(string baseDir, string path)
        {
            // Resolves both paths and checks that the full path starts with the base plus a
            // trailing separator. That way /data/ab is not inside /data/a, and ../ segments cannot
            // leave the base. An empty base means the current folder, and the comparison is
            // case-sensitive.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        private static Boolean IsDirectory(String path) 
        { 
            // A trailing '/' is the only sign of a folder entry; backslashes are not checked.
            if(path[path.Length-1] =='/')
            {
                return true;
            }
            else
            {
                return false;
            }
        } 
    }
}
