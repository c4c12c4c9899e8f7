/*
 * Steps through an intro with an animator: StartIntro clears the loading screen, resets the page
 * count and stores the end callback that ExitIntro runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IntroNavigation : MonoBehaviour
{

    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private Animator m_ ;

    private Action m_onEnded;

    int m_curPage;

    [SerializeField]
    int m_totalPages = 7;

    public void StartIntro(Action onEnded)
    {
        MVCApplication.instance.scenesManager.RemoveLoading();
        m_curPage = 0;
        m_onEnded = onEnded;
    }
    
    public void NextPage()
    {
        // With m_totalPages at 7, the calls made at pages 0 to 7 fire next, and the ninth call
        // exits.
        if (m_curPage <= m_totalPages)
            m_animator.SetTrigger("next");
        else
            ExitIntro();
        m_curPage++;
    }

    public void ExitIntro()
    {
        m_onEnded();
        SoundManager.instance.StopAllSounds();
    }
}
