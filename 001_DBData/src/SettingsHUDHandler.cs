/*
 * Runs the settings popup. Open fills the user's name, picture, id, version, sound toggles and
 * language list, and the toggle and selector handlers write choices to the sound manager,
 * PlayerPrefs and localization. OnEnable and OnDisable tie the back-button registration, audio
 * snapshot and popup sounds to the object's active state, so the Activate and Deactivate calls in
 * Open and Close drive them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsHUDHandler : MVCElement
{
    public UserPictureHUD m_picture;
    public TextMeshProUGUI m_userName;
    public TextMeshProUGUI m_uid;
    public TextMeshProUGUI m_versionNumber;
    public Toggle m_sfxToggle;
    public Toggle m_musicToggle;
    public UISelectableText m_selectableText;

    public void BackButton()
    {
        // Ignored while the popup is not in the active hierarchy.
        if (gameObject.activeInHierarchy)
        {
            Close();
        }
    }

    public void OnEnable()
    {
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
    }

    public void OnDisable()
    {
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
    }

    public void Open()
    {
        FlowManager.SetScreen(FlowManager.screen.Settings);
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        gameObject.Activate();

        app.hudManager.screenNavigationHandler.ResetLateralMenus();
        app.hudManager.interactionManager.DisableAllTouches();

        // Name and picture arrive through a callback and may fill in after the popup is already
        // showing.
        SocialManager.instance.GetSocialInfo(
            this.addAction<DBData.SocialInfo>((socialnfo) =>
        {
            m_userName.text = ExtensionDBData.EncodeGS(socialnfo.DisplayName);
            m_picture.GetUserPicture(socialnfo, app.controller.subscriptionController.IsVIP);
        }));

        m_uid.text = GamesparksPlugin.Instance.UserID;
        m_versionNumber.text = Application.version + "v";

        // A missing key counts as on; any stored value other than 1 reads as off.
        m_sfxToggle.isOn = (PlayerPrefs.GetInt(Settings.PP_SoundKey, 1) == 1 ? true : false);
        m_musicToggle.isOn = (PlayerPrefs.GetInt(Settings.PP_MusicKey, 1) == 1 ? true : false);

        m_selectableText.Texts.Clear();

        foreach (var item in Localization.Instance.GetAvailableLanguages)
        {
            m_selectableText.Texts.Add(item.Name);
        }

        // The list is rebuilt on each Open and the current language is preselected by its index; a
        // current name absent from the list gives -1.
        m_selectableText.Setup(m_selectableText.Texts.IndexOf(Localization.Instance.GetCurrentLanguage.Name));
    }

    public void Close()
    {
        FlowManager.BackPreviousScreen();
        app.hudManager.interactionManager.EnableAllTouches();
        gameObject.Deactivate();
    }

    public void SetupMusic()
    {
        var soundManager = SoundManager.instance;
        if (m_musicToggle.isOn == true)
            soundManager.UnMuteMusic();
        else
            soundManager.MuteMusic();

        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        // Stored as 1 or 0, which Open reads back into the toggle.
        PlayerPrefs.SetInt(Settings.PP_MusicKey, m_musicToggle.isOn ? 1 : 0);
    }

    public void SetupSound()
    {
        var soundManager = SoundManager.instance;
        if (m_sfxToggle.isOn == true)
            soundManager.UnMuteSFX();
        else
            soundManager.MuteSFX();

        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        PlayerPrefs.SetInt(Settings.PP_SoundKey, m_sfxToggle.isOn ? 1 : 0);
    }

    public void SetupLanguage()
    {
        string languageTxt = m_selectableText.Selected;

        var localization = Localization.Instance;

        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        // Maps the selected display name back to its language id through the available language
        // list.
        int id = localization.GetAvailableLanguages.Find(l => l.Name.Equals(languageTxt))._id;
        localization.SwitchLanguage(id);
    }

    public void Logout()
    {
        // The login kind is stored as NOT_CONNECTED before any logout. The two social logouts run
        // one after another, and the backend connection closes only from the innermost callback.
        PlayerPrefs.SetInt(AccountLogin.LastLoginKey, (int)AccountLogin.LoginKind.NOT_CONNECTED);

        FacebookPlugin.Instance.Logout(() =>
        {
            GooglePlugin.Instance.Logout(() =>
            {
                GamesparksPlugin.Instance.CloseConnection(true, GamesparksPlugin.CloseType.UNKNOWN);
            });
        });

        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
    }

    public void Restore()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
    }
}
