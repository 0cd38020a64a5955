// The scene builders: what Unity's scene files would hold. Each scene's builder lives in its own Scenes*.cs file.
public static partial class Scenes
{
    static partial void RegisterMenu();
    static partial void RegisterMap();
    static partial void RegisterLevels();

    public static void RegisterAll()
    {
        RegisterMenu();
        RegisterMap();
        RegisterLevels();
    }
}
