/*
 * Identifies the scene that a ShowSceneEvent requests through SceneToShow.
 */
namespace FarseerPhysics.HelloWorld
{
    public enum SceneType
    {
        Intro,
        Menu,
        Highscore,
        Game,
        Credits,
        Outro,
        GameOver
    }
}
