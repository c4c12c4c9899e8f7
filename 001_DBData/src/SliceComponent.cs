/*
 * Builds and updates one wheel slice from its SliceData. Roulette instantiates the slice prefab,
 * fills in sliceData and rouletteHeigth, sets the angles with SetSliceAngleValues, calls
 * CreateSlice and finally calls SetupParents. CreateSlice paints the body, text and icon, names
 * the object after the slice and subscribes to language changes so the text is rebuilt on a
 * switch; OnDestroy removes that subscription. The Change and Add methods update the stored values
 * and then the displayed text.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class SliceComponent : MonoBehaviour
{
    [Space]
    [Header("Slice Parameters")]
    public SliceData sliceData;
    public Image sliceImageComponent;
    public TextMeshProUGUI sliceTextComponent;
    public Image sliceInnerImageComponent;

    [HideInInspector]
    public Sprite sliceSprite;

    public RectTransform sliceRect;
    public RectTransform sliceTextRect;
    public RectTransform sliceInnerImageRect;
    public Animator sliceAnimator;

    public float rouletteHeigth;

    public void CreateSlice()
    {
        // Single-colour slices are a filled image sized by angle; other types use a sprite.
        if (sliceData.slicetype == SliceTypes.SingleColor)
        {
            SetFillAmount();
        }
        else
        {
            SetSliceBodyImage();
        }
        
        SetSliceText();
        SetupSliceIcon();

        // GoToSlice and SetToSlice read slice.name, so it is set here to the data's slice name.
        this.name = sliceData.sliceName;
        ResetSliceRectTransform();

        // Subscribed after the first SetSliceText call, so the text is already set; each language
        // switch reruns SetSliceText.
        Localization.Instance.OnLanguageSwitchEvent += SetSliceText;
    }

    private void OnDestroy()
    {
        Localization.Instance.OnLanguageSwitchEvent -= SetSliceText;
    }

    private void SetSliceText()
    {
        string sliceText = sliceData.sliceTextValue;

        // Only the four reward words are localized, through a key made of wheel_ plus the
        // lower-cased value, so MoreSpins becomes wheel_morespins. Numbers and any other text are
        // shown as stored.
        switch (sliceText)
        {
            case "Attack":
            case "MoreSpins":
            case "Steal":
            case "Shield":
                sliceText = Localization.Instance.GetText("wheel_" + sliceData.sliceTextValue.ToLower());
                break;
            default:
                sliceText = sliceData.sliceTextValue;
                break;
        }

        sliceTextComponent.text = sliceText; 
    }

    public void SetupSliceIcon()
    {
        if (sliceData.sliceIcon != null)
        {
            sliceInnerImageComponent.sprite = sliceData.sliceIcon;
            sliceInnerImageComponent.enabled = true;
        }
        else
            sliceInnerImageComponent.enabled = false;
    }

    void SetSliceBodyImage()
    {
        // Needs both a sprite and the Image type; otherwise the body image keeps whatever the
        // prefab had.
        if (sliceSprite != null && sliceData.slicetype == SliceTypes.Image)
        {
            sliceImageComponent.sprite = sliceSprite;
            sliceImageComponent.color = Color.white;
        }
    }

    void SetFillAmount()
    {
        // The fill equals the slice's share of the circle, so a 60-degree slice fills 60 / 360 ≈
        // 0.167.
        sliceImageComponent.fillAmount = sliceData.sliceAngles.totalAngle / 360f;
        sliceImageComponent.color = sliceData.sliceBodyColor;
    }

    public void SetSliceAngleValues(float startAngle, float endAngle)
    {
        sliceData.sliceAngles.startAngle = startAngle;
        sliceData.sliceAngles.endAngle = endAngle;
        // Example: start 300 and end 360 give a middle of 330 and a total of 60. Roulette turns
        // the wheel to the middle angle to land on a slice.
        sliceData.sliceAngles.middleOfSliceAngle = (endAngle + startAngle) / 2;
        sliceData.sliceAngles.totalAngle = endAngle - startAngle;
    }

    void ResetSliceRectTransform()
    {
        // GetComponentInParent checks this object first, so the width comes from the nearest
        // RectTransform, starting with the slice itself.
        var mainParent = transform.GetComponentInParent<RectTransform>();
        sliceRect.sizeDelta = new Vector2(mainParent.rect.width, rouletteHeigth);
        sliceRect.anchoredPosition = Vector2.zero;       
        sliceRect.localScale = Vector3.one;
        // Offsets the slice by the negative of rect.y, a value that depends on its pivot and
        // height.
        sliceRect.localPosition = new Vector3(0f, -sliceRect.rect.y, 0f);
    }

    public void ChangeSliceIntValue(int value)
    {
        sliceData.sliceIntValue = value;
    }

    public void AddSliceIntValue(int value)
    {
        sliceData.sliceIntValue = sliceData.sliceIntValue + value;
    }

    public void ChangeSliceStringValue(string value)
    {
        sliceData.sliceTextValue = value;
        // Writes the raw string to the display, bypassing the localization done in SetSliceText
        // until the next language switch.
        ChangeSliceTextHUD(value);
    }

    public void ChangeSliceTextHUD(string HUDText)
    {
        sliceTextComponent.text = HUDText;
    }

    public void ChangeSliceBodyImage(Sprite image)
    {
        if(sliceData.slicetype == SliceTypes.Image)
        {
            sliceImageComponent.sprite = image;
            sliceImageComponent.color = Color.white;
        }
    }

    public void ChangeSliceColor(Color sliceColor)
    {
        sliceImageComponent.color = sliceColor;
    }

    public void ChangeSliceValue( int value)
    {
        ChangeSliceIntValue(value);
        // Keeps the number and its text in step: the integer is stored raw, and the display uses
        // the NumberFormatter form.
        ChangeSliceStringValue(NumberFormatter.ToFormattedString(value, true));
    }

    public void AddSliceValue( int value)
    {
        AddSliceIntValue(value);
        ChangeSliceStringValue(sliceData.sliceTextValue);
    }

    public string GetSliceName()
    {
        return sliceData.sliceName;
    }

    public int GetSliceIntValue()
    {
        return sliceData.sliceIntValue;
    }

    public string GetSliceTextValue()
    {
        return sliceData.sliceTextValue;
    }

    public void SetupParents()
    {
        // The wheel is reached through the application's model rather than through a field, so
        // MVCApplication must be set up before slices are created.
        Roulette _rouletteInstance = MVCApplication.instance.model.RouletteModel.rouletteReference;

        sliceImageComponent.gameObject.name = sliceData.sliceName;
        // Moving each part under one shared anchor per layer puts all slice backgrounds, icons and
        // texts in separate groups, so every text draws over every background whatever the slice
        // order.
        sliceImageComponent.GetComponent<RectTransform>().SetParent(_rouletteInstance.rouletteSlicesBgAnchor);

        sliceInnerImageRect.gameObject.name = sliceData.sliceName;
        sliceInnerImageRect.GetComponent<RectTransform>().SetParent(_rouletteInstance.rouletteSlicesImageAnchor);

        sliceTextRect.gameObject.name = sliceData.sliceName;
        sliceTextRect.GetComponent<RectTransform>().SetParent(_rouletteInstance.rouletteSlicesTextAnchor);
    }
}
