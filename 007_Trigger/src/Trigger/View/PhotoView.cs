/*
 * Shows a photo in a RawImage and sizes it to the photo's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.View
{
    [RequireComponent(typeof(RawImage))]
    [RequireComponent(typeof(AspectRatioFitter))]
    public class PhotoView : MonoBehaviour
    {
        public Texture2D Texture { get { return (Texture2D)GetComponent<RawImage>().texture; } }
    
        /// <summary>
        /// Destroys the previous texture, so this view owns every photo it is given; a 1920x1080
        /// photo sets an aspect ratio of about 1.78.
        /// </summary>
        public void SetPhoto(Texture2D photo)
        {
            var rawImage = GetComponent<RawImage>();
            if (rawImage.texture != null)
                Destroy(rawImage.texture);
            rawImage.texture = photo;
            GetComponent<AspectRatioFitter>().aspectRatio = (float)photo.width / photo.height;
        }
    }
}
