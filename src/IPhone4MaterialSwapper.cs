/*
 * On the IPHONE_35 device type, replaces every material slot of the MeshRenderer with the
 * inspector list. The renderer then has exactly as many materials as the list has entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class IPhone4MaterialSwapper : MonoBehaviour
{
    public List<Material> m_MaterialToSwap;


    // Use this for initialization
    void Start()
    {
        if (ApplicationManager.GetDeviceType() == ApplicationManager.DeviceType.IPHONE_35)
        {
            Material[] tMaterial = new Material[m_MaterialToSwap.Count];

            for (int i = 0; i < m_MaterialToSwap.Count; i++)
            {
                tMaterial[i] = m_MaterialToSwap[i];
            }

            GetComponent<MeshRenderer>().materials = tMaterial;
        }
    }
}
