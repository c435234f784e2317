/*
 * Sets the UILabel text once at Start from the localization ID. It does not refresh on later
 * language changes.
 */
using UnityEngine;
using FrimaEngine;

public class LocalizedLabel : MonoBehaviour
{
    public string m_Text_ID;

	// Use this for initialization
	void Start ()
    {
        gameObject.GetComponent<UILabel>().text = LocalizationManager.Instance.GetString(m_Text_ID);
	}
}
