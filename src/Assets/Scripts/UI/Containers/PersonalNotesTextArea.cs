/*
 * Lets a click on the read-only notes field switch the parent PersonalNotesView into edit mode,
 * then puts the caret in the field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorroRa{
         //DEPENDENCES
        /* - PersonalNotesView.cs
    */


    [RequireComponent(typeof(TMPro.TMP_InputField))]
    public class PersonalNotesTextArea : MonoBehaviour, IPointerClickHandler
    {
        PersonalNotesView personalNotes;
        TMPro.TMP_InputField inputField;

        void Awake()
        {
            personalNotes = GetComponentInParent<PersonalNotesView>();
            inputField = GetComponent<TMPro.TMP_InputField>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // If the field is already interactable, the click is left to the input field itself.
            if (inputField.interactable)
            {
                return;
            }
            personalNotes.OnClickEditButton();
            StartCoroutine(SetCarretActive());


        }

        /// <summary>
        /// Activation waits 0.01 seconds, by which time edit mode has made the field interactable.
        /// </summary>
        IEnumerator SetCarretActive()
        {
            yield return new WaitForSeconds(0.01f);
            inputField.ActivateInputField();
        }

    }
}
