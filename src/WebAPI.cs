/*
 * Fetches text from one fixed web endpoint by appending a sub-path. The request runs as a
 * coroutine on Dont_Destroy_Creator.instance, and any request error is reported to the callback as
 * the string "-1". The workshop path reads a comma-separated list of ids, keeps the valid unsigned
 * numbers in workshopCuratedList, and subscribes to each through SteamUGC before reporting
 * success. GetCuratedWorkshopListState later counts how many of those ids are installed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Sound;
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;

public static class WebAPI {

	const string URL = "https://game-api.example/";



	public static void Init() {
		Debug.Log("WebAPI.Init()");
	}

	static void BeginDownloadWelcomeMessage() {
		Dont_Destroy_Creator.instance.StartCoroutine(ContactWebAPI("getwelcomemessage", (string response) => {
			Window_DebugMessages.AddMessage("Welcome Message: " + response);
		}));
	}



	// Workshop

	public static void BeginSubscribeToCuratedWorkshopList(MyUtils.DelVoid_Bool OnComplete) {
		Dont_Destroy_Creator.instance.StartCoroutine(ContactWebAPI("getworkshoptop", (string webApiResponseString) => {
			// "-1" is ContactWebAPI's failure marker, so a server reply of exactly "-1" is also
			// treated as failure.
			if (webApiResponseString == "-1") {
				OnComplete(false);
			} else {
				ParseWorkshopCuratedList(webApiResponseString);
				SubscribeToCuratedWorkshopList();
				OnComplete(true);
			}
		}));
	}

	static List<PublishedFileId_t> workshopCuratedList;

	static void ParseWorkshopCuratedList(string webApiResponseString) {
		// Pieces that ulong.TryParse rejects are skipped. For example, "12", "abc" and "34" yield
		// two ids. The list is rebuilt from scratch on each call.
		var idents = MyUtils.SplitString(webApiResponseString, ",");
		workshopCuratedList = new List<PublishedFileId_t>();
		foreach(var s in idents) {
			ulong ulongResult;
			if(ulong.TryParse(s, out ulongResult)) {
				PublishedFileId_t pfid = new PublishedFileId_t(ulongResult);

				workshopCuratedList.Add(pfid);
			}
		}
	}

	static void SubscribeToCuratedWorkshopList() {
		if (workshopCuratedList != null) {

			// Workshop is configured before any subscription is issued.
			Workshop.b_TestItemInstalledOnSubscribed = false;
			Workshop.OnRemoteStoragePublishedFileSubscribedFunc = OnRemoteStoragePublishedFileSubscribedFunc;

			foreach (var publishedFileId in workshopCuratedList) {
				Window_DebugMessages.AddMessage("Subscribing to: " + publishedFileId);
				SteamUGC.SubscribeItem(publishedFileId);
			}
		}
	}

	static void OnRemoteStoragePublishedFileSubscribedFunc(PublishedFileId_t publishedFileId) {
	}
	
	public static void GetCuratedWorkshopListState(out int installed, out int total) {
		// Before any successful fetch, the state reports 0 installed out of 0.
		if (workshopCuratedList == null) {
			installed = 0;
			total = 0;
		} else {
			total = workshopCuratedList.Count;
			installed = 0;
			foreach(var not in workshopCuratedList) {
				if (Workshop.IsItemInstalled(not)) installed++;
			}
		}
	}




	static IEnumerator ContactWebAPI(string subUrl, MyUtils.DelVoid_String getResponse) {
		var url = URL + subUrl;
		WWW www = new WWW(url);
		// Yields until the request finishes. A non-null error reports "-1"; otherwise the body
		// text is reported.
		yield return www;
		
		if(www.error != null) {
			Window_DebugMessages.AddMessage("Failed to contact Web Api!");
			getResponse("-1");
		} else {
			string response = www.text;
			getResponse(response);
		}
	}
}
