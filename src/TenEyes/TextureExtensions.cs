using UnityEngine;

namespace TenEyes
{
    public static class TextureExtensions
    {
        /// <summary>
        /// A copy with its own pixels, so the copy outlives changes to or unloading of the source.
        /// </summary>
        public static Texture2D duplicateTexture(this Texture2D source)
        {
            Texture2D copy = new Texture2D(source.width, source.height);
            copy.SetPixels(source.GetPixels());
            copy.Apply();
            return copy;
        }
    }
}
