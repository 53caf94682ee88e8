/*
 * Writes a fixed version label into the "Version" text child on Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;
using CodeMonkey.Utils;

public class Window_Version : MonoBehaviour {

	private void Awake() {
		transform.Find("Version").GetComponent<Text>().text = "v0.08";
	}
}
