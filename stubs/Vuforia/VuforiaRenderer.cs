// Stand-in for the AR tracking SDK's renderer (Vuforia): the camera video background texture and
// its sizes. There is no camera image here, so the texture is empty and the sizes are zero.
using UnityEngine;

namespace Vuforia
{
    public class VuforiaRenderer
    {
        public struct Vec2I
        {
            public int x;
            public int y;
        }

        public struct VideoTextureInfo
        {
            public Vec2I textureSize;
            public Vec2I imageSize;
        }

        private static readonly VuforiaRenderer instance = new VuforiaRenderer();

        public static VuforiaRenderer Instance { get { return instance; } }

        public Texture VideoBackgroundTexture { get { return null; } }

        public VideoTextureInfo GetVideoTextureInfo()
        {
            return new VideoTextureInfo();
        }
    }
}
