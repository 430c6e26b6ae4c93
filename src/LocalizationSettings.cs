/*
 * Balance data for localized presentation: a window title, main menu logos per language, a load
 * notice text and a logo id.
 */
using System;
using UnityEngine;

public class LocalizationSettings : BalanceObject {
    public string WindowTitle;

    public LocalizedSprite[] MainMenuLogo;

    public string LoadNotice;
    public string LogoId;

    [Serializable]
    public struct LocalizedSprite {
        public SystemLanguage Language;

        public Sprite Sprite;
    }
}
