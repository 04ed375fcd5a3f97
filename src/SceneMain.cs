using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Vuforia;

public class SceneMain : MonoBehaviour
{
    GameSystem gameSystem;

    // Use this for initialization
    private void Start()
    {
        // Read in Start, after GameSystem's Awake has set the instance.
        gameSystem = GameSystem.instance;
    }

    // Update is called once per frame
    private void Update()
    {
        

    }

}
