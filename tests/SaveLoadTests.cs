/*
 * Tests the save and load path: user settings, save slots with metadata and cloud copies, loading
 * into a rebuilt scene, and the saves list built from local, cloud and bad files. Each test gets
 * its own product name, so its saves go to a new folder under the temporary Documents. Restart
 * reruns SaveLoadManager's static setup with the given cloud controller, as a new player process
 * would. Save drives frames until the background save raises OnNewSave. Meta writes raw .bin
 * metadata records to stage saves of a chosen version, chapter and time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Chapter = ChaptersSettings.Chapters;
using Object = UnityEngine.Object;

public class SaveLoadTests : EngineTest
{
    /// <summary>
    /// An in-memory cloud keyed by relative path; ReadFile throws KeyNotFoundException for a path
    /// it does not hold.
    /// </summary>
    class Cloud : MonoBehaviour, IServiceController, ICloudSavesController
    {
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public IEnumerable<string> ListFiles() { return Files.Keys; }
        public void WriteFile(string path, byte[] content) { Files[path] = content; }
        public byte[] ReadFile(string path) { return Files[path]; }
    }

    /// <summary>
    /// The saves root under the temporary Documents folder, named by company and product.
    /// </summary>
    static string Dir { get { return Path.Combine(Home, "Documents", Application.companyName, Application.productName); } }
    static string Saves { get { return Dir + "/Saves"; } }

    public SaveLoadTests()
    {
        // A unique product name gives every test an empty saves folder of its own.
        Application.productName = "Test Game " + Guid.NewGuid();
        Restart(null);
    }

    public override void Dispose()
    {
        // The shared name and a cloudless static setup are restored for the tests that follow.
        Application.productName = "Test Game";
        Restart(null);
        base.Dispose();
    }

    static void Restart(ICloudSavesController cloud)
    {
        FreshStart(cloud as IServiceController);
    }

    static SaveLoadController Controller()
    {
        Asset<GameSettings>();
        var controller = Add<SaveLoadController>("SaveLoadController", s => {
            s.MusicMixer = new AudioMixer(); s.SoundMixer = new AudioMixer(); s.EnvironmentMixer = new AudioMixer();
            s.LoadScreen = Add<LoadingScreen>(Child(s.gameObject, "LoadScreen"), l => l.Progress = Add<Image>(Child(l.gameObject, "Progress")));
            s.LoadScreen.gameObject.SetActive(false);
            s.AutoSave = Add<Animator>(Child(s.gameObject, "AutoSave")).gameObject;
        });
        Host.Frame();
        return controller;
    }

    static GameObject Game(string text)
    {
        // These are the three saved handlers: a note's text under UID "note", the end-game flag,
        // and a door with a component saver and an animator under UID "door".
        Add<SaveLoadText>("Note", t => { t.GetComponent<UniqueId>().UID = "note"; t.GetComponent<LocalizedText>().text = text; });
        Add<EndGameController>("EndGame");
        return Add<SaveLoadGameObject>("Door", d => {
            d.GetComponent<UniqueId>().UID = "door";
            d.gameObject.AddComponent<SaveLoadComponents>();
            d.gameObject.AddComponent<Animator>();
        }).gameObject;
    }

    // Saves and runs frames until the save thread is done: the OnNewSave calls.
    static int Save(SaveLoadController controller)
    {
        // The handler counts finished saves, and the loop gives up after 1000 frames of 10 ms,
        // about ten seconds, returning 0; three more frames run afterwards.
        int saves = 0;
        controller.OnNewSave += () => saves++;
        controller.Save();
        for (int i = 0; i < 1000 && saves == 0; i++) { Host.Frame(); Thread.Sleep(10); }
        Host.Frames(3);
        return saves;
    }

    static void Meta(string name, string version, int chapter, long time)
    {
        Directory.CreateDirectory(Saves);
        // Record fields, in order: version, name, save file name, empty preview bytes, "0",
        // chapter number and time.
        using (var f = File.Create(Path.Combine(Saves, name + ".bin")))
            new BinaryFormatter().Serialize(f, new object[] { version, name, name + ".save", new byte[0], "0", chapter, time });
    }

    static float Volume(AudioMixer mixer)
    {
        float volume;
        mixer.GetFloat("Volume", out volume);
        return volume;
    }

    static IEnumerable<string> Names(Chapter chapter)
    {
        return SaveLoadManager.GetSaves(chapter).Select(s => s.name + s.mode);
    }

    static IEnumerable<string> Texts(string folder)
    {
        return Directory.GetFiles(Dir + folder).Where(f => !f.EndsWith(".bin")).Select(File.ReadAllText).OrderBy(f => f);
    }

    [Fact]
    public void SettingsComeBackInTheirTypesAndAreApplied()
    {
        // Values of several types are saved: float, enum as int, a key dictionary, int and bool.
        // After a restart, the music mixer reads 3.5 while the untouched sound mixer shows 14, and
        // vsync true becomes a count of 1.
        var keys = new Dictionary<KB.KeyTypes, KeyCode> { { KB.KeyTypes.Action, KeyCode.G } };
        new Dictionary<string, object> { { "music_volume", 3.5f }, { "localization", (int)SystemLanguage.Russian }, { "keys", keys }, { "quality", 2 }, { "vsync", true } }
            .Modify(v => SaveLoadManager.UserSettings.SetValue(v.Key, v.Value));
        SaveLoadManager.UserSettings.Save();
        Restart(null);
        var localization = Localization();
        var controller = Controller();

        Assert.Equal(new[] { 3.5f, 14f }, new[] { Volume(controller.MusicMixer), Volume(controller.SoundMixer) });
        Assert.Equal(SystemLanguage.Russian, localization.currentLanguage);
        Assert.Equal(KeyCode.G, KB.Keys[KB.KeyTypes.Action]);
        Assert.Equal(new[] { 2, 1 }, new[] { QualitySettings.qualityLevel, QualitySettings.vSyncCount });
    }

    [Fact]
    public void SaveWritesTheHandlersAndMetadataAndKeepsOneSlotPerQuestAndMode()
    {
        var cloud = Add<Cloud>("Cloud");
        Restart(cloud);
        Chapters();
        Localization();
        var quest = Asset<Quest>("Intro");
        Add<QuestManager>("Quests", q => q.activeQuests.Add(quest));
        var controller = Controller();
        var door = Game("$1");
        // A second handler with the same UID is logged as a duplicate; the disabled animator and
        // the inactive door are saved as the values below.
        Add<SaveLoadGameObject>("Copy", d => { d.GetComponent<UniqueId>().UID = "door"; d.gameObject.AddComponent<SaveLoadComponents>(); });
        door.GetComponent<Animator>().enabled = false;
        door.SetActive(false);
        Object.FindObjectOfType<EndGameController>().GameEnded = true;

        // The save also fires the "play" trigger on the autosave indicator's animator.
        Assert.Equal(1, Save(controller));
        Assert.True(Logged("Handler Door and handler Copy has the same UID"));
        Assert.Contains("play", controller.AutoSave.GetComponent<Animator>().m_Triggers);
        var save = SaveLoadManager.GetSaves(Chapter.Base).Single();
        Assert.Equal("{'note':['$1'],'EndGameController':[true],'Componentsdoor':[true,true,false],'door':[false]}", File.ReadAllText(save.file).Replace('"', '\''));
        Assert.Equal("Intro 0 2.5 255 216", string.Join(" ", save.name, save.mode, save.version, save.preview[0], save.preview[1]));
        // Both the metadata file and the save file are written to the cloud under "Saves/".
        Assert.Equal(new[] { save.path, save.file }.Select(f => "Saves/" + Path.GetFileName(f)), cloud.Files.Keys);

        // A slot is keyed by active quest name and mode: a second Intro save in mode 0 overwrites
        // the first, mode 1 adds Intro1, and the renamed quest adds Next1, giving three in all.
        Save(controller);
        BalanceSingleton<GameSettings>.instance.CURRENT_MODE = 1;
        Save(controller);
        quest.name = "Next";
        Save(controller);
        Assert.Equal(new[] { "Intro0", "Intro1", "Next1" }, Names(Chapter.Base).OrderBy(s => s));
    }

    [Fact]
    public void LoadGivesTheStateBackBehindAMutedLoadScreen()
    {
        // The game scene builds the note and door again, plus a Lamp handler that has no saved
        // data.
        Action start = () => Chapters(game: () => { Game("text"); Add<SaveLoadGameObject>("Lamp", l => l.GetComponent<UniqueId>().UID = "lamp"); });
        start();
        var controller = Controller();
        Game("saved").SetActive(false);
        Save(controller);
        // All objects are dropped and the statics rebuilt, so the load starts as in a new process.
        Host.Reset();
        Restart(null);
        start();
        controller = Controller();

        // Load mutes the music to -80 and shows the load screen at once. After one frame the state
        // is back: the door is inactive, the note reads "saved", the lamp is logged, the volume is
        // 14 and the screen is hidden.
        controller.Load(SaveLoadManager.GetSaves(Chapter.Base).Single());
        Assert.Equal(-80f, Volume(controller.MusicMixer));
        Assert.True(controller.LoadScreen.gameObject.activeSelf);
        Host.Frame();
        Assert.False(Resources.FindObjectsOfTypeAll<SaveLoadGameObject>().Single(d => d.name == "Door").gameObject.activeSelf);
        Assert.Equal("saved", Object.FindObjectOfType<LocalizedText>().savableText);
        Assert.True(Logged("Lamp (SaveLoadGameObject) have no save"));
        Assert.Equal(14f, Volume(controller.MusicMixer));
        Assert.False(controller.LoadScreen.gameObject.activeSelf);

        // NewGame opens the Cutscene scene and sets VERSION back to LAST_VERSION.
        SaveLoadData.VERSION = "2.0";
        controller.NewGame();
        Host.Frame();
        Assert.Equal("Cutscene", SceneManager.GetActiveScene().name);
        Assert.Equal(SaveLoadData.LAST_VERSION, SaveLoadData.VERSION);
    }

    [Fact]
    public void SavesListTakesCloudFilesOnceSkipsBadFilesAndMovesOrphans()
    {
        // No company name: the saves folder path holds "//".
        Application.companyName = "";
        // The cloud save is written locally, copied into the cloud and deleted, so only the cloud
        // holds it.
        Meta("cloud", "2.5", 0, 2);
        var cloud = Add<Cloud>("Cloud");
        cloud.Files["Saves/cloud.bin"] = File.ReadAllBytes(Saves + "/cloud.bin");
        // A cloud path leading outside the saves folder is logged and never written.
        cloud.Files["../x"] = new byte[1];
        File.Delete(Saves + "/cloud.bin");
        Meta("old", "2.2", 1, 1);
        Meta("next", "2.3", 1, 3);
        // The version 9.9 record is left out of both lists, and the empty broken.bin is logged by
        // its path.
        Meta("future", "9.9", 0, 4);
        File.WriteAllText(Saves + "/broken.bin", "");
        Directory.CreateDirectory(Dir + "/OldSaves");
        foreach (var f in new[] { "Saves/old.save", "Saves/a.save", "Saves/b.jpg", "Saves/c.jpg", "OldSaves/c.jpg" })
            File.WriteAllText(Path.Combine(Dir, f), f);
        // Every staged file holds its own relative path as text, so Texts shows where each one
        // ended up.
        Restart(cloud);

        Assert.Equal(new[] { "cloud0", "old0" }, Names(Chapter.Base));
        Assert.Equal(new[] { "next0" }, Names(Chapter.BlissfulSleep));
        Assert.True(Logged("/Saves/broken.bin"));
        Assert.True(Logged("Cloud save file is outside the saves folder: ../x"));
        Assert.False(File.Exists(Dir + "/../x"));
        // Files with no metadata are moved to OldSaves, except c.jpg, which stays because OldSaves
        // already holds a c.jpg; old.save belongs to old.bin and stays.
        Assert.Equal(new[] { "Saves/c.jpg", "Saves/old.save" }, Texts("/Saves"));
        Assert.Equal(new[] { "OldSaves/c.jpg", "Saves/a.save", "Saves/b.jpg" }, Texts("/OldSaves"));
        // The cloud is read only at start, so once the local copy is deleted the cloud save is
        // gone from the list.
        File.Delete(Saves + "/cloud.bin");
        Assert.Equal(new[] { "old0" }, Names(Chapter.Base));

        var culture = CultureInfo.CurrentCulture;
        // ru-RU uses a comma as its decimal separator, and "2.0" must still pass the version
        // check.
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        var versionChecked = SaveLoadData.CheckSavesVersion("2.0");
        CultureInfo.CurrentCulture = culture;
        Assert.True(versionChecked);
    }
}
