/*
 * Gives a masking Image its own material from the "UI/InverseMask" shader and writes an offset
 * into that material's _Offset property, refreshing the Mask whenever the offset changes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteAlways]
[RequireComponent(typeof(Mask))]
[RequireComponent(typeof(Image))]
[DisallowMultipleComponent]
public class InverseMask : UIBehaviour {

    [SerializeField] private Vector4 m_Offset = Vector4.zero;

    public Vector4 offset
    {
        get { return m_Offset; }
        set
        {
            // An unchanged value returns early and skips the material update.
            if (m_Offset == value) {
                return;
            }
            // The Mask is turned off before the material changes and back on afterwards, so it is
            // re-enabled with the updated graphic material.
            mask.enabled = false;
            m_Offset = value;
            graphic.material.SetVector("_Offset", offset);
            graphic.SetMaterialDirty();
            mask.enabled = true;
        }
    }

    [NonSerialized] private Graphic m_Graphic;
    public Graphic graphic
    {
        get
        {
            return m_Graphic ?? (m_Graphic = GetComponent<Graphic>());
        }
    }

    Mask mask;

    protected InverseMask() {
    }

    protected override void Awake() {
        base.Awake();
        mask = GetComponent<Mask>();
        // Each instance gets a new material, so writing _Offset affects only this graphic.
        graphic.material = new Material(Shader.Find("UI/InverseMask"));
    }
}
