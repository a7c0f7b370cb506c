using UnityEngine;
using UnityEngine.SceneManagement;
using GarraVel;

/// <summary>
/// Loads sceneName; "changeSceneTask" tells the listeners which scene comes next before it loads.
/// </summary>
public class SceneChangeTask : MonoBehaviour, ITask
{
    public string sceneName;

    public event TaskDelegate complete;
    public event TaskDelegate fail;

    public void Execute()
    {
        Evt<string>.Dispatch("changeSceneTask", sceneName);
        SceneManager.LoadScene(sceneName);
        if (complete != null)
        {
            complete(this);
        }
    }
}
