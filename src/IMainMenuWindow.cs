/*
 * Lets menu code show or hide a window without knowing its type.
 */
using UnityEngine;

public interface IMainMenuWindow
{
    void Show();
    void Hide();
}
