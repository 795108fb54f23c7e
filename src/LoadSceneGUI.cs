/*
 * Draws one immediate-mode button per configured scene name, each a tenth of the screen wide and
 * high, and loads that scene when the button is clicked.
 */
using UnityEngine;

public class LoadSceneGUI : MonoBehaviour 
{
    public string[] sceneName;
   
    void OnGUI()
    {
        for (int i = 0; i < sceneName.Length; i++) {
            if (GUILayout.Button("LOAD " + sceneName[i], GUILayout.Width(Screen.width / 10f), GUILayout.Height(Screen.height / 10f)))
                UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName[i]);
        }
    }
}
