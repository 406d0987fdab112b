// Stand-in for Unity's UnityEngine.SceneManagement: the game names the namespace but loads no scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
