/*
 * Test helper for drawing characters. On Awake it draws a sample of the character set as debug
 * text, plus a 100 by 100 box split by red centre lines. After that, each left click adds the
 * world mouse point to a list, redraws the clicked path and prints every point as a pair of float
 * texts.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Test script to be able to draw chars properly.
 * */
public class V_MyUtilsDrawChar : MonoBehaviour {

    private List<Vector3> mousePositionList = new List<Vector3>();

    private void Awake() {
        MyUtils.DebugDrawText("abcdefghijklmnopqrstuvxywz.:0123456789-+", new Vector3(-100, -50), Color.green, 5f, 100f);

        MyUtils.DebugDrawRectangle(new Vector3(0, 0), new Vector3(100, 100), Color.green, 100);
        Debug.DrawLine(new Vector3(50, 0), new Vector3(50, 100), Color.red, 100);
        Debug.DrawLine(new Vector3(0, 50), new Vector3(100, 50), Color.red, 100);

        Cursor.visible = true;
    }

    private void Update() {
        if (Input.GetMouseButtonDown(0)) {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0;
            mousePositionList.Add(mousePos);
            MyUtils.DebugDrawLines(Vector3.zero, Color.green, 1f, 100, mousePositionList.ToArray());
            string output = "";
            foreach (Vector3 vector in mousePositionList) {
                // Each coordinate is rounded to a tenth and then divided by 100, so it prints to
                // three decimals: x 12.34 gives Round(123.4) = 123, which prints as 0.123.
                output += (Mathf.Round(vector.x*10) / 1000f) + "f,";
                output += (Mathf.Round(vector.y*10) / 1000f) + "f, ";
            }
            print(output);
            Window_DebugMessages.AddMessage(output);
        }
    }
}
