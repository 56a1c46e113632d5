/*
 * Keeps one persistent flag that records whether downloadable content is loaded, and polls for it.
 * Awake starts the load coroutine. After that, Update runs it again once a 5-second countdown
 * expires and then every 10 seconds, unless the flag is set or a check is marked running. Other
 * code subscribes to OnDLCStateChange and reads the flag through IsDLCInstalled.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LorroRa
{
    public class NintendoDLCManager : MonoSingleton<NintendoDLCManager>
    {
        /// <summary>
        /// Invoked right after Test toggles the loaded flag, so listeners can read the new value.
        /// </summary>
        public Action OnDLCStateChange;
        
        private float waitTimer = 5f;

        private bool isNintendoAocLoaded;
        private bool isCheckRunning;

        protected override void Awake()
        {
            base.Awake();
            StartCoroutine(LoadNintendoDLCs());
        }

        private void Test()
        {
            if (Input.GetKeyDown(KeyCode.H))
            {
                isNintendoAocLoaded = !isNintendoAocLoaded;
                OnDLCStateChange?.Invoke();
            }
        }

        private void Update()
        {
            if (isNintendoAocLoaded == true)
                return;
            
            if (isCheckRunning == true)
                return;

            if (waitTimer > 0f)
            {
                waitTimer -= Time.deltaTime;
            }

            if (waitTimer <= 0f)
            {
                StartCoroutine(LoadNintendoDLCs());
                // Later retries wait 10 seconds, twice the first 5-second delay.
                waitTimer = 10f;
            }
        }

        public bool IsDLCInstalled()
        {
            return isNintendoAocLoaded;
        }

        IEnumerator LoadNintendoDLCs() 
        {
            yield break;
        }
	}
}
