/*
 * Drives the start-up load of a project's 3D content as a chain of coroutines that share static
 * state. Init replaces the three bundle handles, restores the saved version and file list, pings
 * the server and asks for the current version, and clears the bundle cache when the version
 * changes or is "0". Load then fetches the file-size list and, unless that already ended the load,
 * LoadMain loads the manifest, data and main bundles, the room-type and room data, the additive
 * "Main" scene and its outdoor mesh bundle. Every failure path sets error and then isDone, so
 * callers wait on isDone and then read error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;

namespace VELNELIA
{
	namespace VALDEZO
	{
		using Debug = UDebug;
		using AssetBundle = DLAssetBundle;

		public static class NetDataManager
		{
			#region Static
			/// <summary>
			/// Config option keys under which values are kept between runs.
			/// </summary>
			private const string versionKey = "Version";
			private const string canOfflineLoadKey = "CanOfflineLoad";
			private const string fileinfoKey = "Fileinfo";
			private const string roomTypeDataKey = "RoomTypeData";
			/// <summary>
			/// The static initialisers build the first handles; Init unloads and rebuilds them on
			/// each call from the same Config names.
			/// </summary>
			private static AssetBundle m_DataAssetBundle = new AssetBundle(Config.dataName);
			private static AssetBundle m_MainAssetBundle = new AssetBundle(Config.mainName);
			private static DLAssetBundleManifest m_ManifestAssetBundle = new DLAssetBundleManifest(Config.manifestName, true);
			/// <summary>
			/// Maps a file name to its size text, filled by LoadData from the server or restored
			/// from the saved option in CheckVersionAndInternet.
			/// </summary>
			public static Dictionary<string, string> fileInfo { get; private set; }
			public static string version { get; private set; }
			/// <summary>
			/// True when a saved full load can be reused: LoadMain writes "1" after the outdoor
			/// mesh bundle loads, and CheckVersionAndInternet turns it off when the version changes
			/// or is "0".
			/// </summary>
			public static bool canOfflineLoad { get; private set; }
			/// <summary>
			/// Set when the ping, the version request or the file-info request fails; LoadData does
			/// not contact the server while it is true.
			/// </summary>
			public static bool offline { get; internal set; }
			public static bool isDone { get; private set; }
			/// <summary>
			/// Overall fraction in bands: 0–0.01 file info, 0.01–0.02 manifest, 0.02–0.03 data
			/// bundle, 0.03–0.06 room-type data, 0.06–0.16 main bundle, 0.16–1 outdoor mesh.
			/// </summary>
			public static float progress { get; private set; }
			public static string error { get; private set; }
			

			/// <summary>
			/// Run and awaited before Load: it resets state, reads the offline flag and resolves
			/// version, and with version "0" and no offline copy it waits until a notice dialog is
			/// answered.
			/// </summary>
			public static IEnumerator Init(string id)
			{
				m_DataAssetBundle.Unload ();
				m_MainAssetBundle.Unload ();
				m_ManifestAssetBundle.Unload ();
				m_DataAssetBundle = new AssetBundle(Config.dataName);
				m_MainAssetBundle = new AssetBundle(Config.mainName);
				m_ManifestAssetBundle = new DLAssetBundleManifest(Config.manifestName, true);
				
				fileInfo = new Dictionary<string, string>();
				isDone = false;
				offline = false;
				canOfflineLoad = Config.GetOption(canOfflineLoadKey) == "1";
				yield return UCoroutine.Start (CheckVersionAndInternet(id));
				// DLManager needs the version resolved by CheckVersionAndInternet, so this must
				// follow that coroutine.
				DLManager.Init(version);
				yield return new WaitForEndOfFrame();
				// With no offline copy and version "0", the coroutine checks the dialog once per
				// frame and ends only after it leaves the Wait state.
				if(!canOfflineLoad && version == "0")
				{
					Manager.DisplayDialog("3D数据正在构建中，敬请期待.", "确定", string.Empty);
					while(Manager.dialogState == DialogState.Wait)
					{
						yield return new WaitForEndOfFrame();
					}
				}
			}

			/// <summary>
			/// LoadMain is skipped only when LoadData has already set isDone, which happens when
			/// file info failed and there is no offline copy.
			/// </summary>
			public static IEnumerator Load(string id)
			{
				yield return UCoroutine.Start(LoadData(id));
				// A file-info failure with no offline copy has already ended the load with its error.
				if (!isDone)
					yield return UCoroutine.Start(LoadMain(id));
			}

			/// <summary>
			/// The manifest is loaded first so DLManager.assetBundleManifest is set before the data
			/// and main bundles are queued; the Data asset is then initialised before the room
			/// requests, and the main scene before the outdoor mesh.
			/// </summary>
			static IEnumerator LoadMain(string id)
			{
				
				Debug.Log("开始下载AssetBundle数据");
				DLManager.Add(m_ManifestAssetBundle);
				while(m_ManifestAssetBundle.isDone == false)
				{
					// Maps manifest progress 0..1 onto 0.01..0.02; half done gives 0.015.
					progress = 0.01f + 0.01f * m_ManifestAssetBundle.progress;
					yield return new WaitForEndOfFrame();
				}
				// Each stage copies its handle's error and, if it is set, stops with isDone true
				// and progress left where it was.
				error = m_ManifestAssetBundle.error;
				if (!string.IsNullOrEmpty(error))
				{
					isDone = true;
					yield break;
				}
				yield return UCoroutine.Start (m_ManifestAssetBundle.Load());
				DLManager.assetBundleManifest = (AssetBundleManifest)m_ManifestAssetBundle.assetBundle.LoadAsset("AssetBundleManifest");
				m_MainAssetBundle.Unload();
				DLManager.Add(m_DataAssetBundle);
				while(m_DataAssetBundle.isDone == false)
				{
					progress = 0.02f + 0.01f * m_DataAssetBundle.progress;
					yield return new WaitForEndOfFrame();
				}
				progress = 0.03f;
				error = m_DataAssetBundle.error;
				if (!string.IsNullOrEmpty(error))
				{
					isDone = true;
					yield break;
				}
				yield return UCoroutine.Start (m_DataAssetBundle.Load());
				AssetBundleRequest request = m_DataAssetBundle.assetBundle.LoadAssetAsync<Data>("Data");
				yield return request;
				yield return UCoroutine.Start(Data.Init((Data)request.asset));
				// Outside remote start mode the room-type download runs beside the main bundle
				// download; in remote mode it is awaited first. The room-data request it starts is
				// not awaited in either case.
				if(Manager.startMode != StartMode.Remote)
				{
                    UCoroutine.Start(DownloadNetRoomTypeData(id));
                }
				else
				{
					yield return UCoroutine.Start (DownloadNetRoomTypeData(id));
				}
				
				DLManager.Add(m_MainAssetBundle);
				while(m_MainAssetBundle.isDone == false)
				{
					// 0.06 + 0.1 × progress; the room-type download may write progress at the same
					// time, which is why it only raises the value.
					progress = 0.06f + 0.1f * m_MainAssetBundle.progress;
					yield return new WaitForEndOfFrame();
				}
				progress = 0.16f;
				error = m_MainAssetBundle.error;
				if (!string.IsNullOrEmpty(error))
				{
					isDone = true;
					yield break;
				}
				yield return UCoroutine.Start (m_MainAssetBundle.Load());
				yield return Application.LoadLevelAdditiveAsync("Main");
				yield return new WaitForEndOfFrame();
				// Manager.main is read after the scene loads and one frame has passed; if it is
				// still null the load ends with an error.
				if(Manager.main != null)
				{
					DLManager.Add(Manager.main.outMesh.assetBundle);
					while(Manager.main.outMesh.assetBundle.isDone == false)
					{
						// The outdoor mesh bundle takes the widest band: at 50% progress is 0.16 +
						// 0.84 × 0.5 = 0.58.
						progress = 0.16f + 0.84f * Manager.main.outMesh.assetBundle.progress;
						yield return new WaitForEndOfFrame();
					}
					progress = 1f;
					error = Manager.main.outMesh.assetBundle.error;
					if (!string.IsNullOrEmpty(error))
					{
						isDone = true;
						yield break;
					}
					// Manager.main.Load is started but not awaited, so isDone is set before it
					// finishes.
					UCoroutine.Start(Manager.main.Load());
					// Records that a full load succeeded, so the next Init can allow offline load
					// unless the version changes.
					Config.SetOption(canOfflineLoadKey, "1");
					// Queues the bundle of every object in every room group with DLManager; ToList
					// copies each collection before iterating.
					Manager.main.roomGroup.values.ToList().ForEach(rg => {
						rg.values.ToList().ForEach(ao => {
							DLManager.Add(ao.assetBundle);
						});
					});
					isDone = true;
				}
				else
				{
					Debug.LogError("不包含Main组件！");
					error = "不包含Main组件！";
					isDone = true;
				}
			}

			/// <summary>
			/// Contacts the server only when the device has a network and no earlier check set
			/// offline; otherwise fileInfo keeps the values restored in CheckVersionAndInternet.
			/// </summary>
			static IEnumerator LoadData(string id)
			{
				if(Application.internetReachability != NetworkReachability.NotReachable && offline == false)
				{
					string director = "Android";
					JsonData jd = null;
					WWWForm form = new WWWForm ();
					form.AddField ("projectId", Manager.projectID);
					form.AddField ("director", director);
					UWWW www = new UWWW (Config.url + Config.loadFileInfoURL, form);
					Debug.Log ("开始获取3D文件信息");
					while (www.isDone == false) {
						progress = 0.01f * www.progress;
						yield return new WaitForEndOfFrame ();
					}
					progress = 0.01f;
					if (string.IsNullOrEmpty (www.error)) {
						// Rebuilt from the response's data array, one name/size pair per entry; a
						// repeated name makes Dictionary.Add throw.
						fileInfo = new Dictionary<string, string>();
						jd = JsonMapper.ToObject (www.text) ["data"];
						for (int i = 0, count = jd.Count; i < count; ++i) {
							JsonData file = jd [i];
							fileInfo.Add (file ["name"].ToString (), file ["size"].ToString ());
						}
					} else {
						Debug.Log ("获取3D文件信息出错：" + www.error);
						// After a failure the load may go on with the offline copy; without one,
						// error and isDone end it.
						offline = true;
						if (canOfflineLoad == false) {
							error = "获取3D文件信息出错，并且不能离线加载！";
							isDone = true;
						}
						yield break;
					}
					Debug.Log ("获取3D文件信息完成：" + www.text);
					// Saved so CheckVersionAndInternet can restore the list when the server cannot
					// be reached.
					Config.SetOption (fileinfoKey, JsonMapper.ToJson (fileInfo));
				}
			}

			/// <summary>
			/// Retries once a second, with no limit, until the request succeeds, then passes the
			/// data array to Data.SetNetRoomTypeData and starts the room-data download without
			/// waiting for it.
			/// </summary>
			static IEnumerator DownloadNetRoomTypeData(string id)
			{
				JsonData roomTypeData = null;
				UWWW www;
				while (true) {
					WWWForm form = new WWWForm ();
					form.AddField ("projectId", id);
					www = new UWWW (Config.url + Config.loadRoomTypeDataURL, form);
					Debug.Log ("开始下载户型数据");
					// Outside remote mode the main bundle's progress runs beside this, so progress
					// only rises here.
					while (www.isDone == false) {
						progress = Mathf.Max(progress, 0.03f + 0.03f * www.progress);
						yield return new WaitForEndOfFrame ();
					}
					progress = Mathf.Max(progress, 0.06f);
					if (!string.IsNullOrEmpty (www.error)) {
						Debug.LogError ("下载户型数据出错:" + www.error);
						yield return new WaitForSeconds (1);
						continue;
					}
					break;
				}
				Debug.Log ("户型数据下载完成:" + www.text);
				roomTypeData = JsonMapper.ToObject (www.text) ["data"];
				yield return UCoroutine.Start(Data.SetNetRoomTypeData(roomTypeData));
                UCoroutine.Start(DownloadNetRoomData(id));
            } 

			/// <summary>
			/// Same retry loop as the room-type request; addressFile becomes Manager.locationMap,
			/// or an empty string when reading it throws, and the data array goes to
			/// Data.SetNetRoomData.
			/// </summary>
			static IEnumerator DownloadNetRoomData(string id)
			{
				JsonData roomData = null;
				UWWW www;
				while (true) {
					WWWForm form = new WWWForm ();
					form.AddField ("projectId", id);
					www = new UWWW (Config.url + Config.loadRoomDataURL, form);
					Debug.Log ("开始下载房间数据");
					while (www.isDone == false) {
						yield return new WaitForEndOfFrame ();
					}
					if (!string.IsNullOrEmpty (www.error)) {
						Debug.LogError ("下载房间数据出错:" + www.error);
						yield return new WaitForSeconds (1);
						continue;
					}
					break;
				}
				Debug.Log ("房间数据下载完成：" + www.text);
				JsonData jd = JsonMapper.ToObject (www.text);
				try{
					Manager.locationMap = jd["addressFile"].ToString ();
				}catch{
					Manager.locationMap = string.Empty;
				}
				roomData = jd ["data"];
				yield return UCoroutine.Start (Data.SetNetRoomData(roomData));
			}

            /// <summary>
            /// Starts from the saved version and file list, pings the login endpoint, and only
            /// after a successful ping requests the current version and flags.
            /// </summary>
            static IEnumerator CheckVersionAndInternet(string id)
			{
                string configVersion = Config.GetOption(versionKey);
				version = configVersion;
				fileInfo = JsonMapper.ToObject<Dictionary<string, string>>(Config.GetOption(fileinfoKey));

				// offline stays true unless one of the pings succeeds.
				offline = true;
				int tryPingTimes = 0;
				while (true)
				{
					WWW ping = new WWW(Config.url + "user/appLogin.action");
					yield return ping;
					if(string.IsNullOrEmpty(ping.error))
					{
						offline = false;
						Debug.Log("ping 服务器成功");
						break;
					}
					Debug.LogError("ping 服务器失败:" + ping.error);
					// tryPingTimes goes 0, 1, 2, 3, so a fourth failure breaks out: four attempts
					// in all, with no delay between them.
					if(tryPingTimes < 3)
					{
						tryPingTimes ++;
						continue;
					}
					break;
				}
				
				if(offline == false)
				{
					WWWForm form = new WWWForm();
					form.AddField("projectId", Manager.projectID);
					string osName = "1";
					form.AddField("osName", osName);
					UWWW www = new UWWW(Config.url + Config.getVersionURL, form);
					Debug.Log("获取版本信息");
					yield return www.WaitComplete();
					if(string.IsNullOrEmpty(www.error))
					{
						JsonData jd = JsonMapper.ToObject(www.text);
						// If version, unityVersion or chooseFlag is missing, the empty catch skips
						// saving the version, though version may already hold the new value; only
						// vrFlag may be absent, and then defaults to false.
						try{
							version = jd["version"].ToString();
							Manager.frameworkVersion = jd["unityVersion"].ToString();
							Manager.showChoose = jd["chooseFlag"].ToString() == "1";
							try{
								Manager.activeVR =  jd["vrFlag"].ToString() == "1";
							}catch{
								Manager.activeVR = false;
							}
							
							Debug.Log("获取版本信息成功：" + www.text);
							Config.SetOption(versionKey, version);
						}catch{}
					}
					else
					{
						// A failed version request falls back to the saved version and to offline
						// mode.
						offline = true;
						version = configVersion;
						Debug.LogError("获取版本信息失败：" + www.error);
					}
				}
				// A saved "3" against a server "4", or any version "0", clears the cached bundle
				// folder and disables offline load, so "0" is saved below.
				if(version != configVersion || version == "0")
				{
					Cache.Clear(Config.assetBundleFolder);
					canOfflineLoad = false;
				}
				Config.SetOption(canOfflineLoadKey, canOfflineLoad ? "1" : "0");
            }

			/// <summary>
			/// Waits on a request and, once more than time seconds pass without completion, shows a
			/// dialog whose wording depends on canOfflineLoad; answering OK sets the timer back to
			/// zero.
			/// </summary>
			static IEnumerator TimeOutDialog(UWWW www, float time)
			{
				float t = 0;
				while(www.isDone == false)
				{
					t += Time.deltaTime;
					if(t > time)
					{
						if(canOfflineLoad)
						{
							Manager.DisplayDialog("网速过慢，请检查网络或直接离线加载.", "去查网络", "离线加载");
						}
						else
						{
							Manager.DisplayDialog("网络错误请检查网络.", "确定", string.Empty);
						}
						switch(Manager.dialogState)
						{
						case DialogState.Wait:
							yield return new WaitForEndOfFrame();
							break;
						case DialogState.OK:
							t = 0;
							break;
						case DialogState.Cancel:
							break;
						}
					}
					yield return new WaitForEndOfFrame();
				}
			}
			#endregion
		}
	}
}
