/*
 * Asset holding a list of gradient presets and one material. SetMaterialData copies the preset at
 * the given index into that material's shader properties, with bottomColor going to _Color and
 * topColor to _Color2. The index must be within spriteGradientData. Because the material is an
 * asset reference, every renderer sharing it shows the last preset applied.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SpriteGradientData", menuName = "SpriteGradientData/Create", order = 1)]
public class SpriteGradientData : ScriptableObject
{
    [System.Serializable]
    public class SpriteGradientFields
    {
        /// <summary>
        /// The stencil and color-mask fields are hidden in the Inspector, so they keep their
        /// defaults unless set from code or in the serialized asset.
        /// </summary>
        [HideInInspector]
        public float stencilID;
        [HideInInspector]
        public float stencilOperation;
        public Color bottomColor = new Color(43f,113f,255f,255f);
        public Color topColor = new Color(202f, 71f, 255f, 255f);
        public float percentSolid = 1f;
        public float percentOffset = 1f;
        public float scale = 1f;
        [HideInInspector]
        public float stencilComparison = 8f;
        [HideInInspector]
        public float stencilWriteMask = 255f;
        [HideInInspector]
        public float stencilReadMask = 255f;
        [HideInInspector]
        public float colorMask = 15f;
    }

    public List<SpriteGradientFields> spriteGradientData;

    public Material spriteGradientMaterial;

    /// <summary>
    /// Writes all ten values every call, so a preset fully replaces whatever an earlier index set
    /// on the material.
    /// </summary>
    public void SetMaterialData(int index) {
        spriteGradientMaterial.SetColor("_Color", spriteGradientData[index].bottomColor);
        spriteGradientMaterial.SetColor("_Color2", spriteGradientData[index].topColor);
        spriteGradientMaterial.SetFloat("_PercentSolid", spriteGradientData[index].percentSolid);
        spriteGradientMaterial.SetFloat("_PercentOffset", spriteGradientData[index].percentOffset);
        spriteGradientMaterial.SetFloat("_Scale", spriteGradientData[index].scale);
        spriteGradientMaterial.SetFloat("_StencilComp", spriteGradientData[index].stencilComparison);
        spriteGradientMaterial.SetFloat("_Stencil", spriteGradientData[index].stencilID);
        spriteGradientMaterial.SetFloat("_StencilWriteMask", spriteGradientData[index].stencilWriteMask);
        spriteGradientMaterial.SetFloat("_StencilReadMask", spriteGradientData[index].stencilReadMask);
        spriteGradientMaterial.SetFloat("_ColorMask", spriteGradientData[index].colorMask);
    }
}
