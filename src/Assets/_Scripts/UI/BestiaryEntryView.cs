/*
 * Shows one bestiary list entry. SetUnidentified or SetIdentified fills it from a UnitData.
 * Clicking or gamepad-selecting its highlighter passes that unit and its identified flag to the
 * shared bestiary view, which opens the details panel.
 */
using UnityEngine;
using UnityEngine.UI;
namespace LorroRa {
    public class BestiaryEntryView : MonoBehaviour {
        [SerializeField] private Sprite unidentifiedSprite = default;
        [SerializeField] private Image enemyImage = default;
        [SerializeField] private Text title = default;
        [SerializeField] private Text location = default;
        [SerializeField] private Text unidentified = default;
        [SerializeField] public Button highlighter = default;
        private UnitData enemyData;
        private bool isIdentified;
        void OnEnable () {
            // Subscribing in OnEnable and unsubscribing in OnDisable means only active entries
            // react to selection. The highlighter must carry a UISelectable component.
            highlighter.GetComponent<UISelectable>().OnSelected += OnEnemyAvatarSelected;
        }
        void OnDisable () {
            highlighter.GetComponent<UISelectable>().OnSelected -= OnEnemyAvatarSelected;
        }
        public void SetUnidentified (UnitData enemyData) {
            // The unit is stored even when unidentified, so the details view still gets its order
            // number and silhouette.
            this.enemyData = enemyData;
            isIdentified = false;
            enemyImage.sprite = unidentifiedSprite;
            title.text = "???";
            location.gameObject.SetActive(false);
            unidentified.gameObject.SetActive(true);
        }
        public void SetIdentified (UnitData enemyData) {
            this.enemyData = enemyData;
            isIdentified = true;
            enemyImage.sprite = enemyData.avatar;
            title.text = enemyData.title;
            location.text = enemyData.locationName;
            location.gameObject.SetActive(true);
            unidentified.gameObject.SetActive(false);
        }
        /// <summary>
        /// The selected object is ignored; selection behaves exactly like a click.
        /// </summary>
        public void OnEnemyAvatarSelected (GameObject gameObject) {
            OnShowDetailsClick();
        }
        public void OnShowDetailsClick () {
            StoryController.Instance.bestiaryView.OnShowDetailsViewClick(enemyData,isIdentified);
        }
    }
}
