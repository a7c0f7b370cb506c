using UnityEngine;
using UnityEngine.SceneManagement;
using GarraVel;

/// <summary>
/// Loads sceneName; "changeSceneTask" tells the listeners which scene comes next before it loads.
/// </summary>
public class SceneChangeTask : MonoBehaviour, ITask
{
    public string sceneName;

    public event TaskManager.OnTaskManagerDelegate complete;
    public event TaskManager.OnTaskManagerDelegate fail;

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
