// Stand-in for the AR tracking SDK's data sets (Vuforia). A data set is an XML file (with its .dat
// file beside it) whose ImageTarget and ObjectTarget elements name the targets, e.g.
// <QCARConfig><Tracking><ImageTarget name="target_a" /></Tracking></QCARConfig>. Loading it
// creates a GameObject with an ImageTargetBehaviour or ObjectTargetBehaviour for each target.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public class DataSet
    {
        private readonly List<Trackable> trackables = new List<Trackable>();
        private readonly List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();

        public string Path { get; private set; }

        public static bool Exists(string path, VuforiaUnity.StorageType storageType)
        {
            return File.Exists(FullPath(path, storageType));
        }

        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            string fullPath = FullPath(path, storageType);
            if (!File.Exists(fullPath) || !File.Exists(System.IO.Path.ChangeExtension(fullPath, ".dat"))) return false;

            XDocument document;
            try
            {
                document = XDocument.Load(fullPath);
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }

            Path = path;
            foreach (XElement target in document.Descendants().Where(e => e.Attribute("name") != null))
            {
                string name = target.Attribute("name").Value;
                TrackableBehaviour behaviour;
                if (target.Name.LocalName == "ImageTarget")
                {
                    var imageTarget = new GameObject("ImageTarget").AddComponent<ImageTargetBehaviour>();
                    imageTarget.ImageTarget = new ImageTargetImpl(name);
                    behaviour = imageTarget;
                }
                else if (target.Name.LocalName == "ObjectTarget")
                {
                    var objectTarget = new GameObject("ObjectTarget").AddComponent<ObjectTargetBehaviour>();
                    objectTarget.ObjectTarget = new ObjectTargetImpl(name);
                    behaviour = objectTarget;
                }
                else
                {
                    continue;
                }

                trackables.Add(behaviour.Trackable);
                behaviours.Add(behaviour);
                VuforiaState.Behaviours.Add(behaviour);
            }
            return true;
        }

        public bool Contains(Trackable trackable)
        {
            return trackable != null && trackables.Contains(trackable);
        }

        public IEnumerable<Trackable> GetTrackables()
        {
            return trackables.ToArray();
        }

        internal void EnableBehaviours(bool enable)
        {
            foreach (TrackableBehaviour behaviour in behaviours)
            {
                if (behaviour != null) behaviour.enabled = enable;
            }
        }

        internal void DestroyBehaviours()
        {
            foreach (TrackableBehaviour behaviour in behaviours)
            {
                if (behaviour != null) Object.Destroy(behaviour.gameObject);
            }
            behaviours.Clear();
            trackables.Clear();
        }

        private static string FullPath(string path, VuforiaUnity.StorageType storageType)
        {
            // Every storage type but STORAGE_ABSOLUTE resolves under streamingAssetsPath in this
            // stub, whereas in the SDK only STORAGE_APPRESOURCE names files bundled with the app
            // and STORAGE_APP names the app's private storage.
            return storageType == VuforiaUnity.StorageType.STORAGE_ABSOLUTE ? path : Application.streamingAssetsPath + "/" + path;
        }
    }
}
