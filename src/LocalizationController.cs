/*
 * Keeps the game window's title in the current language. The first instance loads its localization
 * settings, finds the window titled "Beholder" through user32, and rewrites the title with the
 * translated WindowTitle at start and after every localization change. Later duplicates destroy
 * themselves.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class LocalizationController : MonoBehaviour, ILocalizationController, IServiceController
{
    private static LocalizationController s_Instance;

    private IntPtr m_Window;
    public LocalizationSettings LocalizationSettings { get; private set; }
    public bool LoadNotice { get { return true; } }

    public static LocalizationController Instance
    {
        get
        {
            return s_Instance ?? (s_Instance = new GameObject("LocalizationController").AddComponent<LocalizationController>());
        }
    }

    private void Start()
    {
        if (s_Instance != null && s_Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            s_Instance = this;
            DontDestroyOnLoad(gameObject);

            // The settings must be loaded before ChangeTitle runs, because it reads WindowTitle
            // from them.
            LocalizationSettings = BalanceObject.Find<LocalizationSettings>("WeGameLocalizationSettings");
            // The window handle is looked up once by title and reused for every later change.
            m_Window = FindWindow(null, "Beholder");
            Localization.OnLocalizationChange += ChangeTitle;
            ChangeTitle();
        }
    }

    [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern bool SetWindowTextW(IntPtr hWnd, string lpString);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    private void ChangeTitle()
    {
        SetWindowTextW(m_Window, LC.T(LocalizationSettings.WindowTitle, false));
    }
}
