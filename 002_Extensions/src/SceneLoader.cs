/*
 * Loads a named scene in the serialized mode, either immediately or after a delay. The load can
 * run on enable, on start, or when called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    [SerializeField] string SceneName;
    [SerializeField] LoadSceneMode Mode;
    
    [SerializeField] bool LoadOnEnable;
    
    [SerializeField] bool LoadOnStart;

    [SerializeField] float LoadDelay;
    
    private void OnEnable()
    {
        if (LoadOnEnable)
        {
            // If both flags are set, the first activation schedules two loads, one from OnEnable
            // and one from Start.
            LoadInSeconds(LoadDelay);
        }
    }

    private void Start()
    {
        if (LoadOnStart)
        {
            LoadInSeconds(LoadDelay);
        }
    }
    
    public void LoadInSeconds(float seconds)
    {
        if (seconds > 0)
        {
            // Invoke calls LoadNow by name after the delay in scaled game time, so a timeScale of
            // 0 stalls it. A delay of zero or less loads at once.
            Invoke(nameof(LoadNow), seconds);
        }
        else
        {
            LoadNow();
        }
    }

    public void LoadNow()
    {
        SceneManager.LoadScene(SceneName, Mode);
    }
}
