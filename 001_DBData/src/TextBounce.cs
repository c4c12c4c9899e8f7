/*
 * Animates a popup text with a user picture. Setup shows and resets the object, raises its canvas
 * with sorting order 150, loads the picture, bounces the text to the shadow's position and then
 * resizes and shows the shadow. Disabling the object destroys it, so each instance is used once.
 */
using DBData;
using UnityEngine;
using UnityEngine.UI;

public class TextBounce : MonoBehaviour
{
    public Text textComponent;
    public SocialInfo socialInfo;
    public UserPictureHUD userPictureHUD;
    public RectTransform shadowRect;

    public void Setup()
    {
        gameObject.Activate();
        ResetRect();

        GetComponent<Canvas>().overrideSorting = true;
        GetComponent<Canvas>().sortingOrder = 150;

        userPictureHUD.GetUserPicture(socialInfo);

        iTween.MoveTo(textComponent.gameObject, iTween.Hash("position", shadowRect.position, "time", 0.5f, "easeType", iTween.EaseType.easeOutBounce));
        shadowRect.gameObject.Deactivate();
        // The shadow is widened to the text width plus 50 only after 0.01 seconds, using the
        // text's width at that point.
        this.ExecuteDelayed(() =>
        {
            shadowRect.sizeDelta = new Vector2(textComponent.rectTransform.sizeDelta.x + 50, shadowRect.sizeDelta.y);
            shadowRect.gameObject.Activate();
        },0.01f);
    }

    void OnDisable()
    {
        Destroy(gameObject);
    }

    void ResetRect()
    {
        RectTransform rect = GetComponent<RectTransform>();
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
    }
}
