using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorroRa {

public class UIController : MonoBehaviour
{
    public Action<DialogueView> OnDialogueShown;
    public Action<DialogueView> OnDialogueHidden;

    [SerializeField]
    protected Transform UICanvas;

    [HideInInspector]
    public List<DialogueView> dialogues;

    [SerializeField]
    private UIOverlayView _overlayPrefab;
    protected UIOverlayView overlayView;
    
    [SerializeField]
    private UISelectedView _UISelectedPrefab;
    protected UISelectedView UISelectedView;

    [SerializeField]
    private TutorialModalView[] _tutorialPrefab;
    [HideInInspector]
    public TutorialModalView tutorialView;

    [SerializeField]
    private RadialMenuView _radialMenuViewPrefab;
    [HideInInspector]
    public RadialMenuView radialMenuView;
    
    [HideInInspector]
    public List<string> radialDialogueLabels = new List<string>();
    [HideInInspector]
    public List<DialogueView> radialDialogues;

    [HideInInspector] 
    public bool KeyboardShortcutsActive;

    protected SceneTransitionController SceneTransition;

    protected GameObject lastSelected;

    protected virtual void Awake() {
        KeyboardShortcutsActive = true;

        //Init Tutorial prefab
        if (tutorialView == null)
            tutorialView = Instantiate(_tutorialPrefab[GetDeviceTypeIndex()], UICanvas);

        //Init overlay
        if (overlayView == null)
            overlayView = Instantiate(_overlayPrefab, UICanvas);

        //Init radial menu
        if (radialMenuView == null)
            radialMenuView = Instantiate(_radialMenuViewPrefab, UICanvas);

        //Init UI selected prefab
        if (UISelectedView == null) 
            UISelectedView = Instantiate(_UISelectedPrefab, UICanvas);

        SceneTransition = GetComponent<SceneTransitionController>();
    }

    protected virtual void OnEnable() {
        //Subscribe to dialogue callbacks
        foreach (DialogueView item in dialogues) {
            item.OnDialogueHidden += OnDialogueHide;
        }
    }

    protected virtual void OnDisable() {
        foreach (DialogueView item in dialogues) {
            item.OnDialogueHidden -= OnDialogueHide;
        }
    }

    protected virtual void Start() {
        //Set the SelectionView to the top of the UI canvas so it isn't hidden on any transition
        UISelectedView.transform.SetAsLastSibling();
    }

    protected virtual void Update() {
        if (UISelectedView == null) 
            UISelectedView = Instantiate(_UISelectedPrefab, UICanvas);
    }

    protected void OnSelectUI(GameObject gameObject) {
        StartCoroutine(OnSelectUIDelayed(gameObject));
    }
    
    protected IEnumerator OnSelectUIDelayed(GameObject gameObject) {
        while (SceneTransition.GetCurrentAnimation().Contains("End")) {
            yield return null;
        }
        UISelectedView.Show(gameObject);
    }

    protected void OnDeselectUI(GameObject gameObject) {
        UISelectedView.Hide();
    }

    public virtual IEnumerator SetSelectedUIDelayed(GameObject gameObject, float time = 0.1f) {
        yield return new WaitForSeconds(time);
        SetSelectedUI(gameObject);
    }
    
    public void SetSelectedUI(GameObject gameObject) {
        lastSelected = gameObject;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(gameObject);
    }
    
    /// <summary>
    /// Sets the list of dialogues on the UIController
    /// </summary>
    public void SetDialogues(List<DialogueView> dialogues) {
        this.dialogues = dialogues;
    }

    /// <summary>
    /// Toggle on/off the provided DialogueView.
    /// If any other is active, disable it.
    /// </summary>
    /// <typeparam name="T">DialogueView to be shown (if not active)</typeparam>
    public void ShowUIWindowManually<T>() {
        foreach (DialogueView item in dialogues) {
            if (item is T) {
                if (item.isVisible) {
                    item.Hide();
                    break;
                } else {
                    ShowUIWindow(item);
                    break;
                }
            }
        }
    }
    
    public void ShowUIWindowManually(DialogueView dialogueView) {
        foreach (DialogueView item in dialogues) {
            if (item.Equals(dialogueView)) {
                if (item.isVisible) {
                    item.Hide();
                    break;
                } else {
                    ShowUIWindow(item);
                    break;
                }
            }
        }
    } 
    
    /// <summary>
    /// Show UI of the provided Dialogue in parameters.
    /// </summary>
    /// <param name="item">The UIDialogueElement to show</param>
    protected virtual void ShowUIWindow(DialogueView item) {
        ShowOverlay(item.transform.GetSiblingIndex());			            
        StartCoroutine(ShowDialogue(item));
        OnDialogueShown?.Invoke(item);
    }

    public bool IsDialogueHideAnimationTriggered() {
        foreach (var item in dialogues) {
            if (item.GetCurrentAnimationState().Contains("Hide")) return true;
        }

        return false;
    }

    public Canvas GetSceneCanvas() {
        return UICanvas.GetComponent<Canvas>();
    }

    /// <summary>
    /// Convenient function that shows the corresponding dialogue
    /// after hiding the currently visible ones.
    /// </summary>
    /// <param name="view">The DialogueView to show</param>
    private IEnumerator ShowDialogue(DialogueView view) {
        HideVisibleDialogues();
        float a = 0.01f;
        yield return new WaitForSeconds(a);
        view.Show();
    }
    
    public bool IsDialogueVisible() {
        foreach (DialogueView item in dialogues) {
            if (item.isVisible) return true;
        }

        return false;
    }

    public void HideVisibleSelection() {
        UISelectedView.Hide();
    }

    /// <summary>
    /// Hides any DialogueView that is currently visible
    /// </summary>
    public void HideVisibleDialogues() {
        foreach (DialogueView item in dialogues) {
            if (item.isVisible) {
                item.AutomaticHide();
            }
        }
    }

    public void DisableAllDialogues() {
        foreach (DialogueView item in dialogues) {
            item.Hide();
        }
    }

    /// <summary>
    /// Shows the UI overlay with the provided index used for blur and raycast target.
    /// </summary>
    /// <param name="index">sibling index</param>
    private void ShowOverlay(int index) {
        index--;
        overlayView.Show(index);
    }

    /// <summary>
    /// Subscribed method to the hidden UIDialogueElement event.
    /// When a dialogue is hidden, also hides the overlay and blur.
    /// </summary>
    /// <param name="item">The hidden dialogue</param>
    protected virtual void OnDialogueHide(DialogueView item) {
        UISelectedView.Hide();
        overlayView.Hide();

        if (this is CombatController)
            OnDialogueHidden?.Invoke(item);
    }

    /// <summary>
    /// Returns an int dependending on the player's chosen device type.
    /// 0 being Computer, 1 being Smartphone, 2 being Tablet
    /// </summary>
    /// <returns>0, 1 or 2</returns>
    protected int GetDeviceTypeIndex() {
        return MonoSingleton<SettingsManager>.Instance.GetDeviceTypeIndex();
    }

    public virtual void OnRadialMenuClick(int index) {
        if (index < 0) return;

        DialogueView dialogue = GetRadialDialogueAtIndex(index);
        if (dialogue is ExtrasView ) {
            if (dialogue.isVisible && !(dialogue as ExtrasView).IsTutorialLogTabActive()) {
                (dialogue as ExtrasView).ShowTutorialLogTab();
                return;
            } else {
                (dialogue as ExtrasView).ShowTutorialLogTab();
            }

        }

        ShowUIWindowManually(dialogue);
        
    }

    protected DialogueView GetCurrentlyVisibleRadialDialogue() {
        foreach (var item in radialDialogues) {
            if (item.isVisible) {
                return item;
            }
        }
        return null;
    }

    protected DialogueView GetRadialDialogueAtIndex(int index) {
        if (index < 0) {
            index = radialDialogues.Count - 1;
        } else if (index >= radialDialogues.Count) {
            index = 0;
        }
        return radialDialogues[index];
    }

    public string GetRadialDialogueLabelAtIndex(int index) {
        if (index < 0) {
            index = radialDialogueLabels.Count - 1;
        } else if (index >= radialDialogueLabels.Count) {
            index = 0;
        }
        return radialDialogueLabels[index];
    }

    /// <summary>
    /// Checks if there is any DialogueView that is stacked above all the other UIDialogueElements.
    /// </summary>
    /// <returns></returns>
    public bool IsStackedDialogueVisible() {
        if (tutorialView.isVisible || 
            radialMenuView.isVisible ||
            ModalController.Instance.IsVisible()) {

            return true;
        }
        return false;
    }
}

}
