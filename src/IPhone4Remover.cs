/*
 * Deactivates its whole GameObject at Start on the IPHONE_35 device type.
 */
using UnityEngine;

public class IPhone4Remover : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (ApplicationManager.GetDeviceType() == ApplicationManager.DeviceType.IPHONE_35)
        {
            gameObject.SetActive(false);
        }
    }
}
