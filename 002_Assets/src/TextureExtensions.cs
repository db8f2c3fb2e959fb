using UnityEngine;

namespace UnityExtensions
{
    public static class TextureExtensions
    {
        // the texture as the old GUI draws it
        public static Texture2D ToGuiTexture(this Texture2D texture)
        {
            return texture;
        }
    }
}
