/*
 * Connects the game to the Origin SDK and grants achievements one at a time. Start creates and
 * starts the SDK and quits the application if startup fails, and Update pumps it each frame.
 * Unlock requests add ids, plus any auto-unlocked partner, to a pending list. While that list is
 * non-empty, Update schedules one delayed grant, whose callback removes the id on success or
 * leaves it for another try. OnDestroy shuts the SDK down.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Origin;
using Origin.Data;
using UnityEngine;

public class OriginController : MonoBehaviour, IAchievementsController, IServiceController
{
    private static OriginController s_instance;

    /// <summary>
    /// Set only after a successful startup; the unlock methods ignore requests until then.
    /// </summary>
    private bool m_bInitialized;
    private SDK m_SDK;
    private ServicesSettings m_Settings;
    
    /// <summary>
    /// Pending achievement ids in order; the first entry is the one granted next.
    /// </summary>
    private List<string> m_Achievement = new List<string>();
    /// <summary>
    /// True while a grant is scheduled or awaiting its callback, so only one grant is in flight.
    /// </summary>
    private bool m_TryGrantAchievement;

    public static OriginController Instance
    {
        get
        {
            return s_instance ?? (s_instance = new GameObject("OriginController").AddComponent<OriginController>());
        }
    }

    public static bool Initialized { get { return Instance.m_bInitialized; } }

    private static string CONTENT_ID = "YOUR_ORIGIN_CONTENT_ID";

    private void Start()
    {
        if (s_instance != null && s_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
	    DontDestroyOnLoad(gameObject);

        m_SDK = new SDK();
        m_SDK.Disconnected += OnDisconnected;

        SDK.StartupInputT startupInput = new SDK.StartupInputT();
        startupInput.ContentId = CONTENT_ID;
        // The SDK gets the culture name with underscores, so "en-US" becomes "en_US".
        startupInput.Language = CultureInfo.CurrentCulture.Name.Replace("-", "_");
        startupInput.Title = Application.productName;
        SDK.StartupOutputT startupOutput;
        OriginErrorT result = m_SDK.Startup(SDK.StartupType.Game,
            "YOUR_ORIGIN_SECRET_KEY", startupInput, out startupOutput);
        if (result != OriginErrorT.SUCCESS)
        {
            Application.Quit();
            return;
        }
        m_bInitialized = true;

        m_Settings = BalanceSingleton<ServicesSettings>.instance;
    }

	private void Update ()
    {
        // A duplicate that stood down in Start has no SDK.
        if (m_SDK == null)
        {
            return;
        }
        if (m_Achievement.Count > 0)
        {
            // Called every frame while ids remain; the m_TryGrantAchievement guard makes the extra
            // calls return at once.
            GrantAchievement();
        }
        m_SDK.Update();
	}

    private void OnDisconnected()
    {
        Debug.Log("Origin Disconnected");
    }

    private void OnDestroy()
    {
        if (m_SDK == null)
        {
            return;
        }
    	Debug.Log("Origin SDK Shutting Down.");
        m_SDK.Shutdown();
        // Clearing the reference makes Update skip the SDK from now on.
        m_SDK = null;
    }

    public void UnlockAchievement(string id)
    {
        if (Initialized && !string.IsNullOrEmpty(id))
        {
            UnlockAchievement(id.Split(' '));
        }
    }

    public void UnlockAchievement(string[] ids)
    {
        ids.Modify(id =>
            {
                if (Initialized && !string.IsNullOrEmpty(id))
                {
                    // Ids are appended as given, so a repeated id stays in the list twice and is
                    // granted once per entry.
                    m_Achievement.Add(id);
                    var id2 = m_Settings.AutoUnlockedMap.GetValue(id);
                    if (id2 != id)
                    {
                        m_Achievement.Add(id2);
                    }
                }
            });
    }

    private void GrantAchievement()
    {
        if (m_TryGrantAchievement)
        {
            return;
        }
        Misc.DelayedAction(this, 7f, () =>
            {
                // The first pending id is read when the delayed action runs, not when it is
                // scheduled.
                var id = m_Achievement.First();
                // The id is translated through OriginMap before it reaches the SDK.
                m_SDK.GrantAchievement(m_SDK.DefaultUser, m_SDK.DefaultPersona, m_Settings.OriginMap.GetValue(id),
                "YOUR_ORIGIN_ACHIEVEMENT_SET_ID", 1, 15000, (data, error) =>
                {
                    if (error == OriginErrorT.SUCCESS)
                    {
                        // On failure the id stays first in the list, so the next Update schedules
                        // another attempt for it.
                        m_Achievement.Remove(id);
                    }
                    else
                    {
                        Debug.LogError("Cannot unlock achivment " + error);
                    }
                    // Clearing the flag on either outcome lets Update schedule the next grant.
                    m_TryGrantAchievement = false;
                });
            }, true);
        m_TryGrantAchievement = true;
    }
}
