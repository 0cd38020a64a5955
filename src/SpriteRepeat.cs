/*
 * Tiles a sprite over the area its scaled bounds cover: it clones unscaled copies as children and
 * then hides the original renderer.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRepeat : MonoBehaviour
{
    SpriteRenderer sprite;

    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
       
        // Unscaled tile size is the world bounds divided by local scale; a 1×1 sprite at scale (3,
        // 2) gives a 3-by-2 grid.
        Vector2 spriteSizes = new Vector2(sprite.bounds.size.x / transform.localScale.x, sprite.bounds.size.y / transform.localScale.y);

        GameObject sampleSprite = new GameObject();
        SpriteRenderer rend = sampleSprite.AddComponent<SpriteRenderer>();

        sampleSprite.transform.position = transform.position;
        rend.sprite = sprite.sprite;

        sampleSprite.GetComponent<Renderer>().sortingLayerName = GetComponent<Renderer>().sortingLayerName;

        for (int i = 0; i * spriteSizes.y < Mathf.Round(sprite.bounds.size.y); i++)
        {
            for (int j = 0; j * spriteSizes.x < Mathf.Round(sprite.bounds.size.x); j++)
            {
                GameObject prefabSprite = Instantiate(sampleSprite);
                // Tiles step left and down from the object's position, one tile size apart.
                prefabSprite.transform.position = transform.position - new Vector3(spriteSizes.x * j, spriteSizes.y * i, 0);
                prefabSprite.transform.parent = transform;
            }
        }

        // The template is only a source for the clones, so it is destroyed afterwards.
        Destroy(sampleSprite);
        sprite.enabled = false;
    }
}
