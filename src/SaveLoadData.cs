/*
 * Holds the metadata of one save slot: name, data file path, preview image, mode, chapter, time
 * and format version. It is built either from a running game or by reading a .bin file. The meta
 * is stored as a BinaryFormatter object array whose layout GetMeta writes and the path constructor
 * reads back by index. The static version fields decide which saves are accepted and how older
 * layouts are read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveLoadData
{
    /// <summary>
    /// Used when writing a new save. The time is taken now, and version and path stay unset until
    /// the meta is read back from disk.
    /// </summary>
    public SaveLoadData(string _name, string _file, byte[] _preview, int _mode, ChaptersSettings.Chapters _chapter)
    {
        name = _name;
        file = _file;
        preview = _preview;
        mode = _mode;
        chapter = _chapter;
        dateTime = System.DateTime.Now.ToUtcBinary();
    }

    /// <summary>
    /// If the file does not exist, or it fails to deserialize, Valid stays false and the save is
    /// skipped by the listing.
    /// </summary>
    public SaveLoadData(string _path)
    {
        if (File.Exists(_path))
        {
            path = _path;
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new MetaBinder();
            FileStream f = File.Open(_path, FileMode.Open);

            bool noErrors = true;
            object meta = null;
            try
            {
                meta = bf.Deserialize(f);
            }
            catch (Exception e)
            {
                noErrors = false;

                Valid = false;

                UnityEngine.Debug.LogError("Save file error occured: " + _path + " " + e);
            }
            f.Close();

            if (noErrors)
            {
                // Array layout: 0 version, 1 name, 2 data file, 3 preview bytes, 4 mode as a
                // string, 5 chapter as an int, 6 time as a long.
                Valid = meta is object[];

                if (Valid)
                {
                    object[] data = (object[])meta;
                    version = data[0] as string;
                    name = data[1] as string;
                    file = data[2] as string;
                    preview = data[3] as byte[];
                    int mode_obj;
                    // A mode that is missing or cannot be parsed becomes 0.
                    if (data.Length >= 5 && Int32.TryParse(data[4].ToString(), out mode_obj))
                    {
                        mode = mode_obj;
                    }
                    else mode = 0;
                    // Versions below VERSION_CHAPTERS store no chapter, so chapter 0 is used. For
                    // example "2.2" has index 2, which is below 3 for "2.3", so the chapter is 0,
                    // while "2.4" reads data[5]. An unknown version has index -1 and also gets
                    // chapter 0.
                    chapter = (ChaptersSettings.Chapters)(Array.IndexOf(VALID_VERSIONS, version) < Array.IndexOf(VALID_VERSIONS, VERSION_CHAPTERS) ? 0 : Convert.ToInt32(data[5]));

                    // Meta arrays without a seventh entry take the time from the file's last write
                    // time.
                    if (data.Length > 6)
                    {
                        dateTime = (long)data[6];
                    }
                    else
                    {
                        dateTime = File.GetLastWriteTime(_path).ToUtcBinary();
                    }

                    // Only versions listed in VALID_VERSIONS are accepted, whatever the layout
                    // checks above found.
                    Valid = VALID_VERSIONS.Contains(version);

                    // The data file is looked up beside the .bin, so a folder copied or synced
                    // elsewhere still resolves. The folder is written as the listing gave it, so
                    // the path matches the listed files.
                    file = _path.Substring(0, _path.Length - Path.GetFileName(_path).Length) + Path.GetFileName(file);
                }
            }
        }
    }

    private sealed class MetaBinder : SerializationBinder
    {
        /// <summary>
        /// Anything in the stream other than these five types makes BindToType throw. The
        /// constructor's catch then marks the save invalid.
        /// </summary>
        private static readonly Type[] s_AllowedTypes = { typeof(object[]), typeof(string), typeof(byte[]), typeof(int), typeof(long) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !s_AllowedTypes.Contains(type))
                throw new SerializationException("Unexpected type in save meta: " + typeName);
            return type;
        }
    }

    /// <summary>
    /// Must stay in ascending order, because the chapter check compares positions in this array and
    /// LAST_VERSION is its last entry.
    /// </summary>
    private static string[] VALID_VERSIONS = new string[] { "2.0", "2.1", "2.2", "2.3", "2.4", "2.5" };
    public static string LAST_VERSION = VALID_VERSIONS.Last();
    public static string VERSION = LAST_VERSION;

    private static string VERSION_CHAPTERS = "2.3";

    public string name { get; private set; }
    public string file { get; private set; }
    public byte[] preview { get; private set; }
    public string path { get; private set; }
    public ChaptersSettings.Chapters chapter { get; private set; }
    public long dateTime { get; private set; }

    public bool Valid { get; private set; }
    public string version { get; private set; }
    public int mode { get; private set; }

    /// <summary>
    /// The version is written from the static VERSION, not from this instance's version. The mode
    /// is written as a string, which is the form the reader parses back.
    /// </summary>
    public object[] GetMeta()
    {
        return new object[] { VERSION, name, file, preview, mode.ToString(), (int)chapter, dateTime };
    }

    /// <summary>
    /// Returns true when the running VERSION is at least the given version, for example 2.4 against
    /// "2.3". If either string cannot be parsed, it returns false.
    /// </summary>
    public static bool CheckSavesVersion(string valid)
    {
        float currentVersion = 0;
        float validVersion = 0;
        // Versions compare as floats, so "2.10" parses as 2.1 and ranks below "2.5". They are
        // written with a dot whatever the system's culture.
        if (!Single.TryParse(VERSION, NumberStyles.Float, CultureInfo.InvariantCulture, out currentVersion)
            || !Single.TryParse(valid, NumberStyles.Float, CultureInfo.InvariantCulture, out validVersion))
        {
            return false;
        }

        return currentVersion >= validVersion;
    }
}
