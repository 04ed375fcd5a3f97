using ImaginationOverflow.UniversalDeepLinking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InputHandler : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Loads the scene at once, with none of GameSystem's fade delay.
    /// </summary>
    public void SceneLoad(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Application.Quit has no effect when running in the editor.
    /// </summary>
    public void Quit()
    {
        Application.Quit();
    }

}
