// Stand-in for the CloudOnce plug-in (no cloud service here): cloud variables and unlocked achievements are kept on
// this machine in Application.persistentDataPath/cloud.json, read on first use, written on Storage.Save() and on unlock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using CloudOnce.Internal;

namespace CloudOnce
{
    public enum PersistenceType { Latest, Highest, Lowest }

    public class CloudRequestResult<T>
    {
        public CloudRequestResult(T result, string error = null) { Result = result; Error = error; }
        public T Result { get; }
        public string Error { get; }
        public bool HasError => !string.IsNullOrEmpty(Error);
    }

    public static class Cloud
    {
        public static class Storage
        {
            /// <summary>Writes the cloud variables to the file.</summary>
            public static void Save() => DataManager.SaveToDisk();
        }

        public static class Achievements
        {
            /// <summary>Unlocks the achievement with that id (kept and written at once) and answers true.</summary>
            public static void UnlockAchievement(string id, Action<CloudRequestResult<bool>> onComplete = null)
            {
                if (!DataManager.Achievements.Contains(id)) { DataManager.Achievements.Add(id); DataManager.SaveToDisk(); }
                onComplete?.Invoke(new CloudRequestResult<bool>(true));
            }

            public static bool IsUnlocked(string id) => DataManager.Achievements.Contains(id);
            /// <summary>The ids unlocked so far, in unlock order.</summary>
            public static IList<string> Unlocked => DataManager.Achievements.AsReadOnly();
        }
    }

    /// <summary>The game's cloud variables (CloudOnce generates this class from its settings).</summary>
    public static class CloudVariables
    {
        public static string SaveJson1 { get => DataManager.GetString("SaveJson1"); set => DataManager.SetString("SaveJson1", value); }
        public static string SaveJson2 { get => DataManager.GetString("SaveJson2"); set => DataManager.SetString("SaveJson2", value); }
        public static string SaveJson3 { get => DataManager.GetString("SaveJson3"); set => DataManager.SetString("SaveJson3", value); }
        public static string SaveJson4 { get => DataManager.GetString("SaveJson4"); set => DataManager.SetString("SaveJson4", value); }
        public static int lsd { get => DataManager.GetInt("lsd"); set => DataManager.SetInt("lsd", value); }
        public static int headshots { get => DataManager.GetInt("headshots"); set => DataManager.SetInt("headshots", value); }
        public static int deaths { get => DataManager.GetInt("deaths"); set => DataManager.SetInt("deaths", value); }
        public static int kills { get => DataManager.GetInt("kills"); set => DataManager.SetInt("kills", value); }
        public static int levelsConquered { get => DataManager.GetInt("levelsConquered"); set => DataManager.SetInt("levelsConquered", value); }
        public static float hoursPlayed { get => DataManager.GetFloat("hoursPlayed"); set => DataManager.SetFloat("hoursPlayed", value); }
    }
}

namespace CloudOnce.Internal
{
    /// <summary>The local copy of the cloud data: string values by key plus the unlocked achievement ids.</summary>
    public static class DataManager
    {
        class FileData
        {
            public Dictionary<string, string> values { get; set; } = new Dictionary<string, string>();
            public List<string> achievements { get; set; } = new List<string>();
        }

        static FileData data;
        static string loadedFrom;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, "cloud.json");

        /// <summary>Loaded on first use, and again when the data folder changes.</summary>
        static FileData Data
        {
            get
            {
                string path = FilePath;
                if (data == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    data = File.Exists(path) ? JsonSerializer.Deserialize<FileData>(File.ReadAllText(path)) ?? new FileData() : new FileData();
                }
                return data;
            }
        }

        internal static List<string> Achievements => Data.achievements;

        /// <summary>Forgets the copy in memory; the next use reads the file again (as after a restart).</summary>
        public static void Unload() { data = null; loadedFrom = null; }

