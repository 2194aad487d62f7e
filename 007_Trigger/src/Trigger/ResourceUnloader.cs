/*
 * Holds references to loaded assets and spawned GameObjects and releases them when the component
 * is disabled or when its CanvasGroup fades to an alpha of 0.1 or below. A release clears the
 * asset list, destroys each registered GameObject and calls LoaderService cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Trigger
{
    public class ResourceUnloader : MonoBehaviour
    {
        private List<UnityEngine.Object> _assets = new List<UnityEngine.Object>();

        private List<GameObject> _goAssets = new List<GameObject>();
        
        [SerializeField]
        private CanvasGroup _canvasGroup;

        private bool _hasUnloaded = false;

        private void OnDisable()
        {
            Unload();
        }

        private void Update()
        {
            // The flag limits the fade-out release to once per fade, and raising the alpha above
            // 0.1 again re-arms it.
            if(_canvasGroup.alpha <= 0.1f && !_hasUnloaded)
            {
                Unload();
                _hasUnloaded = true;
            }
            else if(_canvasGroup.alpha > 0.1f && _hasUnloaded)
            {
                _hasUnloaded = false;
            }
        }

        public void AddAsset(UnityEngine.Object obj)
        {
            _assets.Add(obj);
        }

        public void AddGoAsset(GameObject go)
        {
            _goAssets.Add(go);
        }
        
        public void RemoveGoAsset(GameObject go)
        {
            if (_goAssets.Contains(go))
            {
                Destroy(go);
                _goAssets.Remove(go);
            }
        }

        /// <summary>
        /// Plain assets are only dropped from the list, while registered GameObjects are destroyed.
        /// </summary>
        protected virtual void Unload()
        {
            while (_assets.Count > 0)
            {
                _assets.RemoveAt(0);
            }
            while (_goAssets.Count > 0)
            {
                Destroy(_goAssets[0]);
                _goAssets.RemoveAt(0);
            }
            Trigger.Service.LoaderService.I.Cleanup();
        }
    }
}
