/*
 * Quits the running player when QuitNow is called, for example from a UI event. Application.Quit
 * is ignored in the editor.
 */
using UnityEngine;

public class QuitApplication : MonoBehaviour
{
    public void QuitNow()
    {
        Application.Quit();
    }
}
