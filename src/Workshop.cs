using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public static class Workshop {
	/// <summary>
	/// Root folder for all packs. It ends with '/', so most paths below simply append a folder or
	/// file name to it.
	/// </summary>
	public static string WORKSHOP_LOC = Application.dataPath + "/Workshop/";

	/// <summary>
	/// App id passed to CreateItem and StartItemUpdate when an item is created and updated.
	/// </summary>
	private const uint STEAM_APP_ID = 0; //placeholder

	//SteamUGCQueryCompleted_t
	private static UGCQueryHandle_t m_UGCQueryHandle = new UGCQueryHandle_t();
	//SteamUGCRequestUGCDetailsResult_t
	private static PublishedFileId_t m_PublishedFileId;
	//SubmitItemUpdateResult_t
	private static UGCUpdateHandle_t m_UGCUpdateHandle = new UGCUpdateHandle_t();

	private static Callback<ItemInstalled_t> m_ItemInstalled;
	/// <summary>
	/// When true, a subscribe notification for an already installed item also runs
	/// TestItemInstalled, which leads to a full Workshop_Downloaded_Check and reload.
	/// </summary>
	public static bool b_TestItemInstalledOnSubscribed = true;
	/// <summary>
	/// Signature of the optional hook that receives the id of an item whose subscription was
	/// confirmed.
	/// </summary>
	public delegate void DelVoid_PublishedFileId_t(PublishedFileId_t publishedFileId);
	private static Callback<RemoteStoragePublishedFileSubscribed_t> m_RemoteStoragePublishedFileSubscribed;


	/// <summary>
	/// Call-result objects route the reply to each asynchronous SteamUGC call to its handler. A Set
	/// call only works on an object that has been created, and Init creates the create, submit and
	/// subscribe ones.
	/// </summary>
	private static CallResult<SteamUGCQueryCompleted_t> OnSteamUGCQueryCompletedCallResult;
	private static CallResult<SteamUGCRequestUGCDetailsResult_t> OnSteamUGCRequestUGCDetailsResultCallResult;
	private static CallResult<CreateItemResult_t> OnCreateItemResultCallResult;
	private static CallResult<SubmitItemUpdateResult_t> OnSubmitItemUpdateResultCallResult;
	private static CallResult<RemoteStorageSubscribePublishedFileResult_t> OnRemoteStorageSubscribePublishedFileResultCallResult;
	private static CallResult<RemoteStorageUnsubscribePublishedFileResult_t> OnRemoteStorageUnsubscribePublishedFileResultCallResult;

	/// <summary>
	/// Optional caller hook, invoked by OnRemoteStoragePublishedFileSubscribed only when the
	/// subscribed item is already installed; null means nobody is told.
	/// </summary>
	public static DelVoid_PublishedFileId_t OnRemoteStoragePublishedFileSubscribedFunc = null;

    /// <summary>
    /// Returns the whole text of the file, or the string "-1" when reading throws for any reason;
    /// the failure is only logged, so callers must check for "-1" themselves.
    /// </summary>
    public static string ReadFile(string file) {
        string result = "-1";
        try {
            result = File.ReadAllText (file);
        } catch {
			Debug.Log("Could not read file: " + file);
        }

        return result;
    }

    /// <summary>
    /// Hashes the file's text as returned by ReadFile, so an unreadable file yields the hash of the
    /// text "-1" rather than an error.
    /// </summary>
    public static string GetMD5_File(string file) {
        return GetMD5(ReadFile(file));
    }

    /// <summary>
    /// Returns the MD5 of the text as 32 lowercase hex characters.
    /// </summary>
    public static string GetMD5(string save) {
        string result = "-1";

        //Convert the input string to a byte array and compute the hash.
        using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create()) {
            // ASCII encoding turns every character outside ASCII into '?', so texts that differ
            // only in such characters produce the same hash.
            byte[] data = md5Hash.ComputeHash(System.Text.Encoding.ASCII.GetBytes(save));

			// BitConverter gives "0A-1B-..."; removing the dashes and lowering the case gives
			// "0a1b...".
			result = System.BitConverter.ToString(data).Replace("-", string.Empty).ToLower();
        }

        return result;
    }



	#region Load
	/// <summary>
	/// Loads a clip from an absolute path and names it after the file. Example: "/x/y/shot.wav"
	/// becomes "shot". The file name after the last '/' must contain a '.', since the result of
	/// IndexOf is used without a check.
	/// </summary>
	public static AudioClip LoadAudioFullPath(string path) {
		WWW www = new WWW("file://" + path);
		// Spins on the calling thread until the load finishes, so the clip is complete when
		// returned but the frame stalls meanwhile.
		while(!www.isDone) { }
		AudioClip result = www.GetAudioClip();
		string name = path.Substring(path.LastIndexOf("/") + 1);
		name = name.Substring(0, name.IndexOf("."));
		result.name = name;
		return result;
	}

	/// <summary>
	/// Like LoadAudioFullPath, but the path is relative to WORKSHOP_LOC and given without
	/// extension; ".wav" is appended. Example: "packA/shot" loads ".../Workshop//packA/shot.wav"
	/// and is named "shot".
	/// </summary>
	public static AudioClip LoadAudio(string path) {
		WWW www = new WWW("file://" + WORKSHOP_LOC + "/" + path + ".wav");
		while(!www.isDone) { }
		AudioClip result = www.GetAudioClip();
		string name = path.Substring(path.LastIndexOf("/") + 1);
		// Guards names with no '.', which the relative form normally has because ".wav" was never
		// part of path.
		if(name.IndexOf(".") != -1)
			name = name.Substring(0, name.IndexOf("."));
		result.name = name;
		return result;
	}

	/// <summary>
	/// Reads the image bytes from an absolute path and decodes them. The 2x2 size is only a
	/// starting size that LoadImage replaces with the image's own size.
	/// </summary>
	public static Texture2D LoadTextureFullPath(string path) {
		byte[] fileData = System.IO.File.ReadAllBytes(path);
		Texture2D result = new Texture2D(2, 2);
		result.LoadImage(fileData);

		//Name
		int lastSlashIndex = path.LastIndexOf("/");
		// The name is only set for paths containing '/'. It stops at the first '.', so
		// "C:/a/tree.big.png" is named "tree"; a path using only backslashes keeps the default
		// name.
		if(lastSlashIndex != -1) {
			string textureName = path.Substring(lastSlashIndex + 1);
			if(textureName.IndexOf('.') != -1)
				textureName = textureName.Substring(0, textureName.IndexOf('.'));
			result.name = textureName;
		}

		// Every texture loader in this class ends with FixTransparency, so fully transparent
		// pixels never keep arbitrary colour.
		FixTransparency(result);
		return result;
	}

	public static Texture2D LoadTexture(string path) {
		// The path is relative to WORKSHOP_LOC and must include its extension; the texture is not
		// given a name here.
		byte[] fileData = System.IO.File.ReadAllBytes(WORKSHOP_LOC + path);
		Texture2D result = new Texture2D(2, 2);
		result.LoadImage(fileData);
		FixTransparency(result);
		return result;
	}

	public static Texture2D LoadTexture(byte[] byteArr) {
		Texture2D result = new Texture2D(2, 2);
		result.LoadImage(byteArr);
		FixTransparency(result);
		return result;
	}

	/// <summary>
	/// Rewrites the colour of every fully transparent pixel while leaving its alpha at 0: the
	/// colour becomes black, or is copied from the first opaque-enough neighbour found. Filtering
	/// that blends a border pixel with its transparent neighbours then picks up a matching colour
	/// instead of black.
	/// </summary>
	public static void FixTransparency(Texture2D texture) {
		Color32[] colors = texture.GetPixels32();
		int width = texture.width;
		int height = texture.height;

		for(int y = 0; y < height; y++) {
			for(int x = 0; x < width; x++) {
				// Pixel arrays are stored row by row, so index = y * width + x; for a 4-wide
				// texture, (x=1, y=2) is index 9.
				int pixelIndex = y * width + x;
				Color32 pixel = colors[pixelIndex];
				// Only alpha exactly 0 is treated; any pixel with alpha 1 or more is left as it
				// is.
				if(pixel.a == 0) {
					pixel.r = 0;
					pixel.g = 0;
					pixel.b = 0;

					//Apply Aliasing around transparent areas. Just look in all four directions for a colored pixel. We aren't checking corners.
					//Basic comparisons are less expensive than these nested "if" statements.
					//Left
					bool hasAdjacent = false;
					// Neighbours are tried left, right, below, above; the first one whose alpha is
					// not 0 supplies the colour and the remaining tests are skipped. The bounds
					// checks keep edge pixels from reading across a row end or outside the array.
					if(!hasAdjacent && x > 0)
						hasAdjacent = TryAdjacent(ref pixel, colors[pixelIndex - 1]);
					//Right
					if(!hasAdjacent && x < width - 1)
						hasAdjacent = TryAdjacent(ref pixel, colors[pixelIndex + 1]);
					//Bottom
					if(!hasAdjacent && y > 0)
						hasAdjacent = TryAdjacent(ref pixel, colors[pixelIndex - width]);
					//Top
					if(!hasAdjacent && y < height - 1)
						hasAdjacent = TryAdjacent(ref pixel, colors[pixelIndex + width]);

					// Color32 is a struct, so the edited copy has to be stored back into the
					// array.
					colors[pixelIndex] = pixel;
				}
			}
		}

		// Apply is needed to push the edited pixels to the GPU copy used for rendering.
		texture.SetPixels32(colors);
		texture.Apply();
	}
	/// <summary>
	/// Copies only the neighbour's RGB into pixel, through the ref parameter, and reports whether
	/// it did; a neighbour that is itself fully transparent is refused.
	/// </summary>
	private static bool TryAdjacent(ref Color32 pixel, Color32 adjacent) {
		if(adjacent.a == 0) return false;
		pixel.r = adjacent.r;
		pixel.g = adjacent.g;
		pixel.b = adjacent.b;
		return true;
	}
	#endregion



	#region LoadAll
	/// <summary>
	/// Lists the names of the user's own pack folders: "tmp", the upload staging folder, is
	/// skipped, and so is every folder starting with '_', the downloaded copies.
	/// </summary>
	public static List<string> GetUserPacks() {
		string baseDirectory = WORKSHOP_LOC;
		DirectoryInfo di = new DirectoryInfo(baseDirectory);
		DirectoryInfo[] directories = di.GetDirectories();

		List<string> result = new List<string>();
		for(int i = 0; i < directories.Length; i++) {
			if(directories[i].Name == "tmp") continue;
			if(directories[i].Name[0] == '_') continue;
			result.Add(directories[i].Name);
		}

		return result;
	}

	/// <summary>
	/// Must be called before any upload or Is_Downloaded call, since those Set call results on the
	/// objects created here.
	/// </summary>
	public static void Init() {
		Debug.Log("Workshop.Init();");
		OnCreateItemResultCallResult = CallResult<CreateItemResult_t>.Create(OnCreateItemResult);
		OnSubmitItemUpdateResultCallResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItemUpdateResult);
		OnRemoteStorageSubscribePublishedFileResultCallResult = CallResult<RemoteStorageSubscribePublishedFileResult_t>.Create(OnRemoteStorageSubscribePublishedFileResult);
	}

	/// <summary>
	/// Scans every pack folder and adds any item not yet registered to the shared lists, so calling
	/// it again only adds what is new. Folders starting with '_' are queued first; when two entries
	/// match later in ClearDuplicates, the earlier one, from a downloaded copy, is the one kept.
	/// </summary>
	public static void LoadAll(bool checkWorkshop = true) {
		//Map subfolders
		if(!Directory.Exists(WORKSHOP_LOC)) {
			// A missing root would make GetDirectories below throw, so it is created empty first.
			Directory.CreateDirectory(WORKSHOP_LOC);
		}
		string baseDirectory = WORKSHOP_LOC;
		List<DirectoryInfo> load_workshopPacks = new List<DirectoryInfo>();
		//Search for Workshop Downloads First. ("_wID") Search in alphabetical order to be deterministic.
		foreach(DirectoryInfo di in new DirectoryInfo(baseDirectory).GetDirectories()) {
			// The first character is read directly, which relies on folder names never being
			// empty.
			if(di.Name[0] != '_') continue;
			load_workshopPacks.Add(di);
		}
		//Then the user's packs.  Search in alphabetical order to be deterministic.
		foreach(DirectoryInfo di in new DirectoryInfo(baseDirectory).GetDirectories()) {
			// The second pass takes the rest, including "tmp", which is dropped in the loop below.
			if(di.Name[0] == '_') continue;
			load_workshopPacks.Add(di);
		}

		//Process the sorted packs.
		foreach(DirectoryInfo di in load_workshopPacks) {
			//--Directory Checks--
			//Does the folder still exist?
			if(!Directory.Exists(WORKSHOP_LOC + di.Name)) continue;
			//Don't Load "tmp" folder
			if(di.Name == "tmp") continue;

			//Load the units (.hku) first, so a unit's own .ini is not read as a ninja below.
			FileInfo[] hkuInfo = di.GetFiles("*.hku");
			// Units are keyed by the file name without ".hku"; anything already registered under
			// the same folder and name is skipped.
			for(int i = 0; i < hkuInfo.Length; i++) {
				// Example: "knight.hku" gives the name "knight".
				string name = hkuInfo[i].Name.Substring(0, hkuInfo[i].Name.Length - ".hku".Length);
				if(IsAlreadyLoaded(di.Name, name))
					continue;
				Debug.Log("Loading Workshop: " + di.Name + "; " + hkuInfo[i].Name);
				// A unit whose constructor throws is skipped silently and nothing is added for it.
				try {
					workshopUnitInfoList.Add(new Workshop_UnitInfo(di.Name, name));
				} catch {
				}
			}

			//Load Ini extensions, within this directory.
			FileInfo[] info = di.GetFiles("*.ini");
			// Each .ini becomes a ninja entry keyed by folder and file name without ".ini". A
			// failing constructor is swallowed, just as for units.
			for(int i = 0; i < info.Length; i++) {
				string parent = di.Name;
				string name = info[i].Name.Substring(0, info[i].Name.Length - ".ini".Length);

				//Skip If Already Loaded
				if(IsAlreadyLoaded(parent, name))
					continue;

				//Else Load
				Debug.Log("Loading Workshop: " + parent + "; " + info[i].Name);

				//Parse the ini file and add to the lists. The constructor does that automatically.
				try {
					Workshop_Ninja newWorkshop_Ninja = new Workshop_Ninja(di.Name, info[i].Name.Substring(0, info[i].Name.Length - 4));
					workshopNinjaList.Add(newWorkshop_Ninja);
				} catch {
				}
			}
		}

		// Runs once after all folders are read, so duplicates across different folders are removed
		// before the rest of the game is told to refresh.
		ClearDuplicates();

		GameSettings.RecheckWorkshop();
		WorkshopScene.Refresh();

		//Trigger Secondary Loading
		UnitInfo.LoadWorkshopUnits();
	}

	/// <summary>
	/// Removes every later entry that Equals_Deep reports equal to an earlier one, in each list
	/// separately; the first occurrence always stays.
	/// </summary>
	private static void ClearDuplicates() {
		for(int x = 0; x < workshopNinjaList.Count; x++) {
			Workshop_Ninja a = workshopNinjaList[x];

			for(int y = x + 1; y < workshopNinjaList.Count; y++) {
				Workshop_Ninja b = workshopNinjaList[y];

				if(a.Equals_Deep(b)) {
					Debug.Log("Workshop - Found Duplicate: " + b.GetWorkshopName());
					// After RemoveAt the next entry shifts into index y, so y is decremented to
					// test it too. Example: [A, B, A2] where A matches A2: x=0, y=2 removes A2 and
					// leaves [A, B].
					workshopNinjaList.RemoveAt(y);
					y--;
					continue;
				}
			}
		}

		for(int x = 0; x < workshopUnitInfoList.Count; x++) {
			Workshop_UnitInfo a = workshopUnitInfoList[x];

			for(int y = x + 1; y < workshopUnitInfoList.Count; y++) {
				Workshop_UnitInfo b = workshopUnitInfoList[y];

				if(a.Equals_Deep(b)) {
					Debug.Log("Workshop - Found Duplicate: " + b.GetWorkshopName());
					workshopUnitInfoList.RemoveAt(y);
					y--;
					continue;
				}
			}
		}
	}

	/// <summary>
	/// Collects the distinct content types declared by "Type=" lines in the folder's .hku files;
	/// values other than the five known types are ignored.
	/// </summary>
	public static string[] GetTags(string folder) {
		List<string> result = new List<string>();

		DirectoryInfo dir = new DirectoryInfo(WORKSHOP_LOC + folder);
		FileInfo[] info = dir.GetFiles("*.hku");
		for(int i = 0; i < info.Length; i++) {
			string[] itemFile = System.IO.File.ReadAllLines(WORKSHOP_LOC + "/" + dir.Name + "/" + info[i].Name);
			foreach(string v in itemFile) {
				// Splitting on '=' puts the key in [0] and the text up to the next '=' in [1], so
				// "Type=Armor" gives "Armor".
				string[] tag_val = v.Split(new string[] { "=" }, System.StringSplitOptions.None);
				switch(tag_val[0]) {
					case "Type":
						switch(tag_val[1]) {
							case "Knight":
							case "Weapon":
							case "Helmet":
							case "Secondary":
							case "Armor":
								// Each type is added once, however many files declare it, in the
								// order first seen.
								if(result.IndexOf(tag_val[1]) == -1)
									result.Add(tag_val[1]);
								break;
						}
						break;
				}
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Builds one "Type: Name" line per .hku file in the folder, using that file's last valid Type
	/// and Name lines.
	/// </summary>
	public static string GetDescription(string folder) {
		string result = string.Empty;

		DirectoryInfo dir = new DirectoryInfo(WORKSHOP_LOC + folder);
		FileInfo[] info = dir.GetFiles("*.hku");
		for(int i = 0; i < info.Length; i++) {
			string[] itemFile = System.IO.File.ReadAllLines(WORKSHOP_LOC + "/" + dir.Name + "/" + info[i].Name);
			// Defaults apply when a file has no usable line: type "Weapon" and the file name
			// without extension. Example: a file "cap.hku" holding "Type=Helmet" and "Name=Cap"
			// adds "Helmet: Cap\n".
			string contentType = "Weapon";
			string name = info[i].Name.Substring(0, info[i].Name.Length - ".hku".Length);
			foreach(string v in itemFile) {
				string[] tag_val = v.Split(new string[] { "=" }, System.StringSplitOptions.None);
				switch(tag_val[0]) {
					case "Type":
						switch(tag_val[1]) {
							case "Knight":
							case "Weapon":
							case "Secondary":
							case "Helmet":
							case "Armor":
								contentType = tag_val[1];
								break;
						}
						break;
					case "Name":
						name = tag_val[1];
						break;
				}
			}

			result += contentType + ": " + name + "\n";
		}

		return result;
	}

	/// <summary>
	/// Makes the "_&lt;id&gt;" folders match Steam's subscription list: installed subscribed items
	/// are copied in, folders of items no longer listed are unregistered and deleted, and then
	/// everything is reloaded.
	/// </summary>
	private static void Workshop_Downloaded_Check() {
		// The count sizes the array so that GetSubscribedItems can fill in every subscribed id.
		int num = (int)SteamUGC.GetNumSubscribedItems();
		PublishedFileId_t[] PublishedFileIDs = new PublishedFileId_t[num];
		SteamUGC.GetSubscribedItems(PublishedFileIDs, (uint)PublishedFileIDs.Length);

		List<string> downloadedFileIDs = new List<string>();

		foreach(PublishedFileId_t v in PublishedFileIDs) {
			ulong SizeOnDisk;
			string Folder;
			uint Timestamp;
			// The folder name is read into a buffer of 1024 characters; the returned flag is true
			// only when Steam reports the item installed.
			bool Downloaded = SteamUGC.GetItemInstallInfo(v, out SizeOnDisk, out Folder, 1024, out Timestamp);
			if(Downloaded) { //File Exists
				// Only files that differ or are missing are copied, so repeating this for an
				// up-to-date item costs file comparisons but no writes.
				bool copyResult = CopyDirectory(Folder, "_" + v);
				if(copyResult) {
					downloadedFileIDs.Add("_" + v);
				} else {
					Debug.Log(v + " subscribed but Steam didn't download it yet");
				}
			} else { //Not Finished Downloading yet
				Debug.Log(v + " not yet downloaded");
			}
		}

		//GetSubscribed... is prone to race conditions. Sometimes the item isn't
		//in the list but it is downloaded anyway. I assume this is because
		//SteamUcG.UnsubscribeItem() isn't instant so the item is still downloaded
		//but not in the list of subscribed steam items.

		//Identifying items that are in the downloaded folder, but not in the
		//subscribed list of steam items can be used instead to identify items that
		//were Unsubscribed. This method has the advantage that it looks at the downloaded
		//files, so an item is guaranteed to be removed as a subscribed item. With the
		//old method, an item is removed as a subscribed item first, and is removed from the
		//downloaded directory second (which causes problems).

		//Check for Steam Workshop Unsubscribes
		string baseDirectory = WORKSHOP_LOC;
		DirectoryInfo[] directories = new DirectoryInfo(baseDirectory).GetDirectories();
		for(int i = 0; i < directories.Length; i++) {
			// A '_' folder whose id was not just copied counts as unsubscribed. Its entries are
			// removed from the lists before the folder is deleted, so nothing stays registered
			// from files that are gone.
			if(downloadedFileIDs.IndexOf(directories[i].Name) == -1 && directories[i].Name[0] == '_') {
				//When finding a file for deletion, remove from Dictionary by checking for each unlockable we have loaded.
				FileInfo[] info = directories[i].GetFiles("*.hku");
				string lostText = string.Empty;
				foreach(FileInfo v in info) {
					lostText += v.Name + "; ";
					// Four characters are cut to drop ".hku".
					DeleteIfAlreadyLoaded(directories[i].Name, v.Name.Substring(0, v.Name.Length - 4));
				}
				foreach(FileInfo v in directories[i].GetFiles("*.ini")) {
					DeleteIfAlreadyLoaded(directories[i].Name, v.Name.Substring(0, v.Name.Length - ".ini".Length));
				}
				Debug.Log("Workshop Unsubscribed: " + directories[i].Name + "; " + lostText);
				//Delete File Locally
				directories[i].Delete(true);
			}
		}

		//Check For Workshop Downloads
		LoadAll(false);
	}

	/// <summary>
	/// Only logs a marker line.
	/// </summary>
	public static void Upload_Test() {
		Debug.Log("######## UPLOAD TEST");
	}

	/// <summary>
	/// Inspects only the first subscribed item: it logs the item's install information and asks
	/// Steam to download it again when it is not installed.
	/// </summary>
	private static void Download_Test() {
		PublishedFileId_t[] PublishedFileIDs = new PublishedFileId_t[1];
		uint subscribedItems = SteamUGC.GetSubscribedItems(PublishedFileIDs, (uint)PublishedFileIDs.Length);
		m_PublishedFileId = PublishedFileIDs[0];
		Debug.Log("SteamUGC.GetSubscribedItems(" + PublishedFileIDs + ", (uint)PublishedFileID.Length) : " + subscribedItems + " -- " + PublishedFileIDs[0]);

		ulong SizeOnDisk;
		string Folder;
		uint Timestamp;
		bool Downloaded = SteamUGC.GetItemInstallInfo(m_PublishedFileId, out SizeOnDisk, out Folder, 1024, out Timestamp);
		Debug.Log("GetItemInstallInfo(m_PublishedFileId, out SizeOnDisk, out Folder, 1024) : " + Downloaded + " -- " + SizeOnDisk + " -- " + Folder + " -- " + Timestamp);

		//If false, force re-downloading
		if(!Downloaded) {
			// The second argument asks Steam to give this download high priority.
			SteamUGC.DownloadItem(m_PublishedFileId, true);
		}
	}

	//SteamUGCQueryCompleted_t
	public static void OnSteamUGCQueryCompleted(SteamUGCQueryCompleted_t pCallback, bool bIOFailure) {
		// Only logs the query result; nothing else reads it.
		Debug.Log("[" + SteamUGCQueryCompleted_t.k_iCallback + " - SteamUGCQueryCompleted_t] - " + pCallback.m_handle + " -- " + pCallback.m_eResult + " -- " + pCallback.m_unNumResultsReturned + " -- " + pCallback.m_unTotalMatchingResults + " -- " + pCallback.m_bCachedData);
	}

	//SteamUGCRequestUGCDetailsResult_t
	public static void OnSteamUGCRequestUGCDetailsResult(SteamUGCRequestUGCDetailsResult_t pCallback, bool bIOFailure) {
		// Only logs the returned item details, field by field.
		Debug.Log("[" + SteamUGCRequestUGCDetailsResult_t.k_iCallback + " - SteamUGCRequestUGCDetailsResult_t] - " + pCallback.m_details + " -- " + pCallback.m_bCachedData);

		Debug.Log(
			pCallback.m_details.m_nPublishedFileId + " -- "
			+ pCallback.m_details.m_eResult + " -- "
			+ pCallback.m_details.m_eFileType + " -- "
			+ pCallback.m_details.m_nCreatorAppID + " -- "
			+ pCallback.m_details.m_nConsumerAppID + " -- "
			+ pCallback.m_details.m_rgchTitle + " -- "
			+ pCallback.m_details.m_rgchDescription + " -- "
			+ pCallback.m_details.m_ulSteamIDOwner + " -- "
			+ pCallback.m_details.m_rtimeCreated + " -- "
			+ pCallback.m_details.m_rtimeUpdated + " -- "
			+ pCallback.m_details.m_rtimeAddedToUserList + " -- "
			+ pCallback.m_details.m_eVisibility + " -- "
			+ pCallback.m_details.m_bBanned + " -- "
			+ pCallback.m_details.m_bAcceptedForUse + " -- "
			+ pCallback.m_details.m_bTagsTruncated + " -- "
			+ pCallback.m_details.m_rgchTags + " -- "
			+ pCallback.m_details.m_hFile + " -- "
			+ pCallback.m_details.m_hPreviewFile + " -- "
			+ pCallback.m_details.m_pchFileName + " -- "
			+ pCallback.m_details.m_nFileSize + " -- "
			+ pCallback.m_details.m_nPreviewFileSize + " -- "
			+ pCallback.m_details.m_rgchURL + " -- "
			+ pCallback.m_details.m_unVotesUp + " -- "
			+ pCallback.m_details.m_unVotesDown + " -- "
			+ pCallback.m_details.m_flScore + " -- "
			+ pCallback.m_details.m_unNumChildren
		);
	}

	/* On Upload */
	//CreateItemResult_t
	public static void OnCreateItemResult(CreateItemResult_t pCallback, bool bIOFailure) {
		// Reply to CreateItem from Try_Upload_Workshop_Pack; the pack folder, name and callbacks
		// it uses were stored there.
		Debug.Log("[" + CreateItemResult_t.k_iCallback + " - CreateItemResult_t] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId + " -- " + pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement);
		// The new item's id is kept in the shared field, which the subscribe and unsubscribe
		// replies overwrite later.
		m_PublishedFileId = pCallback.m_nPublishedFileId;
		// A pending legal agreement is reported as a failure, and none of the update steps run.
		if(pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement) {
			TryUploadFailure("User needs to accept Workshop Legal Agreement");
		} else {
			// The default branch, although written first, handles every result not listed below,
			// including success; C# switch order does not affect matching.
			switch(pCallback.m_eResult) {
				default: {
					// The update handle gathers all the Set* calls below and is sent as a whole by
					// SubmitItemUpdate.
					m_UGCUpdateHandle = SteamUGC.StartItemUpdate((AppId_t)STEAM_APP_ID, m_PublishedFileId);

					//Copy Target Workshop folder to "_workshop_id" folder, to include this item as up-to-date (that way we don't download it again!)
					Directory.CreateDirectory(WORKSHOP_LOC + "_" + m_PublishedFileId);
					// Stored so that OnSubmitItemUpdateResult can pass the id to the success
					// callback.
					workshopPackUploadId = m_PublishedFileId;
					DirectoryInfo tmpInfo = new DirectoryInfo(WORKSHOP_LOC + workshopPackFolder);
					FileInfo[] tmpFiles = tmpInfo.GetFiles();
					for(int i = 0; i < tmpFiles.Length; i++) {
						// The preview is kept out of the uploaded content, as Unity .meta files
						// are, and is set separately below.
						if(tmpFiles[i].Name == "preview.jpg") continue; //We don't need this in the workshop item, And we can't move it because it is also needed in case we delete it
						if(tmpFiles[i].Extension == ".meta") continue;
						tmpFiles[i].CopyTo(WORKSHOP_LOC + "_" + m_PublishedFileId + "/" + tmpFiles[i].Name, true);
					}

					SteamUGC.SetItemTitle(m_UGCUpdateHandle, workshopPackName);
					// The pack name is used for both the title and the description.
					SteamUGC.SetItemDescription(m_UGCUpdateHandle, workshopPackName);
					SteamUGC.SetItemVisibility(m_UGCUpdateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
					SteamUGC.SetItemTags(m_UGCUpdateHandle, new string[] { "Ninja" });
					SteamUGC.SetItemContent(m_UGCUpdateHandle, WORKSHOP_LOC + "_" + m_PublishedFileId);
					// Without a preview.jpg in the pack, the shared defaultPreview.jpg is sent,
					// which MakeSureDefaultPreviewExists creates.
					if(new FileInfo(WORKSHOP_LOC + workshopPackFolder + "/preview.jpg").Exists) {
						SteamUGC.SetItemPreview(m_UGCUpdateHandle, WORKSHOP_LOC + workshopPackFolder + "/preview.jpg");
					} else {
						SteamUGC.SetItemPreview(m_UGCUpdateHandle, WORKSHOP_LOC + "defaultPreview.jpg");
					}

					Debug.Log("Beginning upload...");

					// The reply arrives later in OnSubmitItemUpdateResult through the call result
					// set here.
					SteamAPICall_t handle_SteamUGC_SubmitItemUpdate = SteamUGC.SubmitItemUpdate(m_UGCUpdateHandle, "Upload");
					OnSubmitItemUpdateResultCallResult.Set(handle_SteamUGC_SubmitItemUpdate);

					//Subscribe to this workshop item after uploading to prevent loop on OnItemSubscribe
					Debug.Log("Subscribing to " + m_PublishedFileId);
					// Subscribing makes the uploader's own "_<id>" folder count as subscribed, so
					// Workshop_Downloaded_Check keeps it instead of deleting it.
					SteamAPICall_t handle_SteamUGC_SubscribeItem = SteamUGC.SubscribeItem(m_PublishedFileId);
					OnRemoteStorageSubscribePublishedFileResultCallResult.Set(handle_SteamUGC_SubscribeItem);
				}
				break;
				// These three results each map to a readable message for the failure callback.
				case EResult.k_EResultInsufficientPrivilege:
				TryUploadFailure("The user creating the item is currently banned in the community. ");
				break;
				case EResult.k_EResultTimeout:
				TryUploadFailure("The operation took longer than expected, try again");
				break;
				case EResult.k_EResultNotLoggedOn:
				TryUploadFailure("This user is not currently logged into Steam.");
				break;
			}
		}
	}

	//SubmitItemUpdateResult_t
	public static void OnSubmitItemUpdateResult(SubmitItemUpdateResult_t pCallback, bool bIOFailure) {
		Debug.Log("[" + SubmitItemUpdateResult_t.k_iCallback + " - SubmitItemUpdateResult_t] - " + pCallback.m_eResult + " -- " + pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement);

		// Success requires both no I/O failure and an OK result; anything else goes to the failure
		// callback with the result code.
		if(!bIOFailure && pCallback.m_eResult == EResult.k_EResultOK) {
			TryUploadSuccess(workshopPackUploadId.ToString());
		} else {
			TryUploadFailure("Upload failure " + pCallback.m_eResult);
		}
	}

	public static void OnItemInstalled(ItemInstalled_t pCallback) {
		Debug.Log("[" + ItemInstalled_t.k_iCallback + " - ItemInstalled_t] - " + pCallback.m_unAppID + " -- " + pCallback.m_nPublishedFileId);
		// Reacts to Steam's install notice by checking the install state directly.
		TestItemInstalled(pCallback.m_nPublishedFileId);
	}

	/// <summary>
	/// Wraps GetItemInstallInfo and returns only its installed flag.
	/// </summary>
	public static bool IsItemInstalled(PublishedFileId_t m_nPublishedFileId) {
		ulong SizeOnDisk;
		string Folder;
		uint Timestamp;
		bool Downloaded = SteamUGC.GetItemInstallInfo(m_nPublishedFileId, out SizeOnDisk, out Folder, 1024, out Timestamp);
		if(Downloaded) {
			return true;
		} else {
			return false;
		}
	}

	//We want to auto-call this function if item was downloaded, but ItemInstalled never occurs.
	private static void TestItemInstalled(PublishedFileId_t m_nPublishedFileId) {
		ulong SizeOnDisk;
		string Folder;
		uint Timestamp;
		// Once installed, the whole download check and reload runs; otherwise the same test is
		// rescheduled every 0.5 seconds for as long as Steam reports the item not installed.
		bool Downloaded = SteamUGC.GetItemInstallInfo(m_nPublishedFileId, out SizeOnDisk, out Folder, 1024, out Timestamp);
		if(Downloaded) {
			Workshop_Downloaded_Check();
		} else {
			CodeMonkey.Utils.FunctionTimer.Create(() => {
				TestItemInstalled(m_nPublishedFileId);
			}, 0.5f);
		}
	}

	/// <summary>
	/// Handles Steam's notice that an item was subscribed. An installed item triggers the install
	/// test, when the flag allows, and the caller's hook; otherwise a download is requested.
	/// </summary>
	private static void OnRemoteStoragePublishedFileSubscribed(RemoteStoragePublishedFileSubscribed_t pCallback) {
		Debug.Log("[" + RemoteStoragePublishedFileSubscribed_t.k_iCallback + " - RemoteStoragePublishedFileSubscribed_t] - " + pCallback.m_nAppID + " -- " + pCallback.m_nPublishedFileId);

		ulong SizeOnDisk;
		string Folder;
		uint Timestamp;
		bool Downloaded = SteamUGC.GetItemInstallInfo(pCallback.m_nPublishedFileId, out SizeOnDisk, out Folder, 1024, out Timestamp);
		if(Downloaded) {
			if(b_TestItemInstalledOnSubscribed) {
				TestItemInstalled(pCallback.m_nPublishedFileId);
			}
			if(OnRemoteStoragePublishedFileSubscribedFunc != null) {
				OnRemoteStoragePublishedFileSubscribedFunc(pCallback.m_nPublishedFileId);
			}
		} else {
			// High priority is asked for; completion then comes back through the install path.
			SteamUGC.DownloadItem(pCallback.m_nPublishedFileId, true);
		}
	}

	public static void OnRemoteStorageSubscribePublishedFileResult(RemoteStorageSubscribePublishedFileResult_t pCallback, bool bIOFailure) {
		Debug.Log("[" + RemoteStorageSubscribePublishedFileResult_t.k_iCallback + " - RemoteStorageSubscribePublishedFileResult] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId);
		// Only logs and records the id in the shared field.
		m_PublishedFileId = pCallback.m_nPublishedFileId;
	}

	public static void OnRemoteStorageUnsubscribePublishedFileResult(RemoteStorageUnsubscribePublishedFileResult_t pCallback, bool bIOFailure) {
		Debug.Log("[" + RemoteStorageUnsubscribePublishedFileResult_t.k_iCallback + " - RemoteStorageUnsubscribePublishedFileResult] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId);
		m_PublishedFileId = pCallback.m_nPublishedFileId;
	}

	/// <summary>
	/// Copies the top-level files of an absolute source folder into WORKSHOP_LOC + newName,
	/// creating it if needed; subfolders are not copied. Returns false only when the source folder
	/// is missing.
	/// </summary>
	private static bool CopyDirectory(string Folder, string newName) {
		// Get the subdirectories for the specified directory.
		DirectoryInfo dir = new DirectoryInfo(Folder);

		if(!dir.Exists) {
			Debug.Log("Source directory does not exist or could not be found: " + Folder);
			return false;
		}

		// If the destination directory doesn't exist, create it.
		if(!Directory.Exists(WORKSHOP_LOC + newName)) {
			Directory.CreateDirectory(WORKSHOP_LOC + newName);
		}

		// Get the files in the directory and copy them to the new location.
		FileInfo[] files = dir.GetFiles();
		// Files whose bytes already match are skipped; differing or missing files are copied with
		// overwrite.
		foreach(FileInfo file in files) {
			FileInfo targetPath = new FileInfo(WORKSHOP_LOC + newName + "/" + file.Name);
			if(targetPath.Exists) {
				if(FileEquals(file.FullName, targetPath.FullName)) {
					continue;
				} else {
					file.CopyTo(WORKSHOP_LOC + newName + "/" + file.Name, true);
				}
			} else {
				file.CopyTo(WORKSHOP_LOC + newName + "/" + file.Name, true);
			}
		}

		return true;
	}

	/// <summary>
	/// Reads both files whole into memory and compares them byte by byte; different lengths mean
	/// unequal without a byte comparison.
	/// </summary>
	public static bool FileEquals(string path1, string path2) {
		byte[] file1 = System.IO.File.ReadAllBytes(path1);
		byte[] file2 = System.IO.File.ReadAllBytes(path2);
		if(file1.Length == file2.Length) {
			for(int i = 0; i < file1.Length; i++) {
				if(file1[i] != file2[i]) {
					return false;
				}
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Copies a file into targetPath, optionally renamed while keeping its extension. Example:
	/// "thumb.jpg" with new name "preview" becomes "preview.jpg".
	/// </summary>
	private static void CopyFile(string sourcePath, string targetPath, string newFileNameNoExt = "") {
		FileInfo sourceFile = new FileInfo(sourcePath);
		if(newFileNameNoExt == string.Empty) {
			// With no new name the last four characters are cut, which assumes a three-letter
			// extension such as ".png"; "a.png" then keeps the name "a".
			newFileNameNoExt = sourceFile.Name.Substring(0, sourceFile.Name.Length - 4);
		}
		sourceFile.CopyTo(targetPath + "/" + newFileNameNoExt + sourceFile.Extension, true);
	}
	/// <summary>
	/// Copies a file into targetPath under a name not yet taken there, and returns that name minus
	/// its last four characters.
	/// </summary>
	private static string CopyFile_DontOverwrite(string sourcePath, string targetPath, string newFileName = "") {
		FileInfo sourceFile = new FileInfo(sourcePath);
		if(newFileName == string.Empty) {
			newFileName = sourceFile.Name;
		}

		int i = 2;
		// Candidates are built from the source file's own name plus a counter: if "a.png" exists,
		// "a2.png" is tried next, then "a3.png", and so on.
		while(new FileInfo(targetPath + "/" + newFileName).Exists) {
			newFileName = sourceFile.Name.Substring(0, sourceFile.Name.Length - 4) + (i++) + sourceFile.Extension;
		}

		sourceFile.CopyTo(targetPath + "/" + newFileName, true);

		return newFileName.Substring(0, newFileName.Length - 4);
	}

	/// <summary>
	/// Reports whether "_&lt;id&gt;" exists locally. If it does not, subscribing is requested
	/// unless Steam already lists the item as subscribed, and false is returned in both cases so
	/// the caller keeps waiting.
	/// </summary>
	public static bool Is_Downloaded(string workshopId) {
		DirectoryInfo dir = new DirectoryInfo(WORKSHOP_LOC + "_" + workshopId);
		if(!dir.Exists) {
			int num = (int)SteamUGC.GetNumSubscribedItems();
			PublishedFileId_t[] PublishedFileIDs = new PublishedFileId_t[num];
			SteamUGC.GetSubscribedItems(PublishedFileIDs, (uint)PublishedFileIDs.Length);

			//Are you already subscribed to this item? If so, don't re subscribe (Possible infinate loop) -> Nothing to do but wait.
			foreach(PublishedFileId_t v in PublishedFileIDs) {
				// Prepending string.Empty turns the id into its decimal text so it can be compared
				// with workshopId.
				if(workshopId == string.Empty + v) {
					return false;
				}
			}
			//Download any subscribed items.
			SteamAPICall_t handle_SteamUGC_SubscribeItem = SteamUGC.SubscribeItem((PublishedFileId_t)ulong.Parse(workshopId));
			OnRemoteStorageSubscribePublishedFileResultCallResult.Set(handle_SteamUGC_SubscribeItem);
			return false;
		} else {
			return true;
		}
	}

	public delegate void DelMessageFunc(string message);
	/// <summary>
	/// Caller callbacks for the current upload, stored by Try_Upload_Workshop_Pack and called from
	/// the Steam replies.
	/// </summary>
	private static DelMessageFunc TryUploadSuccess;
	private static DelMessageFunc TryUploadFailure;

	private static string workshopPackFolder;
	private static string workshopPackName;
	/// <summary>
	/// Id of the most recently created item, passed to the success callback as text.
	/// </summary>
	public static PublishedFileId_t workshopPackUploadId;

	/// <summary>
	/// Starts an upload of WORKSHOP_LOC + folder. The folder, name and callbacks are kept in static
	/// fields, so a second call before the first upload finishes replaces them.
	/// </summary>
	public static void Try_Upload_Workshop_Pack(string folder, string packName, DelMessageFunc success, DelMessageFunc failure) {
		if(!new DirectoryInfo(WORKSHOP_LOC + folder).Exists) {
			Debug.Log("Folder doesnt exist");
			failure("Folder doesn't exist");
			return;
		}

		// These must be set before CreateItem, because OnCreateItemResult reads them when Steam
		// replies.
		workshopPackFolder = folder;
		workshopPackName = packName;
		TryUploadSuccess = success;
		TryUploadFailure = failure;

		SteamAPICall_t handle_SteamUGC_CreateItem = SteamUGC.CreateItem((AppId_t)STEAM_APP_ID, EWorkshopFileType.k_EWorkshopFileTypeCommunity);
		OnCreateItemResultCallResult.Set(handle_SteamUGC_CreateItem);
	}

	/// <summary>
	/// Stages a unit folder for upload: empties "tmp", copies the unit's top-level files into it,
	/// writes an .ini, adds the chosen thumbnail as preview.jpg, then uploads "tmp".
	/// </summary>
	public static void Try_Upload_UnitInfo(string unitInfoFolderFullPath, string selectedThumbnail, string packName, DelMessageFunc success, DelMessageFunc failure) {
		DirectoryInfo[] directories = new DirectoryInfo(WORKSHOP_LOC).GetDirectories();
		for(int i = 0; i < directories.Length; i++) {
			// Files and subfolders of an existing "tmp" are deleted so nothing from an earlier
			// upload is sent; a failure here is swallowed.
			if(directories[i].Name == "tmp") {
				try {
					FileInfo[] filesInTmp = directories[i].GetFiles();
					for(int j = 0; j < filesInTmp.Length; j++) {
						filesInTmp[j].Delete();
					}
					DirectoryInfo[] directoriesInTmp = directories[i].GetDirectories();
					for(int j = 0; j < directoriesInTmp.Length; j++) {
						directoriesInTmp[j].Delete(true);
					}
				} catch {
					//some permissions error
				}
			}
		}

		//Copy Target UnitInfo folder to a "tmp" folder within Workshop folder, so we don't accidentally upload more than one.
		CopyDirectory(unitInfoFolderFullPath, "tmp");
		// Loading a workshop object needs its .ini: the unit's gives its readable name.
		File.WriteAllText(WORKSHOP_LOC + "tmp/" + new DirectoryInfo(unitInfoFolderFullPath).Name + ".ini", "Type=Knight\nName=" + packName + "\n");
		// selectedThumbnail is a file name under WORKSHOP_LOC given without ".jpg"; it is copied
		// as preview.jpg.
		CopyFile(WORKSHOP_LOC + selectedThumbnail + ".jpg", WORKSHOP_LOC + "tmp/", "preview");

		Try_Upload_Workshop_Pack("tmp", packName, success, failure);
	}

	/// <summary>
	/// Same staging as Try_Upload_UnitInfo for a ninja folder given relative to WORKSHOP_LOC,
	/// without writing an .ini.
	/// </summary>
	public static void Try_Upload_Ninja(string ninjaFolderPath, string selectedThumbnail, string packName, DelMessageFunc success, DelMessageFunc failure) {
		DirectoryInfo[] directories = new DirectoryInfo(WORKSHOP_LOC).GetDirectories();
		for(int i = 0; i < directories.Length; i++) {
			if(directories[i].Name == "tmp") {
				try {
					FileInfo[] filesInTmp = directories[i].GetFiles();
					for(int j = 0; j < filesInTmp.Length; j++) {
						filesInTmp[j].Delete();
					}
					DirectoryInfo[] directoriesInTmp = directories[i].GetDirectories();
					for(int j = 0; j < directoriesInTmp.Length; j++) {
						directoriesInTmp[j].Delete(true);
					}
				} catch {
					//some permissions error
				}
			}
		}

		//Copy Target Ninja folder to a "tmp" folder within Workshop folder, so we don't accidentally upload more than one.
		CopyDirectory(WORKSHOP_LOC + ninjaFolderPath, "tmp");
		// selectedThumbnail is a file name under WORKSHOP_LOC given without ".jpg"; it is copied
		// as preview.jpg.
		CopyFile(WORKSHOP_LOC + selectedThumbnail + ".jpg", WORKSHOP_LOC + "tmp/", "preview");

		Try_Upload_Workshop_Pack("tmp", packName, success, failure);
	}

	/// <summary>
	/// Removes every entry equal to a Workshop_Base built from this folder and name, from both
	/// lists.
	/// </summary>
	public static void DeleteIfAlreadyLoaded(string parent, string name) {
		Workshop_Base base_compare = new Workshop_Base(parent, name);

		for(int i = 0; i < workshopNinjaList.Count; i++) {
			if(base_compare.Equals(workshopNinjaList[i])) {
				workshopNinjaList.RemoveAt(i);
				// The decrement re-tests the entry that moved into index i after the removal.
				i--;
				continue;
			}
		}

		base_compare = new Workshop_Base(parent, name);
		for(int i = 0; i < workshopUnitInfoList.Count; i++) {
			if(base_compare.Equals(workshopUnitInfoList[i])) {
				workshopUnitInfoList.RemoveAt(i);
				i--;
				continue;
			}
		}
	}

	/// <summary>
	/// True when either list already holds an entry equal to a Workshop_Base for this folder and
	/// name; LoadAll uses it to skip known items.
	/// </summary>
	public static bool IsAlreadyLoaded(string parent, string name) {
		Workshop_Base base_compare = new Workshop_Base(parent, name);

		foreach(Workshop_Ninja v in workshopNinjaList) {
			if(base_compare.Equals(v)) {
				return true;
			}
		}

		foreach(Workshop_UnitInfo v in workshopUnitInfoList) {
			if(base_compare.Equals(v)) {
				return true;
			}
		}

		return false;
	}

	//Quicksort would be faster, but our datasets are very small, so it doesn't matter 
	//    ...and any arbitrary sort is fine depending on our need (ascending or descending)
	public static List<Workshop_Base> GetAllList() {
		// Returns a new list holding all units first, then all ninjas; changing it does not change
		// the shared lists.
		List<Workshop_Base> result = new List<Workshop_Base>();
		foreach(Workshop_UnitInfo v in workshopUnitInfoList) {
			result.Add(v);
		}
		foreach(Workshop_Ninja v in workshopNinjaList) {
			result.Add(v);
		}
		return result;
	}
	/// <summary>
	/// Orders the combined list newest first by the LastWriteTime of each entry's GetFileInfo.
	/// </summary>
	public static List<Workshop_Base> GetAllList_SortDateModified() {
		List<Workshop_Base> result = GetAllList();

		for(int i = 0; i < result.Count; i++) {
			for(int j = i + 1; j < result.Count; j++) {
				// Swap sort: each slot i takes the newest of the entries after it. Example: times
				// 1, 3, 2 become 3, 1, 2 and then 3, 2, 1.
				if(result[j].GetFileInfo().LastWriteTime > result[i].GetFileInfo().LastWriteTime) {
					Workshop_Base tmp = result[j];
					result[j] = result[i];
					result[i] = tmp;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Searches ninjas first, then units; the first whose workshop name matches exactly wins, and
	/// null is returned when nothing matches.
	/// </summary>
	public static Workshop_Base GetWorkshopSprite(string workshopName) {
		Workshop_Base result = GetWorkshopNinja(workshopName);
		
		if(result != null) {
			return result;
		}
		
		result = GetWorkshopKnight(workshopName);

		if(result != null) {
			return result;
		}

		Debug.Log("Cannot find Workshop Sprite " + workshopName + "!");
		return null;
	}

	/// <summary>
	/// Linear search of the unit list by exact workshop name; null when not found.
	/// </summary>
	public static Workshop_UnitInfo GetWorkshopKnight(string workshopName) {
		foreach(Workshop_UnitInfo v in workshopUnitInfoList) {
			if(v.GetWorkshopName() == workshopName) {
				return v;
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search of the ninja list by exact workshop name; null when not found.
	/// </summary>
	public static Workshop_Ninja GetWorkshopNinja(string workshopName) {
		foreach(Workshop_Ninja v in workshopNinjaList) {
			if(v.GetWorkshopName() == workshopName) {
				return v;
			}
		}
		return null;
	}

	/// <summary>
	/// Loads every top-level .jpg in WORKSHOP_LOC, newest first, as a thumbnail candidate, which
	/// includes defaultPreview.jpg when it exists.
	/// </summary>
	public static List<Texture2D> GetPossibleThumbnailsInWorkshopLoc() {
		List<Texture2D> result = new List<Texture2D>();

		DirectoryInfo dir = new DirectoryInfo(WORKSHOP_LOC);
		FileInfo[] info = dir.GetFiles("*.jpg");
		for(int i = 0; i < info.Length; i++) {
			for(int j = i + 1; j < info.Length; j++) {
				// The same newest-first swap sort as GetAllList_SortDateModified, applied to the
				// file list.
				if(info[j].LastWriteTime > info[i].LastWriteTime) {
					FileInfo tmp = info[j];
					info[j] = info[i];
					info[i] = tmp;
				}
			}
		}
		for(int i = 0; i < info.Length; i++) {
			string fileName = info[i].Name.Substring(0, info[i].Name.Length - 4);
			// LoadTexture also runs FixTransparency; the name is set afterwards, without
			// extension.
			Texture2D tex = LoadTexture(fileName + ".jpg");
			tex.name = fileName;
			result.Add(tex);
		}


		return result;
	}

	/// <summary>
	/// A top-level .png in WORKSHOP_LOC, identified by its name without extension, whose pixel size
	/// decides which object types it can become.
	/// </summary>
	public class FileSprite {
		public string fileName;
		public Texture2D texture;
		/// <summary>
		/// Built on first request by GetTextureThumbnail and reused afterwards.
		/// </summary>
		private Texture2D textureThumbnail = null;

		public FileSprite(string fileName) {
			this.fileName = fileName;

			// The .png must exist in WORKSHOP_LOC, or the constructor throws when the file is
			// read.
			texture = LoadTexture(fileName + ".png");
			texture.name = "Workshop_Texture_" + fileName;

			this.textureThumbnail = null;
		}

		/// <summary>
		/// Maps the texture size to candidate types: 256x256 gives Weapon or Secondary, 256x768
		/// gives Helmet or Armor, 1024x1024 gives Knight, and any other size gives Unknown.
		/// </summary>
		public ObjectType[] GetPossibleObjectType() {
			if(texture.width == 256 && texture.height == 256) {
				return new ObjectType[] { ObjectType.Weapon, ObjectType.Secondary };
			} else
			if(texture.width == 256 && texture.height == 768) {
				return new ObjectType[] { ObjectType.Helmet, ObjectType.Armor };
			} else
			if(texture.width == 1024 && texture.height == 1024) {
				return new ObjectType[] { ObjectType.Knight };
			}
			return new ObjectType[] { ObjectType.Unknown };
		}

		public Texture2D GetTextureThumbnail() {
			if(this.textureThumbnail != null) {
				return this.textureThumbnail;
			}

			// Only the first candidate type matters here, and it picks which 256x256 block is
			// copied.
			this.textureThumbnail = new Texture2D(256, 256);

			switch(GetPossibleObjectType()[0]) {
				case ObjectType.Unknown:
					// For Unknown sizes the full texture itself becomes the thumbnail, so the
					// Apply below runs on it.
					this.textureThumbnail = texture;
					break;
				case ObjectType.Weapon:
				case ObjectType.Secondary:
					this.textureThumbnail.SetPixels(texture.GetPixels(0, 0, 256, 256));
					break;
				case ObjectType.Helmet:
				case ObjectType.Armor:
					// GetPixels counts rows from the bottom, so y=512 takes the top 256 rows of a
					// 768-high texture.
					this.textureThumbnail.SetPixels(texture.GetPixels(0, 512, 256, 256));
					break;
				case ObjectType.Knight:
					// Takes columns 128 to 383 from the top quarter of a 1024x1024 texture.
					this.textureThumbnail.SetPixels(texture.GetPixels(128, 512, 256, 256));
					break;
			}

			this.textureThumbnail.Apply();

			return this.textureThumbnail;
		}
	}
	/// <summary>
	/// The type names written to and read from "Type=" lines, plus Unknown for unmatched texture
	/// sizes.
	/// </summary>
	public enum ObjectType { Weapon, Secondary, Helmet, Armor, Knight, Unknown }

	/// <summary>
	/// Wraps every top-level .png in WORKSHOP_LOC in a FileSprite, newest first.
	/// </summary>
	public static List<FileSprite> GetFileSpriteListInWorkshopLoc() {
		List<FileSprite> result = new List<FileSprite>();

		DirectoryInfo dir = new DirectoryInfo(WORKSHOP_LOC);
		FileInfo[] info = dir.GetFiles("*.png");
		for(int i = 0; i < info.Length; i++) {
			for(int j = i + 1; j < info.Length; j++) {
				if(info[j].LastWriteTime > info[i].LastWriteTime) {
					FileInfo tmp = info[j];
					info[j] = info[i];
					info[i] = tmp;
				}
			}
		}
		for(int i = 0; i < info.Length; i++) {
			string fileName = info[i].Name.Substring(0, info[i].Name.Length - 4); //".png".Length = 4.
			result.Add(new FileSprite(fileName));
		}

		return result;
	}
	#endregion


	/// <summary>
	/// Creates a pack folder holding the sprite's .png and an .ini with Type=Ninja, the version and
	/// the given name; the .ini is named after the sprite, so LoadAll later registers it as a
	/// ninja.
	/// </summary>
	public static void CreateNinjaObject(FileSprite fileSprite, string ninjaName) {
		string newFolder = "u" + fileSprite.fileName;
		int tryNewFolderInt = 2;
		// Numbered names are tried until an unused folder is found.
		while(Directory.Exists(WORKSHOP_LOC + newFolder + "/")) {
			newFolder = fileSprite.fileName + "_" + tryNewFolderInt;
			tryNewFolderInt++;
		}
		Directory.CreateDirectory(WORKSHOP_LOC + newFolder);
		//Create Png
		FileInfo fileInfo = new FileInfo(WORKSHOP_LOC + fileSprite.fileName + ".png");
		fileInfo.CopyTo(WORKSHOP_LOC + newFolder + "/" + fileInfo.Name, true);
		//Create Ini
		string iniFileName = fileSprite.fileName + ".ini";
		string iniFileString = string.Empty;
		iniFileString += "Type=Ninja\n";
		// The version written here comes from WORKSHOP_NINJA_VERSION.
		iniFileString += "Version=" + WORKSHOP_NINJA_VERSION + "\n";
		iniFileString += "Name=" + ninjaName + "\n";
		File.WriteAllText(WORKSHOP_LOC + newFolder + "/" + iniFileName, iniFileString);
	}

	/// <summary>
	/// Creates a pack folder holding the sprite's .png and an .ini with the given type, name, spawn
	/// side and use count, choosing a fresh folder name as CreateNinjaObject does.
	/// </summary>
	public static void CreateObject(FileSprite fileSprite, string objectName, string objectType, string spawnAs, int useCount) {
		string newFolder = fileSprite.fileName;
		int tryNewFolderInt = 2;
		while(Directory.Exists(WORKSHOP_LOC + newFolder + "/")) {
			newFolder = fileSprite.fileName + "_" + tryNewFolderInt;
			tryNewFolderInt++;
		}
		Directory.CreateDirectory(WORKSHOP_LOC + newFolder);
		//Create Png
		FileInfo fileInfo = new FileInfo(WORKSHOP_LOC + fileSprite.fileName + ".png");
		fileInfo.CopyTo(WORKSHOP_LOC + newFolder + "/" + fileInfo.Name, true);
		//Create Ini
		string iniFileName = fileSprite.fileName + ".ini";
		string iniFileString = string.Empty;
		iniFileString += "Type=" + objectType + "\n";
		iniFileString += "Name=" + objectName + "\n";
		//Retrive continuing values according to ObjectType
		string spawnAs_val = "FE";
		// "Friendly" maps to F and "Enemy" to E; "Both" and any unrecognised value map to FE.
		switch(spawnAs) {
			case "Both": spawnAs_val = "FE"; break;
			case "Friendly": spawnAs_val = "F"; break;
			case "Enemy": spawnAs_val = "E"; break;
		}
		iniFileString += "SpawnAs=" + spawnAs_val + "\n";
		// The last line is written without a trailing newline.
		iniFileString += "UseCount=" + useCount;
		File.WriteAllText(WORKSHOP_LOC + newFolder + "/" + iniFileName, iniFileString);
	}

	/// <summary>
	/// Gathers the given items into a new pack folder and returns its name. Each item contributes
	/// its .png and .ini, units also their .hku, and the thumbnail becomes preview.jpg.
	/// </summary>
	public static string CreatePack(List<Workshop_Base> list, string packName, string thumbnailFile) {
		// Spaces are removed from the folder name; "My Pack" gives "MyPack", then "MyPack_2",
		// "MyPack_3" while those exist.
		string newFolder = packName.Replace(" ", string.Empty);
		int tryNewFolderInt = 2;
		while(Directory.Exists(WORKSHOP_LOC + newFolder + "/")) {
			newFolder = packName.Replace(" ", string.Empty) + "_" + tryNewFolderInt;
			tryNewFolderInt++;
		}

		Directory.CreateDirectory(WORKSHOP_LOC + newFolder);

		foreach(Workshop_Base v in list) {
			//Create Png
			FileInfo fileInfo = new FileInfo(WORKSHOP_LOC + v.parent + "/" + v.name + ".png");
			fileInfo.CopyTo(WORKSHOP_LOC + newFolder + "/" + fileInfo.Name, true);
			//Create Ini
			fileInfo = new FileInfo(WORKSHOP_LOC + v.parent + "/" + v.name + ".ini");
			fileInfo.CopyTo(WORKSHOP_LOC + newFolder + "/" + fileInfo.Name, true);
			//Create Hku, a unit's data
			if(v is Workshop_UnitInfo) v.GetFileInfo().CopyTo(WORKSHOP_LOC + newFolder + "/" + v.name + ".hku", true);
		}

		//Assign Thumbnail
		FileInfo thumbFileInfo = new FileInfo(WORKSHOP_LOC + thumbnailFile + ".jpg");
		// thumbnailFile is a name under WORKSHOP_LOC given without ".jpg".
		thumbFileInfo.CopyTo(WORKSHOP_LOC + newFolder + "/preview.jpg", true);

		Debug.Log("Created workshop pack: " + packName + "; " + newFolder);

		return newFolder;
	}

	/// <summary>
	/// Ensures the fallback preview that OnCreateItemResult sends for packs without their own
	/// preview.jpg is present.
	/// </summary>
	public static void MakeSureDefaultPreviewExists() {
		Debug.Log("Making sure defaultPreview.jpg exists");
		if(!File.Exists(WORKSHOP_LOC + "defaultPreview.jpg")) {
			// A blank 256x256 preview; LoadImage reads PNG data whatever the file's extension.
			File.WriteAllBytes(WORKSHOP_LOC + "defaultPreview.jpg", new Texture2D(256, 256).EncodeToPNG());
		}
	}

	/// <summary>
	/// Shared registry of loaded items: filled by LoadAll, pruned by ClearDuplicates and
	/// DeleteIfAlreadyLoaded, and read by every lookup.
	/// </summary>
	public static List<Workshop_UnitInfo> workshopUnitInfoList = new List<Workshop_UnitInfo>();
	public static List<Workshop_Ninja> workshopNinjaList = new List<Workshop_Ninja>();

	/// <summary>
	/// Version text written into each ninja .ini created by CreateNinjaObject.
	/// </summary>
	private const string WORKSHOP_NINJA_VERSION = "1.00";
}
