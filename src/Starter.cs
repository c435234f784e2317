/*
 * Starts the game once the managers are launched. It takes the first queued scene from the
 * ApplicationManager, removes it from the queue and sets the shared StarterDone flag. It then
 * switches to that scene without a transition. In a web player it first reads a config URL from
 * the page's query string, downloads that XML and sets the language from its config/language node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using System.Xml;

public class Starter : MonoBehaviour 
{
	public RData m_loc;

	void Start () 
	{	
		// When init is already done, the launch handler is called directly; otherwise it waits for
		// the event.
		if( ManagerLauncher.Instance.IsInit )
		{				
			ManagerLauncher_OnManagersLaunched();
		}
		else
		{
			ManagerLauncher.OnManagersLaunched += ManagerLauncher_OnManagersLaunched;
		}
	}

	void OnDestroy()
	{
		ManagerLauncher.OnManagersLaunched -= ManagerLauncher_OnManagersLaunched;
	}

	void ManagerLauncher_OnManagersLaunched()
	{
		ManagerLauncher.OnManagersLaunched -= ManagerLauncher_OnManagersLaunched;
		RData lSceneToLoad = GameObject.Find("ApplicationManager").GetComponent<ApplicationManager>().m_SceneToLoad[0];
		GameObject.Find("ApplicationManager").GetComponent<ApplicationManager>().m_SceneToLoad.RemoveAt(0);
		ApplicationManager.StarterDone = true;		

		if (Application.isWebPlayer) {
			StartCoroutine(LoadLangConfig(lSceneToLoad));
		} else {
			ScreenManager.Instance.ChangeScreenWithoutTransition(lSceneToLoad);			
		}
	}

	private IEnumerator LoadLangConfig(RData aSceneToLoad) {
		Dictionary<string, string> dicQueryString = new Dictionary<string, string>();
		string absUrl = Application.absoluteURL;
		
		// For example, "page?config=a.xml&debug" yields {config: a.xml}. A pair without '=' is
		// skipped, and a later duplicate key overwrites an earlier one.
		string[] splitAbs = absUrl.Split('?');
		if (splitAbs.Length > 1) {
			string queryString = splitAbs[1];
			
			string[] paramList = queryString.Split('&');
			for(int i=0; i<paramList.Length; i++)
			{
				string[] split = paramList[i].Split('=');
				if (split.Length > 1) {
					dicQueryString[split[0]] = split[1];
				}
			}
			
			if (dicQueryString.ContainsKey("config")) {
				string xmlUrl = dicQueryString["config"];
				WWW urlRequest = new WWW(xmlUrl);
				yield return urlRequest;
				
				if (urlRequest.error == null) {
					XmlDocument doc = new XmlDocument();
					// With no resolver, external DTDs and entities referenced by the downloaded
					// XML are not fetched.
					doc.XmlResolver = null;
					// Malformed XML or a missing config/language node keeps the current language.
					XmlNode lLanguageNode = null;
					try {
						doc.LoadXml(urlRequest.text);
						lLanguageNode = doc.SelectSingleNode("config/language");
					} catch (XmlException) {
					}
					if (lLanguageNode != null) {
						string langCode = lLanguageNode.InnerText;
						Debug.Log("Setting lang to:" + langCode);
						LocalizationManager.Instance.SetLanguage(langCode);
					}
				}else {
					Debug.Log("XML fetch failed for url:" + xmlUrl);
				}
			}
		}

		// Every path reaches this line, so the scene still loads when there is no query, no config
		// key, or a failed download.
		ScreenManager.Instance.ChangeScreenWithoutTransition(aSceneToLoad);
	}
}
