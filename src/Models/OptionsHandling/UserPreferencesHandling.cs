/*
 * Loads the preferences from a JSON file once, keeps them in memory, and rewrites the whole file
 * on every change. Changes to IsQuickyEnabled or QuickyKey also fire ObserveQuickyChanges after
 * the file is written. Changes to the last target language and to the size are saved without a
 * signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Text.Json.Serialization;
using DeepL.Utilities.Native;

namespace DeepL.Models.OptionsHandling
{
    public interface IUserPreferencesHandling
    {
        /// <summary>
        /// Signals a change of IsQuickyEnabled or QuickyKey.
        /// </summary>
        IObservable<Unit> ObserveQuickyChanges { get; }
        bool IsQuickyEnabled { get; set; }
        Key QuickyKey { get; set; }
        string? QuickyLastTargetLanguage { get; set; }
        double QuickyWidth { get; }
        double QuickyHeight { get; }
        IReadOnlyList<string> BlacklistedProcesses { get; }

        void SetQuickySize(double width, double height);
    }

    /// <summary>
    /// Keeps the preferences in a JSON file and saves every change to it.
    /// </summary>
    internal class UserPreferencesHandling : IUserPreferencesHandling
    {
        /// <summary>
        /// Enums are written by name, so the key appears as "C" rather than as a number.
        /// </summary>
        private static readonly JsonSerializerOptions jsonOptions = new()
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly string filePath;
        private readonly Preferences preferences;
        /// <summary>
        /// Fires after a change of IsQuickyEnabled or QuickyKey has been saved.
        /// </summary>
        private readonly Subject<Unit> quickyChanges = new();

        public IObservable<Unit> ObserveQuickyChanges => quickyChanges;

        public bool IsQuickyEnabled
        {
            get => preferences.IsQuickyEnabled;
            set
            {
                // Every set saves and signals, even when the value is unchanged.
                preferences.IsQuickyEnabled = value;
                SaveQuickyChange();
            }
        }

        public Key QuickyKey
        {
            get => preferences.QuickyKey;
            set
            {
                preferences.QuickyKey = value;
                SaveQuickyChange();
            }
        }

        public string? QuickyLastTargetLanguage
        {
            get => preferences.QuickyLastTargetLanguage;
            // Saved without a signal, because only the enabled flag and the key count as changes
            // here.
            set
            {
                preferences.QuickyLastTargetLanguage = value;
                Save();
            }
        }

        /// <summary>
        /// Both are 0 until SetQuickySize is called or the file holds a size.
        /// </summary>
        public double QuickyWidth => preferences.QuickyWidth;
        public double QuickyHeight => preferences.QuickyHeight;
        public IReadOnlyList<string> BlacklistedProcesses => preferences.BlacklistedProcesses;

        public UserPreferencesHandling(string filePath)
        {
            this.filePath = filePath;
            // A missing file, or one that holds JSON null, gives the defaults. Malformed JSON
            // throws from this constructor. Nothing is written until the first change.
            preferences = File.Exists(filePath)
                ? JsonSerializer.Deserialize<Preferences>(File.ReadAllText(filePath), jsonOptions) ?? new Preferences()
                : new Preferences();
        }

        public void SetQuickySize(double width, double height)
        {
            preferences.QuickyWidth = width;
            preferences.QuickyHeight = height;
            Save();
        }

        /// <summary>
        /// Saves before signalling, so observers see a state that is already on disk.
        /// </summary>
        private void SaveQuickyChange()
        {
            Save();
            quickyChanges.OnNext(Unit.Default);
        }

        private void Save()
        {
            // GetFullPath gives a bare file name a directory, so GetDirectoryName does not return
            // an empty path. The directory is created if it is missing.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
            File.WriteAllText(filePath, JsonSerializer.Serialize(preferences, jsonOptions));
        }

        /// <summary>
        /// Defaults: enabled, key C, no target language, size 0 by 0, empty blacklist. Properties
        /// missing from the file keep these values.
        /// </summary>
        private class Preferences
        {
            public bool IsQuickyEnabled { get; set; } = true;
            public Key QuickyKey { get; set; } = Key.C;
            public string? QuickyLastTargetLanguage { get; set; }
            public double QuickyWidth { get; set; }
            public double QuickyHeight { get; set; }
            public List<string> BlacklistedProcesses { get; set; } = new();
        }
    }
}
