// Stand-in for 2D Toolkit (tk2dSprite, tk2dSpriteCollectionData, namespace tk2dRuntime.TileMap): sprites keep their
// tint colour; sprite collections keep the textures they hold until unloaded. Nothing is drawn.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public Texture[] textures = new Texture[0];

    public void UnloadTextures() => textures = new Texture[0];
}

namespace tk2dRuntime.TileMap
{
    // The game imports this namespace without naming any of its types; this keeps the namespace in the assembly.
    internal static class NamespaceAnchor { }
}
