using UnityEngine;

namespace LorroRa
{
    public class LoadingOverlayView : MonoBehaviour
    {
        // Update is called once per frame
        void Update()
        {
            if (gameObject.activeSelf)
            {
                transform.SetAsLastSibling();
            }
        }
    }
}
