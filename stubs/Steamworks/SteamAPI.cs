// Stand-in for Steamworks.NET: the Steam client is not running here, so Init fails, every call answers "not available", no Callback fires and every CallResult answers "not logged on".
namespace Steamworks {
    public static class SteamAPI {
        public static bool Init() { return false; }
        public static void RunCallbacks() { }
    }

    public static class SteamUGC {
        public static uint GetNumSubscribedItems() { return 0; }
        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) { return 0; }
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp) {
            punSizeOnDisk = 0;
            pchFolder = string.Empty;
            punTimeStamp = 0;
            return false;
        }
        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority) { return false; }
        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType) { return SteamAPICall_t.Invalid; }
        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID) { return UGCUpdateHandle_t.Invalid; }
        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) { return false; }
        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) { return false; }
        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility) { return false; }
        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, System.Collections.Generic.IList<string> pTags) { return false; }
        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) { return false; }
        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) { return false; }
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote) { return SteamAPICall_t.Invalid; }
        public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID) { return SteamAPICall_t.Invalid; }
    }

    public static class SteamUserStats {
        public static bool GetStat(string pchName, out int pData) {
            pData = 0;
            return false;
        }
        public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard) { return string.Empty; }
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) { return SteamAPICall_t.Invalid; }
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) { return SteamAPICall_t.Invalid; }
    }

    public static class SteamFriends {
        /// <summary>
        /// Opens nothing, whereas Steamworks.NET opens the Steam overlay's browser on the given
        /// URL.
        /// </summary>
        public static void ActivateGameOverlayToWebPage(string pchURL) { }
    }

    public static class SteamRemoteStorage {
        public static int GetFileCount() { return 0; }
        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes) {
            pnFileSizeInBytes = 0;
            return string.Empty;
        }
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead) { return 0; }
        public static bool FileWrite(string pchFile, byte[] pvData, int cubData) { return false; }
        public static bool FileForget(string pchFile) { return false; }
        public static bool FileDelete(string pchFile) { return false; }
    }

    public sealed class Callback<T> { }

    /// <summary>
    /// Holds the handler and the call it waits for. With no Steam every call handle is Invalid: Set answers at once
    /// with an I/O failure whose m_eResult (where the result has one) is k_EResultNotLoggedOn.
    /// </summary>
    public sealed class CallResult<T> {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate m_Func;
        private SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

        public CallResult(APIDispatchDelegate func) { m_Func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func) { return new CallResult<T>(func); }

        public void Set(SteamAPICall_t hAPICall) {
            m_hAPICall = hAPICall;
            // A handle that is not Invalid is stored and never answered, because RunCallbacks here
            // dispatches nothing.
            if (hAPICall.m_SteamAPICall != SteamAPICall_t.Invalid.m_SteamAPICall) return;
            object result = default(T);
            System.Reflection.FieldInfo eResult = typeof(T).GetField("m_eResult");
            if (eResult != null) eResult.SetValue(result, EResult.k_EResultNotLoggedOn);
            // The handler runs inside Set, before Set returns, whereas Steamworks.NET calls it
            // later from SteamAPI.RunCallbacks; whatever the handler changes is already changed on
            // the caller's next line.
            m_Func((T)result, true);
        }
    }
}
