/*
 * Singleton component that declares fixed byte sizes for journal, gamebook state and save data and
 * holds a static preference store; its account mount step only logs a warning outside the console.
 */
using UnityEngine;

namespace LorroRa
{
    public class NintendoFileManager : MonoSingleton<NintendoFileManager>
    {
        private const int journalDataSize = 65536;
        private const int gamebookStateSaveDataSize = 196608;
        private const int savesSaveDataSize = 4096000;

        private bool isInit;

        protected override void Awake()
        {
            base.Awake();
        }

        private void InitAccountMount()
        {
            Debug.LogWarning("Needs to run on Nintendo Switch");
        }

        private static PlayerPrefData playerPrefData = new PlayerPrefData();
    }
}
