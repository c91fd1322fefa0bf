/*
 * Loads the Menu or Game scene by name, or quits the application; the names must match scenes
 * included in the build settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneNavigator : Singleton<SceneNavigator>
{
    public void GoToMenuScene()
    {
        GoTo("Menu"); 
    }

    public void GoToGameScene()
    {
        GoTo("Game"); 
    }

    private void GoTo(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
