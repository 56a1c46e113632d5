/*
 * Each frame, makes the Button interactable only while GamebookManager reports the library found.
 * The manager is fetched in Awake and the Button in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    [RequireComponent(typeof(Button))]
    public class CastleLostSoulsLibraryView : MonoBehaviour
    {
        private Button libraryButton;
        private GamebookManager gm;

        void Awake()
        {
            gm = MonoSingleton<GamebookManager>.Instance;
        }

        void Start()
        {
            this.libraryButton = GetComponent<Button>();
        }

        void Update()
        {
            this.libraryButton.interactable = this.gm.IsLibraryFound();
        }
    }
}
