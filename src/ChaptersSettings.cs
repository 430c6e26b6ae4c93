/*
 * Holds the chapter being played and each chapter's scene settings. CurrentSettings throws when
 * the current chapter has no entry.
 */
using System.Collections.Generic;

public class ChaptersSettings : BalanceObject {
    public enum Chapters {
        Base,
        BlissfulSleep
    }

    public Chapters CurrentChapter;

    public Dictionary<Chapters, ChapterSettings> Settings = new Dictionary<Chapters, ChapterSettings>();

    public ChapterSettings CurrentSettings {
        get { return Settings[CurrentChapter]; }
    }
}
