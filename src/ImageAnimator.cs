/*
 * PlayStart resets the timer and shows frame 0; Update then steps one frame per timePerFrame
 * seconds of unscaled time, ignoring the time scale, until StopAtLastFrame ends playback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays its frames once on its Image, in real time, and stays on the last one.
/// </summary>
public class ImageAnimator : MonoBehaviour {

    public Sprite[] frameArray = new Sprite[0];
    public float timePerFrame = .05f;

    private int frame;
    private float timer;
    private bool isPlaying;

    public void PlayStart() {
        isPlaying = true;
        timer = 0f;
        ShowFrame(0);
    }

    public void StopAtLastFrame() {
        isPlaying = false;
        ShowFrame(frameArray.Length - 1);
    }

    private void Update() {
        if (!isPlaying) return;
        timer += Time.unscaledDeltaTime;
        // A long update advances several frames at once; passing the last frame calls
        // StopAtLastFrame, whose cleared isPlaying ends the loop.
        while (isPlaying && timer >= timePerFrame) {
            timer -= timePerFrame;
            if (frame + 1 >= frameArray.Length) StopAtLastFrame();
            else ShowFrame(frame + 1);
        }
    }

    private void ShowFrame(int frame) {
        this.frame = frame;
        if (frame >= 0 && frame < frameArray.Length) GetComponent<Image>().sprite = frameArray[frame];
    }
}
