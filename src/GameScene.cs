/// <summary>
/// Scenes by build index.
/// </summary>
public static class GameScene
{
    public enum Type { Main = 0, Game = 1 }
}