        public static void SaveToDisk()
        {
            var d = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(d, new JsonSerializerOptions { WriteIndented = true }));
        }

        static string Raw(string key) => Data.values.TryGetValue(key, out string v) ? v : null;
        static void Put(string key, string v) => Data.values[key] = v;
        static void Init(string key, string v) { if (!Data.values.ContainsKey(key)) Put(key, v); }

        public static string GetString(string key) => Raw(key) ?? "";
        public static void SetString(string key, string value) => Put(key, value ?? "");
        public static int GetInt(string key) => int.TryParse(Raw(key), NumberStyles.Integer, Inv, out int v) ? v : 0;
        public static void SetInt(string key, int value) => Put(key, value.ToString(Inv));
        public static float GetFloat(string key) => float.TryParse(Raw(key), NumberStyles.Float, Inv, out float v) ? v : 0f;
        public static void SetFloat(string key, float value) => Put(key, value.ToString("R", Inv));

        public static bool GetBool(string key) => Raw(key) == "true";
        public static void SetBool(string key, bool value) => Put(key, value ? "true" : "false");
        public static void InitializeBool(string key, PersistenceType persistenceType, bool value) => Init(key, value ? "true" : "false");

        public static DateTime GetDateTime(string key) =>
            DateTime.TryParse(Raw(key), Inv, DateTimeStyles.RoundtripKind, out DateTime v) ? v : new DateTime();
        public static void SetDateTime(string key, DateTime value) => Put(key, value.ToString("o", Inv));
        public static void InitializeDateTime(string key, PersistenceType persistenceType, DateTime value) => Init(key, value.ToString("o", Inv));

        /// <summary>Currencies are stored under their key; an unset one reads as null, i.e. its default.</summary>
        public static void InitializeCurrency(string key) { }
        public static float? GetCurrency(string key) => Raw(key) == null ? (float?)null : GetFloat(key);
        public static void SetCurrency(string key, float value) => SetFloat(key, value);
    }

    /// <summary>A value kept under a key through a loader and a setter.</summary>
    public class PersistentValue<T>
    {
        readonly Func<string, T> loader;
        readonly Action<string, T> setter;
        T value;

        public PersistentValue(string key, PersistenceType persistenceType, T value, T defaultValue, Func<string, T> loader, Action<string, T> setter)
        {
            Key = key; PersistenceType = persistenceType; this.value = value; DefaultValue = defaultValue;
            this.loader = loader; this.setter = setter;
        }

        public string Key { get; }
        public PersistenceType PersistenceType { get; }
        public T DefaultValue { get; }
        public T Value { get => value; set { this.value = value; setter(Key, value); } }

        public void Load() => value = loader(Key);
    }

    /// <summary>A float total that counts what was added and subtracted through Value since the start or load.</summary>
    public class PersistentCurrency
    {
        readonly bool allowNegative;
        float value;

        public PersistentCurrency(string key, float defaultValue, bool allowNegative)
        {
            Key = key; DefaultValue = defaultValue; this.allowNegative = allowNegative; value = defaultValue;
        }

        public string Key { get; }
        public float DefaultValue { get; }
        public float Additions { get; private set; }
        public float Subtractions { get; private set; }

        public float Value
        {
            get => value;
            set
            {
                if (!allowNegative && value < 0f) value = 0f;
                float delta = value - this.value;
                if (delta > 0f) Additions += delta; else Subtractions -= delta;
                this.value = value;
                DataManager.SetCurrency(Key, value);
            }
        }

        public void Load() { value = DataManager.GetCurrency(Key) ?? DefaultValue; Additions = Subtractions = 0f; }
    }

    /// <summary>An achievement known by an internal name and a platform id; unlocking it records the internal name,
    /// which is the id the game's CloudHelper passes.</summary>
    public class UnifiedAchievement
    {
        public UnifiedAchievement(string internalId, string platformId) { InternalID = internalId; ID = platformId; }
        public string InternalID { get; }
        public string ID { get; }
        public bool IsUnlocked => Cloud.Achievements.IsUnlocked(InternalID);
        public void Unlock(Action<CloudRequestResult<bool>> onComplete = null) => Cloud.Achievements.UnlockAchievement(InternalID, onComplete);
    }
}
