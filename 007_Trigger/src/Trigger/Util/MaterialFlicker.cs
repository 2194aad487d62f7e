using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Util
{
    /// <summary>
    /// Shader properties that MaterialFlicker writes; each is the shader's "_" + name.
    /// </summary>
    public enum MaterialProperty
    {
        Flicker,
        DistortionScale,
        DistortionOverride,
        Offset,
    }

    /// <summary>
    /// Writes the flicker into the materials of the Images and Texts under this object. Each
    /// graphic gets its own copy of its material, so other users of the asset are untouched.
    /// </summary>
    public class MaterialFlicker : Flicker
    {
        public bool EnableFlicker = true;
        public bool EnableDistortionScale;
        /// <summary>
        /// The distortion scale follows the flicker up to this value.
        /// </summary>
        public float DistortionCap = 0.1f;
        public float Offset;

        private List<Material> _imageMaterials;
        private List<Material> _textMaterials;

        /// <summary>
        /// The current flicker value; setting it writes it to the materials at once.
        /// </summary>
        public float Flicka
        {
            get { return _flicker; }
            set { _flicker = value; ApplyFlicker(); }
        }

        protected override void ApplyFlicker()
        {
            if (EnableFlicker)
            {
                ApplyImageMaterials(MaterialProperty.Flicker, _flicker);
                ApplyTextMaterials(MaterialProperty.Flicker, _flicker);
            }

            if (EnableDistortionScale)
            {
                ApplyImageMaterials(MaterialProperty.DistortionScale, Mathf.Min(DistortionCap, _flicker));
            }

            ApplyImageMaterials(MaterialProperty.Offset, Offset);
        }

        protected void ApplyImageMaterials(MaterialProperty property, float value)
        {
            if (_imageMaterials == null)
            {
                _imageMaterials = CopyMaterials(GetComponentsInChildren<Image>(true));
            }
            SetAll(_imageMaterials, property, value);
        }

        protected void ApplyTextMaterials(MaterialProperty property, float value)
        {
            if (_textMaterials == null)
            {
                _textMaterials = CopyMaterials(GetComponentsInChildren<Text>(true));
            }
            SetAll(_textMaterials, property, value);
        }

        private static List<Material> CopyMaterials(Graphic[] graphics)
        {
            var materials = new List<Material>();
            foreach (var graphic in graphics)
            {
                if (graphic.material == null)
                {
                    continue;
                }
                graphic.material = new Material(graphic.material);
                materials.Add(graphic.material);
            }
            return materials;
        }

        private static void SetAll(List<Material> materials, MaterialProperty property, float value)
        {
            foreach (var material in materials)
            {
                material.SetFloat("_" + property, value);
            }
        }
    }
}
