/*
 * Shows a medal prefab and a faction light rig for one configured character, loaded from the
 * solvibex_assets bundle, and switches the attached MedalGyro on or off. Display destroys any
 * earlier medal and rig, builds both bundle paths from the configured names, and instantiates the
 * prefabs. It then registers them with the caller's ResourceUnloader. RemoveDisplay hands them
 * back to that unloader for destruction. CheckCharacter lets callers pick the instance matching a
 * character and faction pair.
 */
using UnityEngine;
using Trigger.Service;

namespace Trigger
{
    /// <summary>
    /// Used to display a prefab that contains an animated 3D medal
    /// </summary>
    public class Medal3D : MonoBehaviour
    {
        /// <summary>
        /// We allow to specify the names from the inspector
        /// </summary>
        [SerializeField]
        private string _characterName;
        
        [SerializeField]
        private string _factionName;

        /// <summary>
        /// Gyroscope script
        /// Is required on this script
        /// </summary>
        private MedalGyro _gyro;

        private GameObject _medal;
        private GameObject _lightRig;

        /// <summary>
        /// First method ran durring initialization
        /// </summary>
        void Awake()
        {
            // MedalGyro must sit on the same GameObject; otherwise _gyro is null and both gyro
            // methods throw.
            _gyro = GetComponent<MedalGyro>();
        }

        public bool CheckCharacter(string characterName, string factionName)
        {
            return characterName == _characterName && factionName == _factionName;
        }

        /// <summary>
        /// Notify the gyroscope to start checking for input
        /// </summary>
        public void ActivateGyro()
        {
            // Resetting captures the current device attitude as the neutral pose before one
            // immediate update, so the medal starts from an identity rotation.
            _gyro.DisableMovement = false;

            _gyro.ResetRotation();
            _gyro.UpdateRotation();
        }

        /// <summary>
        /// Notify the gyroscope to stop checking for input
        /// </summary>
        public void DeactivateGyro()
        {
            // The reset and single update still run, leaving the medal at the neutral pose while
            // MedalGyro.Update skips further movement.
            _gyro.DisableMovement = true;

            _gyro.ResetRotation();
            _gyro.UpdateRotation();
        }

        public void Display(ref ResourceUnloader resource)
        {
            // A repeat call replaces the previous medal and light rig, running LoaderService
            // cleanup after each destroy.
            if (_medal != null)
            {
                Destroy(_medal);
                LoaderService.I.Cleanup();
            }

            if (_lightRig != null)
            {
                Destroy(_lightRig);
                LoaderService.I.Cleanup();
            }

            // Spaces and hyphens are removed and the name lowercased, so a name "Ab-C D" loads
            // medals/abcd_medal.prefab.
            string path = "medals/" +
                    _characterName.Replace(" ", string.Empty)
                    .Replace("-", string.Empty)
                    .ToLower()
                    .Trim('-', ' ') + "_medal";

            GameObject obj = LoaderService.I.LoadFromBundle<GameObject>(path + ".prefab", "solvibex_assets");

            if (obj != null)
            {
                // The 180 degree Y turn becomes a local rotation, because parenting with
                // worldPositionStays false keeps local values.
                _medal = Instantiate(obj, Vector3.zero, Quaternion.Euler(0, 180, 0)) as GameObject;
                _medal.transform.SetParent(transform, false);
                resource.AddGoAsset(_medal);
            }
            else
            {
                Debug.LogError("Unable to load medal prefab at: " + path);
            }

            // Light rigs are keyed by faction with spaces turned into underscores. The character
            // name ALL GRAPHICS SCAN instead uses its own name, giving
            // medals/lights/all_graphics_scan_lights.prefab.
            string lightPath = "medals/lights/" + _factionName.ToLower().Replace(" ", "_") + "_lights";
            if (_characterName == "ALL GRAPHICS SCAN")
            {
                lightPath = "medals/lights/" + _characterName.ToLower().Replace(" ", "_") + "_lights";
            }
            GameObject lightObj = LoaderService.I.LoadFromBundle<GameObject>(lightPath + ".prefab", "solvibex_assets");

            if (lightObj != null)
            {
                _lightRig = Instantiate(lightObj, Vector3.zero, Quaternion.Euler(0, 180, 0)) as GameObject;
                _lightRig.transform.SetParent(transform, false);
                // The rig is placed relative to this object first, then moved to the parent while
                // keeping its world pose, so it does not follow the gyro rotation applied to this
                // transform.
                _lightRig.transform.SetParent(transform.parent, true);
                resource.AddGoAsset(_lightRig);
            }
            else
            {
                Debug.LogError("Unable to load light prefab at: " + lightPath);
            }
        }

        public void RemoveDisplay(ref ResourceUnloader resource)
        {
            if (_medal != null)
            {
                // The unloader destroys the object only if it was registered there, but the field
                // is cleared either way.
                resource.RemoveGoAsset(_medal);
                LoaderService.I.Cleanup();
                _medal = null;
            }

            if (_lightRig != null)
            {
                resource.RemoveGoAsset(_lightRig);
                LoaderService.I.Cleanup();
                _lightRig = null;
            }
        }
    }
}
