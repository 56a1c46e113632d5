/*
 * When the large UI setting is on at Start, waits 0.2 seconds and then enlarges every active UI
 * Text in the scene by two points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {

public class TextSizeController : MonoBehaviour
{
  void Start() {
    if (MonoSingleton<SettingsManager>.Instance.IsLargeUI())
      StartCoroutine(AdjustFontSize());
  }

  IEnumerator AdjustFontSize() {
    yield return new WaitForSeconds(0.2f);

      Text[] dialogueTexts = FindObjectsOfType<Text>();
      foreach (var e in dialogueTexts) {
        e.fontSize += 2;
    }
  }

}

}
