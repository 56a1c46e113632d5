/*
 * Scrollable news panel that starts hidden, because Start deactivates its GameObject. While the
 * panel is shown, the vertical axis of the right stick moves the scrollbar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class NewsView : MonoBehaviour
    {
        [SerializeField]
        private Scrollbar scrollBar;

        private UIController UIController;

        void Awake()
        {
            // Found by tag once in Awake; the dialogue check in Update depends on that object
            // existing.
            this.UIController = GameObject.FindGameObjectWithTag("UIControllers").GetComponent<UIController>();
        }

        void Start()
        {
            GamebookManager.Instance.IsGOGDemo();
            gameObject.SetActive(false);
        }

        void Update()
        {
            // Stick input is ignored while a dialogue is visible.
            if (UIController.IsDialogueVisible())
            {
                return;
            }

            // Key press input.
            if(InputManager.GetAxis("VerticalRight") > 0)
            {
                OnScrollBotBtnClick();
                return;
            }

            if (InputManager.GetAxis("VerticalRight") < 0)
            {
                OnScrollTopBtnClick();
                return;
            }
        }

        void OnScrollTopBtnClick()
        {
            // The step is applied per frame, so scroll speed follows the frame rate: a full sweep
            // of 1.0 takes 100 frames.
            scrollBar.value -= 0.01f;
        }

        void OnScrollBotBtnClick()
        {
            scrollBar.value += 0.01f;
        }
    }
}
