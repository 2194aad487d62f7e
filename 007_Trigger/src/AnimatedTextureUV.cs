/*
 * Plays a sprite-sheet animation: each frame, the main texture is scaled to one tile and offset to
 * the tile for the current time.
 */
using UnityEngine;

public class AnimatedTextureUV : MonoBehaviour {

    public int uvAnimationTileX = 24;
    public int uvAnimationTileY = 1;
    public float framesPerSecond = 10f;

    void Update() {

        int index = (int)(Time.time * framesPerSecond);
        index %= uvAnimationTileX * uvAnimationTileY;

        var size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

        var uIndex = index % uvAnimationTileX;
        var vIndex = index / uvAnimationTileX;

        // Rows count from the top. With 24x1 tiles at 10 fps, time 3.5 gives index 35 % 24 = 11,
        // so the offset is (11/24, 0).
        var offset = new
            Vector2
            (uIndex * size.x, 1.0f - size.y - vIndex * size.y);

        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);

    }
}
