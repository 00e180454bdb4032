using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
/// <summary>
/// A UI slider component that serve as on/off toggle.
/// </summary>
public class UIOnOffToggle : MonoBehaviour
{
    /// <summary>
    /// Occurs when value changed (by clicking on the switch).
    /// </summary>
    public event EventHandler<EventArgs> ValueChanged;

    #region Constants

    private const string cResourcesPath = "ToggleOnOff";
    private const float ANIMATION_TIME = 0.2f;

    #endregion

    #region Public Instance Methods

    /// <summary>
    /// Creates an instance of this class
    /// </summary>
    public static UIOnOffToggle CreateOnOffToggle(Color pBackground, Color pFill, Color pHandle)
    {
        UIOnOffToggle onoff = ((GameObject.Instantiate(Resources.Load<GameObject>(cResourcesPath))).GetComponent<UIOnOffToggle>());
        onoff.background.color = pBackground;
        onoff.fill.color = pFill;
        onoff.handle.color = pHandle;
        return onoff;
    }

    /// <summary>
    /// Start
    /// </summary>
    public void Init()
    {
        // Init must run before anything else. Update does nothing until mSlider is set, and
        // UpdateColors needs it.
        mButton = GetComponentInChildren<Button>();
        mButton.onClick.AddListener(() => SetValue(!IsOn));
        mSlider = GetComponentInChildren<Slider>();
        UpdateColors();
        onImage.sprite = OnSprite;
        offImage.sprite = OffSprite;
    }

    /// <summary>
    /// Unity update
    /// </summary>
    private void Update()
    {
        if(mSlider == null)
        {
            return;
        }
        //Check whether we have to fix the state o the slider
        if (Input.GetMouseButtonUp(0) && mValueChanged)
        {
            StartCoroutine(FixValue());
        }
        //For some reason the Slider component does not trigger the event when it is changed directly (very nasty)
        if (saveValue != mSlider.value)
        {
            // Slider changes are found by polling against saveValue. mValueChanged records whether
            // the change happened with the mouse held, meaning a drag, which is what triggers the
            // snap on release.
            mValueChanged = Input.GetMouseButton(0);
            UpdateColors();
            saveValue = mSlider.value;
        }
    }

    /// <summary>
    /// Sets coor considering value of slider
    /// </summary>
    private void UpdateColors()
    {
        // The two labels cross-fade between the on and off colours. The icons fade through alpha
        // only, fully visible at their own end of the slider.
        OnTxt.color = Color.Lerp(OffColorTxt, OnColorTxt, mSlider.value);
        OffTxt.color = Color.Lerp(OnColorTxt, OffColorTxt, mSlider.value);
        handle.color = Color.Lerp(OffHandleColor, OnHandleColor, mSlider.value);
        background.color = Color.Lerp(OffBackgroundColorTxt, OnBackgroundColor, mSlider.value);
        Color lInvisible = new Color(1, 1, 1, 0);
        onImage.color = Color.Lerp(lInvisible, Color.white, mSlider.value);
        offImage.color = Color.Lerp(Color.white, lInvisible, mSlider.value);
    }

    /// <summary>
    /// Use this method to externally change the switch value
    /// </summary>
    /// <param name="pValue">The new value</param>
    public void SetValue(bool pValue)
    {
        // Setting the current value again starts no animation and raises no event.
        if(IsOn != pValue)
        {
            IsOn = pValue;
            if (pValue)
            {
                StartCoroutine(FixValue(1));
            }
            else
            {
                StartCoroutine(FixValue(0));
            }
        }
    }

    /// <summary>
    /// Fixes the switch position so it cannot stay in the middle
    /// </summary>
    /// <param name="lForceValue">Force to snap to this value</param>
    private IEnumerator FixValue(float lForceValue = -1)
    {
        float lTime = 0;
        float lStartTime = Time.time;
        float lStartValue = mSlider.value;
        // Without a forced target, the slider snaps to the nearer end; exactly 0.5 goes to 0.
        float lTargetValue = mSlider.value > 0.5f ? 1 : 0;
        if (lForceValue >= 0)
        {
            lTargetValue = lForceValue;
        }

        // lTime reaches 1 after ANIMATION_TIME (0.2 s). The last pass runs with lTime at or above
        // 1.
        while (lTime < 1)
        {
            lTime = (Time.time - lStartTime) / ANIMATION_TIME;
            mSlider.value = Mathfx.Berp(lStartValue, lTargetValue, lTime);
            UpdateColors();
            yield return null;
        }
        UpdateColors();

        mValueChanged = false;
        // IsOn is recomputed from the final slider value, so a drag also updates it before
        // ValueChanged fires.
        IsOn = mSlider.value > 0.5f;

        // ValueChanged fires at the end of every FixValue, including ones started by SetValue or
        // by the button.
        if (ValueChanged != null)
        {
            ValueChanged(this, null);
        }
    }
    #endregion

    #region Public Instance Fields

    public Image background;
    public Image fill;
    public Image handle;
    public Image onImage;
    public Image offImage;

    public bool IsOn;

    public Text OnTxt;
    public Text OffTxt;
    public Color OnColorTxt;
    public Color OffColorTxt;
    public Color OnHandleColor;
    public Color OffHandleColor;
    public Color OnBackgroundColor;
    public Color OffBackgroundColorTxt;
    public Sprite OnSprite;
    public Sprite OffSprite;

    #endregion

    #region Private Instance Fields

    private Slider mSlider;
    private bool mValueChanged;
    private Button mButton;
    private float saveValue;

    #endregion
}
