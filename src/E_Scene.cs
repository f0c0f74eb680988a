// ManagerMain.sceneName的索引
public enum E_Scene
{
    /// <summary>
    /// Starting at 1 makes MainGame 2, MainEvent 3 and MainBattle 4.
    /// </summary>
    SignIn = 1,
    MainGame,
    MainEvent,
    MainBattle
}
