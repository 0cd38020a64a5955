// The scene builders: what Unity's scene files would hold. Each scene's builder lives in its own Scenes*.cs file.
public static partial class Scenes
{
    static partial void RegisterMenu();
    static partial void RegisterMap();
    static partial void RegisterLevels();

    public static void RegisterAll()
    {
        // The project's Script Execution Order: the LichtBoss starts its stage's phase after its parts have started.
        UnityHost.Engine.ExecutionOrder[typeof(LichtBoss)] = 100;
        RegisterMenu();
        RegisterMap();
        RegisterLevels();
    }
}
