/*
 * Keeps the player's lasting data (gems, best score, chosen hero, mute flag and bought heroes) in
 * one serializable object, written as JSON to save.json in the persistent data folder. Awake loads
 * that file if it exists, or else builds fresh data sized to the hero count. Other managers call
 * Save explicitly, and it runs again on quit. Of the properties, only Gems raises an event.
 */
using System;
using System.IO;
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class SaveDataManager : SingletonMonobehaviour<SaveDataManager>
    {
        public static event Action OnGemsChange = () => { };

        private SaveData _data;

        private static string SavePath => Path.Combine(Application.persistentDataPath, "save.json");

        /// <summary>
        /// The setter raises OnGemsChange on every assignment, even when the value is unchanged.
        /// </summary>
        public int Gems
        {
            get => _data.Gems;
            set
            {
                _data.Gems = value;
                OnGemsChange();
            }
        }

        public int HighestScore
        {
            get => _data.HighestScore;
            set => _data.HighestScore = value;
        }

        public int CurrentHero
        {
            get => _data.CurrentHero;
            set => _data.CurrentHero = value;
        }

        public bool AudioMuted
        {
            get => _data.AudioMuted;
            set => _data.AudioMuted = value;
        }

        public bool[] BoughtHeroes => _data.BoughtHeroes;

        protected override void Awake()
        {
            base.Awake();
            if (File.Exists(SavePath))
            {
                _data = JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath));
                return;
            }

            // The first hero is owned from the start.
            _data = new SaveData { BoughtHeroes = new bool[PlayerSelection.Instance.HeroesCount] };
            _data.BoughtHeroes[0] = true;
        }

        public void Save()
        {
            // The whole data object is written each time, replacing the file.
            File.WriteAllText(SavePath, JsonUtility.ToJson(_data));
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        [Serializable]
        private class SaveData
        {
            public int Gems;
            public int HighestScore;
            public int CurrentHero;
            public bool AudioMuted;
            public bool[] BoughtHeroes;
        }
    }
}
