using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

/*
 * Simple UI Buttons that interacts with the Render Texture To PNG
 * */
public class RenderTextureToPNG_UI : MonoBehaviour {
	
	/// <summary>
	/// Makes the cursor visible whenever this UI wakes, so the save button can be clicked.
	/// </summary>
	private void Awake() {
		Cursor.visible = true; // Ensures Cursor will be always visible, but not needed in a game!
		
		// Finds the child by exact name; renaming "SaveRenderTextureBtn" in the scene makes this
		// lookup fail.
		transform.Find("SaveRenderTextureBtn").GetComponent<Button_UI>().ClickFunc = () => {
			// Button_UI calls a function on click, set above
			RenderTextureToPNG.SaveRenderTexture(); // Saves the Render Texture to PNG!
			Window_DebugMessages.AddMessage("Saved Render Texture");
		};
	}
}
