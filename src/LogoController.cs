/*
 * Shows a sequence of logo objects and then loads the main menu scene. Start first shows a load
 * notice when the localization controller asks for one, and takes the logo id from its settings;
 * otherwise the logo chain starts at once. Each logo animation is expected to call
 * OnLogoAnimationFinished, which hides the current logo and shows the next one whose Id is empty
 * or equals that logo id, skipping the rest. After the last logo, StartGame disables this
 * component and starts loading the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoController : MonoBehaviour {
    public GameObject LoadNotice;
    public Text LoadNoticeText;

	[SerializeField]
	private ChaptersSettings m_ChaptersSettings;
    
	/// <summary>
	/// -1 means no logo has been shown yet, so the first StartNextLogo call hides nothing.
	/// </summary>
	int m_CurrendLogoIdx = -1;

	public LogoById[] Logos;

    private string m_LogoId;

	private void Start () {
        // A window under 100 pixels wide or tall is reset to 640x480, windowed.
        if (Screen.width < 100 || Screen.height < 100) {
            Screen.SetResolution(640, 480, false);
        }
	    if (ServicesController.IsLocalizationController() && ServicesController.GetLocalizationController().LoadNotice) {
            StartLoadNotice();
	        m_LogoId = ServicesController.GetLocalizationController().LocalizationSettings.LogoId;
	    }
	    else {
	        StartNextLogo();
	    }
	}
	
    public void OnLogoAnimationFinished(string state) {
        // The load notice is hidden only for its own finish state, and every state moves on to the
        // next logo.
        if (state == "load_notice_finish") {
            LoadNotice.SetActive(false);
        }
        StartNextLogo();
    }

    void StartLoadNotice() {
        LoadNoticeText.text = ServicesController.GetLocalizationController().LocalizationSettings.LoadNotice;
        LoadNotice.GetComponent<Animator>().enabled = true;
    }

    void StartGame() {
        this.enabled = false;


        BalanceSingleton<ChaptersSettings>.instance.CurrentSettings.LoadSceneAsync(ChapterSettings.SceneTypes.MainMenu);
    }

	void StartNextLogo() {
		if (m_CurrendLogoIdx >= 0) {
			Logos[m_CurrendLogoIdx].Logo.SetActive(false);
		}
		m_CurrendLogoIdx++;
		if (m_CurrendLogoIdx < Logos.Length) {
		    LogoById logoById = Logos[m_CurrendLogoIdx];
            string logoId = logoById.Id;

		    // Without a load notice m_LogoId stays null, so only logos with an empty Id are shown.
		    if (string.IsNullOrEmpty(logoId) || logoId == m_LogoId) {
		        logoById.Logo.SetActive(true);
		    }
		    else {
		        StartNextLogo();
		    }
		}
		else {
            StartGame();
        }
	}

	[System.Serializable]
	public struct LogoById {
		public string Id;
		public GameObject Logo;
	}
}
