using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResourceEffect : MonoBehaviour {

	public Image m_image;
	public TextMeshProUGUI m_text;

    /// <summary>
    /// Shows the earn resource.
    /// </summary>
    /// <param name="amount">Amount.</param>
    /// <param name="rectTransform">The transform to spawn the effect on.</param>
    /// <param name="timer">Timer.</param>
	public void ShowEarnResource(int amount, Transform rectTransform, float timer = 1.0f, bool formattedString = false) {
		// The text has a leading " + ", so 1500 shows as " + 1500", or in NumberFormatter form
		// when formattedString is set.
		m_text.text = " + " + (formattedString ? NumberFormatter.ToFormattedString(amount) : amount.ToString());
		
        // The effect grows from zero scale, so it appears out of nothing.
        transform.localScale = Vector3.zero;
		this.gameObject.SetActive (true);
        
        Vector3 worldSpawn = rectTransform.position;

        // Change the position of the effect to the world position
        this.transform.position = worldSpawn;
        // Set final position much higher than resource
        Vector3 localPosition = this.transform.localPosition + new Vector3(0, 40, 0);
        
        iTween.ScaleTo(gameObject, new Vector3(1.0f, 1.0f, 1.0f), timer);
        // The rise takes half of timer while scaling takes all of it, so with timer 1 the effect
        // stops rising after 0.5 s, when DisableSpinEarnIcon hides it.
        iTween.MoveTo(gameObject, iTween.Hash("position", localPosition, "islocal", true, "time", timer / 2,
			"easeType", iTween.EaseType.easeInSine, "oncompletetarget", gameObject, "oncomplete", "DisableSpinEarnIcon"));
	}


    /// <summary>
    /// Shows the earn resource.
    /// </summary>
    /// <param name="amount">Amount.</param>
    /// <param name="position">The position to spawn the effect on.</param>
    /// <param name="timer">Timer.</param>
	public void ShowEarnResourceIcon(DBData.UserResourcesKey resource, int amount, Vector3 position, float timer = 1.0f, bool formattedString = false) {
		// Set image color and sprite
		ResourceImgColor imgResourceColor = MVCApplication.instance.inGameObjectReferences.GetImageColor(resource);
        m_image.sprite = imgResourceColor.sprite;
        m_text.color = imgResourceColor.textColor;
        m_text.text = " + " + (formattedString ? NumberFormatter.ToFormattedString(amount) : amount.ToString());

        // Enable effect and set initial scale to 0
        transform.localScale = Vector3.zero;
        this.gameObject.SetActive(true);
        
        Vector3 worldSpawn = position;

        // Change the position of the effect to the world position
        this.transform.position = worldSpawn;
        // Set final position much higher than resource
        Vector3 localPosition = this.transform.localPosition + new Vector3(0, 40, 0);

        iTween.ScaleTo(gameObject, new Vector3(1.0f, 1.0f, 1.0f), timer);
        iTween.MoveTo(gameObject, iTween.Hash("position", localPosition, "islocal", true, "time", timer / 2,
            "easeType", iTween.EaseType.easeInSine, "oncompletetarget", gameObject, "oncomplete", "DisableSpinEarnIcon"));
	}

	/// <summary>
	/// Called by name when the rise ends; OnDisable then removes the effect.
	/// </summary>
	void DisableSpinEarnIcon()
	{
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Any disabling, including a parent being switched off, removes the effect for good, so it
	/// cannot be reused.
	/// </summary>
	void OnDisable()
	{
		Destroy (gameObject);
	}

    /// <summary>
    /// Clones this object, so a prefab or any template can serve; the copy is placed under parent
    /// without keeping its world position.
    /// </summary>
    public void CreateAndShowEarnResourceIcon(DBData.UserResourcesKey resourceKey, int amount, Transform parent, Vector3 position)
    {
        var newResource = GameObject.Instantiate(gameObject);
        newResource.transform.SetParent(parent, false);
        newResource.GetComponent<ResourceEffect>().ShowEarnResourceIcon(resourceKey, amount, position);
    }

}
