/*
 * Pops its object up to full scale with iTween on enable, and shrinks it to zero on a later
 * StartScaling call.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour 
{
    public float totalAnimationTime;
    private bool isEnabled;
    private Vector3 target = Vector3.one;

    void OnEnable() 
    {
        isEnabled = true;
        StartScaling();   
    }

    public void StartScaling()
    {
        CheckScale();   
    }

    void CheckScale()
    {   
        // isEnabled is cleared after the grow, so every following call shrinks until OnEnable sets
        // it again.
        if (isEnabled)
        {
            target = Vector3.one;
            isEnabled = false;
            Scale(iTween.EaseType.easeOutBack.ToString());
        }
        else
        {
            target = Vector3.zero;   
            Scale(iTween.EaseType.easeInBack.ToString());
        }
    }

    void Scale(string easeType)
    {
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", target, "easeType", easeType, "time", 0.5f));
    }
}
