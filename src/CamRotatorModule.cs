/*
 * Builds a draggable panorama strip at the bottom of the main canvas that acts as a compass for
 * the camera. Setup sizes the strip so that its visible window covers the camera's horizontal
 * field of view out of the full 360° image. It attaches an ImageRotatorZone, which scrolls the
 * image with the camera's yaw and turns drags into camera rotation. Every frame, UpdateModule
 * hides the strip outside the basic camera mode or while the simulation module's profile view is
 * shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CamRotatorModule : MonoBehaviour, IModule
{
    private RawImage mImg;
    private GameObject RotatorUI;
    private ImageRotatorZone imgRotator;

    public void Activate()
    {
        
    }
    
    public void Deactivate()
    {
        
    }
    
    public bool SetMode(int pMode)
    {
        return true;
    }

    /// <summary>
    /// Pointer currently dragging the strip: -1 before any drag, int.MinValue after one ends.
    /// </summary>
    public int PointerIdUse
    {
        get { return imgRotator.currentPointerId; }
    }

    void Update()
    {
        UpdateModule();
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        RotatorUI = new GameObject("RotatorBg");
        RotatorUI.layer = LayerMask.NameToLayer("UI");
        RotatorUI.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RotatorUI.transform.SetAsLastSibling();
        Texture2D img = pStyle.GetTexture2D(CamRotatorModuleStyle.FrontImage, FilterMode.Bilinear, TextureWrapMode.Repeat);
        float vFOVRad = BaseApplication.GetInstance().CameraMgr.GetCamera().fieldOfView * Mathf.Deg2Rad;
        // Horizontal FOV from the vertical FOV and the aspect ratio: at 60° and 16:9, tan 30° ×
        // 1.78 ≈ 1.03, atan ≈ 45.7°, so about 91.5°.
        float hFOVRad = 2f * Mathf.Atan(Mathf.Tan(vFOVRad / 2f) * BaseApplication.GetInstance().CameraMgr.GetCamera().aspect);
        float hFOV = Mathf.Rad2Deg * hFOVRad;
        float unitImg = hFOV / 360f;
        float mWidth = pStyle.GetVec2(CamRotatorModuleStyle.Size).x;
        // The height keeps the image's aspect for the visible slice: at a 300 px width and unitImg
        // 0.254 the full image would span about 1181 px, so a 4096×256 image gives about 74 px.
        float mHeight = (mWidth / unitImg) * img.height / img.width;


        GameObject centerImg = new GameObject("center");
        centerImg.transform.SetParent(RotatorUI.transform);

        Image Img = centerImg.AddComponent<Image>();
        Img.sprite = pStyle.GetSprite(CamRotatorModuleStyle.CenterImage);
        Img.rectTransform.anchorMin = Vector2.zero;
        Img.rectTransform.anchorMax = Vector2.one;
        Img.rectTransform.offsetMin = Vector2.zero;
        Img.rectTransform.offsetMax = Vector2.zero;
        Img.preserveAspect = true;
        // The overlay ignores raycasts so that drags reach the rotator image.
        centerImg.AddComponent<CanvasGroup>().blocksRaycasts = false;

        Image background = RotatorUI.AddComponent<Image>();
        background.sprite = pStyle.GetSprite(CamRotatorModuleStyle.Background);
        RectTransform trRotator = background.rectTransform;
        trRotator.localScale = Vector3.one;
        trRotator.anchorMax = trRotator.anchorMin = trRotator.pivot = new Vector2(0.5f, 0.0f);
        trRotator.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, mWidth);
        trRotator.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mHeight);
        trRotator.anchoredPosition3D = pStyle.GetVec3(CamRotatorModuleStyle.Position);


        GameObject imgOnBg = new GameObject("RotatorImage");
        imgOnBg.transform.SetParent(trRotator);

		imgRotator = imgOnBg.AddComponent<ImageRotatorZone>();
		mImg = imgOnBg.AddComponent<RawImage>();
		mImg.rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
		mImg.rectTransform.anchorMin = new Vector2(0.0f, 0.0f);
		mImg.rectTransform.offsetMin = new Vector2(0.0f, 0.0f);
		mImg.rectTransform.offsetMax = new Vector2(0.0f, 0.0f);
		mImg.texture = img;
        // The window spans half a field of view on each side of u = 0, so the image's left edge
        // starts centred under the strip; ImageRotatorZone then adds yaw/360 to this start every
        // frame.
        mImg.uvRect = new Rect(-hFOV / 2f / 360, 0.0f, hFOV / 360, 1.0f);
        imgRotator.textureDelta = mImg.uvRect.x;
        yield return null;
    }


    private void OnClick()
    {
        BaseApplication.GetInstance().CameraMgr.AnimateRotAround(90f, 0.5f);
    }

    

    public void UpdateModule()
    {
        bool isProfileRoad = false;
        SimulationModule simMod;
        if (BaseApplication.GetModule(out simMod))
            isProfileRoad = simMod.mProfil.gameObject.activeSelf;
        RotatorUI.SetActive(BaseApplication.GetInstance().CameraMgr.Mode == CamMode.Basic && !isProfileRoad);
    }

    public void UpdateLanguage()
    {
        
    }
}
