/*
 * Builds one hotspot view per HotspotsData entry on the world canvas at startup. On each left
 * mouse press it casts a physics ray from TargetSpaceCamera and toggles the hotspot it hits,
 * leaving at most one open. Opens and closes are reported through the two events by the hotspot's
 * GameObject name, which is set to its Title.
 */
using System;
using Trigger.Utils;
using UnityEngine;

namespace Trigger.Dalradex
{

    public class DalradexHotspotController : MonoBehaviour
    {

        [Serializable]
        public struct HotspotData
        {
            public string          Title;
            public string          Body;
            public Sprite          Image;
            public RectTransform   Position;
        }

        /// <summary>
        /// Both events start as empty lambdas, so they can be invoked without a null check.
        /// </summary>
        public System.Action<string>            Evt_HotspotOpened   = (s) => {};
        public System.Action<string>            Evt_HotspotClosed   = (s) => {};

        public Camera                           TargetSpaceCamera;
        public Canvas                           WorldCanvas;
        public Transform                        DreadnoughtView;
        public GameObject                       HotspotPrefab;
        public DalradexHotspotPromptController   HotspotPrompt;

        public HotspotData[]                    HotspotsData;

        private System.Collections.Generic.List<DalradexHotspotView> _hotspots;

        private void Awake()
        {
            _hotspots = new System.Collections.Generic.List<DalradexHotspotView>(HotspotsData.Length);

            foreach (var data in HotspotsData)
            {
                var hotspot = ((GameObject)GameObject.Instantiate(HotspotPrefab, WorldCanvas.transform, false)).GetComponent<DalradexHotspotView>();

                hotspot.TitleText.text = data.Title;
                hotspot.TextAnimator.UpdateText(data.Body);
                hotspot.ContentImage.sprite = data.Image;
                hotspot.HotspotAnimator.Init();

                hotspot.transform.SetTo(data.Position);
                hotspot.name = data.Title;

                _hotspots.Add(hotspot);
            }
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                CastRay(Input.mousePosition);
            }
        }

        /// <summary>
        /// Raises the close event only for hotspots that were open, then switches them off.
        /// </summary>
        private void DisableAll()
        {
            foreach (var hs in _hotspots)
            {
                if (hs.IsOn)
                {
                    Evt_HotspotClosed(hs.name);
                    hs.IsOn = false;
                }
            }
        }

        private void CastRay(Vector2 touchPos)
        {
            RaycastHit hitInfo;
            Ray ray = TargetSpaceCamera.ScreenPointToRay(touchPos);

            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity))
            {
                var hitObj = hitInfo.transform.gameObject;
                var hotspot = hitObj.GetComponent<DalradexHotspotView>();

                if (hotspot != null)
                {

                    Debug.Log("Hotspot has been hit: " + hitObj.name);
                    // The state is read before DisableAll, which also switches this hotspot off;
                    // tapping an open hotspot therefore closes it and raises only the close event.
                    var shouldBeOn = !hotspot.IsOn;
                    DisableAll();
                    hotspot.IsOn = shouldBeOn;
                    // Moving it to the last sibling draws it above the other hotspots on the
                    // canvas.
                    hitObj.transform.SetSiblingIndex(hitObj.transform.parent.childCount - 1);

                    // The prompt is dismissed and the sound plays on every hotspot hit, whether
                    // the hotspot opened or closed.
                    HotspotPrompt.Dismiss();
                    if (shouldBeOn)
                    {
                        Evt_HotspotOpened(hitObj.name);
                    }

                    Service<DalradexAudioService>.I.PlaySFX(SFXType.Dalradex_Hotspot_Down);
                }
                else
                {
                    // A hit on anything without a hotspot view, or no hit at all, closes every
                    // open hotspot.
                    DisableAll();
                }
            }
            else
            {
                DisableAll();
            }
        }
    
    }

}
