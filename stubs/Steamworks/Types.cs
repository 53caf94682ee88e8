// Stand-in for Steamworks.NET: the handles, enums and callback structs the game names, with the fields it reads.
namespace Steamworks {
    /// <summary>
    /// Only four of Steam's result codes are named here; any other value still casts to EResult but
    /// prints as its number.
    /// </summary>
    public enum EResult {
        k_EResultOK = 1,
        k_EResultTimeout = 16,
        k_EResultNotLoggedOn = 21,
        k_EResultInsufficientPrivilege = 24,
    }

    public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0 }

    public enum ERemoteStoragePublishedFileVisibility { k_ERemoteStoragePublishedFileVisibilityPublic = 0 }

    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest = 1 }

    /// <summary>
    /// Steamworks.NET also gives this struct a static Invalid and comparison interfaces; this stub
    /// has only the members shown.
    /// </summary>
    public struct PublishedFileId_t {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }

        public static explicit operator PublishedFileId_t(ulong value) { return new PublishedFileId_t(value); }
        public static bool operator ==(PublishedFileId_t x, PublishedFileId_t y) { return x.m_PublishedFileId == y.m_PublishedFileId; }
        public static bool operator !=(PublishedFileId_t x, PublishedFileId_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is PublishedFileId_t o && this == o; }
        public override int GetHashCode() { return m_PublishedFileId.GetHashCode(); }
        public override string ToString() { return m_PublishedFileId.ToString(); }
    }

    /// <summary>
    /// No == or != here, unlike Steamworks.NET, so AppId_t values are compared through m_AppId.
    /// </summary>
    public struct AppId_t {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
        public override string ToString() { return m_AppId.ToString(); }
    }

    /// <summary>
    /// No == or != here, unlike Steamworks.NET, so handles are compared through m_SteamAPICall, as
    /// CallResult.Set does.
    /// </summary>
    public struct SteamAPICall_t {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0x0);
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }

        public override string ToString() { return m_SteamAPICall.ToString(); }
    }

    /// <summary>
    /// No static Invalid member here, unlike Steamworks.NET.
    /// </summary>
    public struct UGCQueryHandle_t {
        public ulong m_UGCQueryHandle;

        public override string ToString() { return m_UGCQueryHandle.ToString(); }
    }

    public struct UGCUpdateHandle_t {
        public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(0xffffffffffffffff);
        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }

        public override string ToString() { return m_UGCUpdateHandle.ToString(); }
    }

    public struct SteamLeaderboard_t {
        public ulong m_SteamLeaderboard;

        public static bool operator ==(SteamLeaderboard_t x, SteamLeaderboard_t y) { return x.m_SteamLeaderboard == y.m_SteamLeaderboard; }
        public static bool operator !=(SteamLeaderboard_t x, SteamLeaderboard_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is SteamLeaderboard_t o && this == o; }
        public override int GetHashCode() { return m_SteamLeaderboard.GetHashCode(); }
        public override string ToString() { return m_SteamLeaderboard.ToString(); }
    }

    public struct SteamUGCDetails_t {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public EWorkshopFileType m_eFileType;
        public AppId_t m_nCreatorAppID;
        public AppId_t m_nConsumerAppID;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public ulong m_ulSteamIDOwner;
        public uint m_rtimeCreated;
        public uint m_rtimeUpdated;
        public uint m_rtimeAddedToUserList;
        public ERemoteStoragePublishedFileVisibility m_eVisibility;
        public bool m_bBanned;
        public bool m_bAcceptedForUse;
        public bool m_bTagsTruncated;
        public string m_rgchTags;
        public ulong m_hFile;
        public ulong m_hPreviewFile;
        public string m_pchFileName;
        public int m_nFileSize;
        public int m_nPreviewFileSize;
        public string m_rgchURL;
        public uint m_unVotesUp;
        public uint m_unVotesDown;
        public float m_flScore;
        public uint m_unNumChildren;
    }

    public struct SteamUGCQueryCompleted_t {
        public const int k_iCallback = 3401;
        public UGCQueryHandle_t m_handle;
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
        public uint m_unTotalMatchingResults;
        public bool m_bCachedData;
    }

    public struct SteamUGCRequestUGCDetailsResult_t {
        public const int k_iCallback = 3402;
        public SteamUGCDetails_t m_details;
        public bool m_bCachedData;
    }

    public struct CreateItemResult_t {
        public const int k_iCallback = 3403;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t {
        public const int k_iCallback = 3404;
        public EResult m_eResult;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct ItemInstalled_t {
        public const int k_iCallback = 3405;
        public AppId_t m_unAppID;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStorageSubscribePublishedFileResult_t {
        public const int k_iCallback = 1313;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStorageUnsubscribePublishedFileResult_t {
        public const int k_iCallback = 1315;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStoragePublishedFileSubscribed_t {
        public const int k_iCallback = 1321;
        public PublishedFileId_t m_nPublishedFileId;
        public AppId_t m_nAppID;
    }

    public struct UserStatsReceived_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct LeaderboardFindResult_t {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
    }
}
