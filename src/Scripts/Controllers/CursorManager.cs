using UnityEngine;

namespace LorroRa
{
    public class CursorManager : MonoSingleton<CursorManager>
    {
        [SerializeField] Texture2D[] cursors;

        private void Start() {
            SetCursor(CursorType.Default);
        }

		private void Update () {
            // Reapplied every frame, so input-mode changes take effect without any event.
            ShowCursor();
		}

		private void ShowCursor () {
			// The debug joystick test is checked first, so it wins over every platform rule.
			if (SettingsManager.Instance.TestJoystickDebug) {
				// Manual recreation of the mouse cursor
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.None;
			}
			else if (SettingsManager.Instance.IsNintendoSwitch()) {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            else if (SettingsManager.Instance.IsHandheldDevice()) {
                Cursor.visible = LocalStorage.IsCursorVisible;
                Cursor.lockState = Cursor.visible ? CursorLockMode.None : CursorLockMode.Locked;
                // On handhelds a hidden cursor stays unlocked unless a joystick is active, which
                // overrides the lock just set above.
                if (!LocalStorage.IsCursorVisible && !SettingsManager.Instance.IsJoystickActive()) {
                    Cursor.lockState = CursorLockMode.None;
                }
            }
            else if (SettingsManager.Instance.IsJoystickActive()) {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            else {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
		}

        public bool IsCursorVisible() {
            return Cursor.visible;
        }

        public void SetCursor(CursorType type) {
            try {
                // The enum's integer value indexes the array, so the cursors array must follow
                // CursorType's order. A bad index is only logged and the cursor stays unchanged.
                // The hotspot is the texture's top-left corner.
                Cursor.SetCursor(cursors[(int)type], UnityEngine.Vector2.zero, CursorMode.Auto);
            } catch {
                Debug.Log("Requested cursor is out of array bounds!");
            }

        }

        /// <summary>
        /// Sets the cursor to the default ranged attack one (bow). Automatically calculates based on
        /// the attack range for this quickslot.
        /// </summary>
        /// <param name="attackRange">Attack range of the spell/weapon</param>
		public void SetCursorBasedOnRange(int attackRange) {
			// Ranges of 1 or less, including zero and negatives, count as melee.
			if (attackRange > 1) {
                SetCursor(CursorType.Range);
            }
            else {
                SetCursor(CursorType.Melee);
            }
        }
        /// <summary>
        /// Sets the cursor to the default ranged attack one (bow). Automatically calculates based on
        /// the RangeType for this quickslot.
        /// </summary>
        /// <param name="attackRange">Attack range of the spell/weapon</param>
		public void SetCursorBasedOnRange(RangeType attackRange) {
			if (attackRange == RangeType.Ranged) {
                SetCursor(CursorType.Range);
            }
            else {
                SetCursor(CursorType.Melee);
            }
        }
    }
}
