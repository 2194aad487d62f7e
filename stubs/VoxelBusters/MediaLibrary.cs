// Stands in for VoxelBusters Native Plugins' MediaLibrary, the phone's photo gallery: the gallery is
// the folder "Gallery" under persistentDataPath, and a saved image is written there as a PNG.
using System.IO;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class MediaLibrary : MonoBehaviour
    {
        public delegate void SaveImageToGalleryCompletion(bool _savedSuccessfully);

        public static string GalleryPath
        {
            get { return Path.Combine(Application.persistentDataPath, "Gallery"); }
        }

        public void SaveImageToGallery(Texture2D _texture, SaveImageToGalleryCompletion _onCompletion)
        {
            bool saved = false;
            try
            {
                Directory.CreateDirectory(GalleryPath);
                string file = Path.Combine(GalleryPath, "Image_" + Directory.GetFiles(GalleryPath).Length + ".png");
                File.WriteAllBytes(file, _texture.EncodeToPNG());
                saved = true;
            }
            catch (IOException e)
            {
                Debug.LogException(e);
            }
            if (_onCompletion != null)
                _onCompletion(saved);
        }
    }
}
