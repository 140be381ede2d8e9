// The first scene of the game, built in code: what the scene file and its prefabs would hold in the engine.
using UnityEngine.SceneManagement;

public static class MainScene
{
    public static void Load()
    {
        SceneManager.HostRegister("Main", Build);
        SceneManager.HostLoadNow(0);
    }

    static void Build()
    {
    }
}
