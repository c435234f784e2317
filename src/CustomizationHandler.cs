using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;
using ExtensionsMethods;


/// <summary>
/// Rebuilds the hero's body parts under each anchor from the equipped element per part. Foot
/// anchors always load the Master_Fire_ prefabs.
/// </summary>
public class CustomizationHandler : MonoBehaviour {

	/// <summary>
	/// Order matters: GetAnchorsFromPartId reads fixed indices 0 to 11, so the four feet must come
	/// first and then the remaining anchors in this order.
	/// </summary>
	public List<CustoAnchor> m_CustoAnchorList = new List<CustoAnchor>
	{
		new CustoAnchor{ m_PartAppend="FootBack_L"},
		new CustoAnchor{ m_PartAppend="FootBack_R"},
		new CustoAnchor{ m_PartAppend="FootFront_L"},
		new CustoAnchor{ m_PartAppend="FootFront_R"},
		new CustoAnchor{ m_PartAppend="HighArm_L"},
		new CustoAnchor{ m_PartAppend="HighArm_R"},
		new CustoAnchor{ m_PartAppend="HighLeg_L"},
		new CustoAnchor{ m_PartAppend="HighLeg_R"},
		new CustoAnchor{ m_PartAppend="LowArm_L"},
		new CustoAnchor{ m_PartAppend="LowArm_R"},
		new CustoAnchor{ m_PartAppend="LowLeg_L"},
		new CustoAnchor{ m_PartAppend="LowLeg_R"},
	};

	public bool mDoneAddingParts = false;

	public GameEnums.HEROES m_HeroType;

	List<GameObject> mEquippedCustomPartsList;

	// Use this for initialization
	void Start () {
		LoadAndSetCustomization();
	}
	
	/// <summary>
	/// Destroys and reloads every anchor's part, then marks mDoneAddingParts and adds a
	/// MatCapSetter.
	/// </summary>
	public void LoadAndSetCustomization()
	{
		mDoneAddingParts = false;
		// The old list is cleared before being replaced; the part objects themselves are destroyed
		// per anchor below.
		if (mEquippedCustomPartsList != null)
			mEquippedCustomPartsList.Clear();
		mEquippedCustomPartsList = new List<GameObject>();
		// the element of this handler's hero, whose equipped parts are loaded
		GameEnums.ELEMENTS heroElement = PlayerProfileManager.Instance.GetHeroElement(m_HeroType);
		for (int i = 0; i < m_CustoAnchorList.Count; i++)
		{
			GameEnums.CUSTOMIZATION_PART custoPart = GetPartIdFromAnchorName(m_CustoAnchorList[i].m_PartAppend);
			// récupérer les parties + les Hero.
			int currentLoadedElement = PlayerProfileManager.Instance.GetEquippedPart(heroElement, custoPart);
			string heroName = GameEnums.GetHeroNameByElement((GameEnums.ELEMENTS)currentLoadedElement) + "_";
			
			
			// Foot anchors ignore the equipped element and always use the Master_Fire_ prefix.
			bool isMaster = m_CustoAnchorList[i].m_PartAppend == "FootFront_L" ||
				m_CustoAnchorList[i].m_PartAppend == "FootFront_R" ||
					m_CustoAnchorList[i].m_PartAppend == "FootBack_L" ||
					m_CustoAnchorList[i].m_PartAppend == "FootBack_R";
			
			string heroNameWithMaster = isMaster ? "Master_Fire_" : heroName;
			
			// on delete toutes les anciennes parties déjà instanciées
			List<GameObject> childList = new List<GameObject>();
			// Children are gathered first and destroyed afterwards so the anchor's children are
			// not altered while they are being enumerated.
			foreach(Transform child in m_CustoAnchorList[i].m_Anchor)
			{
				childList.Add(child.gameObject);
			}
			childList.ForEach(child => Destroy(child));
			
			// on load la nouvelle partie
			RData data = new RData("Prefabs/CustomizableParts", heroNameWithMaster + m_CustoAnchorList[i].m_PartAppend, typeof(GameObject));
			GameObject toAttach = Instantiate(data.target) as GameObject;
			toAttach.transform.SetParentKeepLocalInfo(m_CustoAnchorList[i].m_Anchor);
			
			//Layer
			toAttach.layer = LayerConstants.PLAYER;
			
			// add part to list
			mEquippedCustomPartsList.Add(toAttach);
			
			HeroColorable[] heroColorableCompList = toAttach.GetComponentsInChildren<HeroColorable>();
			foreach(HeroColorable aComp in heroColorableCompList)
			{
				if(aComp != null)
				{
					aComp.gameObject.layer = LayerConstants.PLAYER;
					aComp.m_WantedColor = m_HeroType;
				}
			}
		}
		mDoneAddingParts = true;
		// A new MatCapSetter is added on every call, so calling this more than once stacks
		// components.
		gameObject.AddComponent<MatCapSetter>();
	}

	public List<GameObject> GetEquippedPartsList()
	{
		return mEquippedCustomPartsList;
	}

	/// <summary>
	/// Unknown names fall back to FOOT, the same result as a real foot anchor.
	/// </summary>
	GameEnums.CUSTOMIZATION_PART GetPartIdFromAnchorName(string aAnchorName)
	{
		switch(aAnchorName)
		{
		case "FootBack_L":
		case "FootBack_R":
		case "FootFront_L":
		case "FootFront_R":
			return GameEnums.CUSTOMIZATION_PART.FOOT;
		case "HighArm_L":
			return GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM;
		case "HighArm_R":
			return GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM;
		case "HighLeg_L":
			return GameEnums.CUSTOMIZATION_PART.LEFT_THIGH;
		case "HighLeg_R":
			return GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH;
		case "LowArm_L":
			return GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM;
		case "LowArm_R":
			return GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM;
		case "LowLeg_L":
			return GameEnums.CUSTOMIZATION_PART.LEFT_LEG;
		case "LowLeg_R":
			return GameEnums.CUSTOMIZATION_PART.RIGHT_LEG;
		default:
			return GameEnums.CUSTOMIZATION_PART.FOOT;
		}
	}
	
	string[] GetAnchorNamesFromPartId(GameEnums.CUSTOMIZATION_PART aPartId)
	{
		switch(aPartId)
		{
		case GameEnums.CUSTOMIZATION_PART.FOOT:
			return new string[]{"FootBack_L", "FootBack_R", "FootFront_L", "FootFront_R"};
		case GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM:
			return new string[]{"HighArm_L"};
		case GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM:
			return new string[]{"HighArm_R"};
		case GameEnums.CUSTOMIZATION_PART.LEFT_THIGH:
			return new string[]{"HighLeg_L"};
		case GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH:
			return new string[]{"HighLeg_R"};
		case GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM:
			return new string[]{"LowArm_L"};
		case GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM:
			return new string[]{"LowArm_R"};
		case GameEnums.CUSTOMIZATION_PART.LEFT_LEG:
			return new string[]{"LowLeg_L"};
		case GameEnums.CUSTOMIZATION_PART.RIGHT_LEG:
			return new string[]{"LowLeg_R"};
		default:
			return new string[]{"error"};
		}
	}
	
	/// <summary>
	/// Returns the anchors by fixed index into m_CustoAnchorList, so that list needs at least 12
	/// entries in the declared order.
	/// </summary>
	List<CustoAnchor> GetAnchorsFromPartId(GameEnums.CUSTOMIZATION_PART aPartId)
	{
		switch(aPartId)
		{
		case GameEnums.CUSTOMIZATION_PART.FOOT:
			List<CustoAnchor> anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[0]);
			anchorList.Add(m_CustoAnchorList[1]);
			anchorList.Add(m_CustoAnchorList[2]);
			anchorList.Add(m_CustoAnchorList[3]);
			return anchorList;
		case GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM:
			anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[4]);
			return anchorList;
		case GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM:
			anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[5]);
			return anchorList;
		case GameEnums.CUSTOMIZATION_PART.LEFT_THIGH:
			anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[6]);
			return anchorList;
		case GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH:
			anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[7]);
			return anchorList;
		case GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM:
			anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[8]);
			return anchorList;
		case GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM:
			anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[9]);
			return anchorList;
		case GameEnums.CUSTOMIZATION_PART.LEFT_LEG:
			anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[10]);
			return anchorList;
		case GameEnums.CUSTOMIZATION_PART.RIGHT_LEG:
			anchorList = new List<CustoAnchor>();
			anchorList.Add(m_CustoAnchorList[11]);
			return anchorList;
		default:
			return new List<CustoAnchor>();
		}
	}

	/// <summary>
	/// Reloads only the anchors of a single part and puts each new part in the equipped list in
	/// place of the old one. Unlike the full load, it does not set the layer or add a MatCapSetter.
	/// </summary>
	public void UpdateCustomizationPart(GameEnums.CUSTOMIZATION_PART aCurrentSelectedPart, GameObject aSmokePoof = null)
	{
		// la current element de la partie qu'on est en train de modif
		GameEnums.ELEMENTS currentSelectedElement = PlayerProfileManager.Instance.GetHeroElement(m_HeroType); // normalement déjà à jour

		// la currentPart récupérer le chemin châssis_élément. exemple com_fire
		int currentLoadedElement = PlayerProfileManager.Instance.GetEquippedPart(currentSelectedElement, aCurrentSelectedPart);
		// ex: Fire_  /  Jungle_
		string heroName = GameEnums.GetHeroNameByElement((GameEnums.ELEMENTS)currentLoadedElement) + "_";
		// récupère les bons anchors pour la Partie éditée
		List<CustoAnchor> partCustoAnchorList = GetAnchorsFromPartId(aCurrentSelectedPart);
		
		// on parcours les anchors concernées pour la partie modifié
		for(int i = 0; i < partCustoAnchorList.Count; i++)
		{
			// On vérifie si cet anchor est un foot_master
			bool isMaster = partCustoAnchorList[i].m_PartAppend == "FootFront_L" ||
					partCustoAnchorList[i].m_PartAppend == "FootFront_R" ||
					partCustoAnchorList[i].m_PartAppend == "FootBack_L" ||
					partCustoAnchorList[i].m_PartAppend == "FootBack_R";
			// si c'est un foot master, on change le chemin pour qu'il aille charger un prefab Master d'un élément
			string heroNameWithMaster = isMaster ? "Master_Fire_" : heroName;
			
			// on delete toutes les anciennes parties déjà instanciées
			List<GameObject> childList = new List<GameObject>();
			foreach(Transform child in partCustoAnchorList[i].m_Anchor)
			{
				childList.Add(child.gameObject);
			}
			childList.ForEach(child => Destroy(child));
			
			// on load la nouvelle partie
			RData data = new RData("Prefabs/CustomizableParts", heroNameWithMaster + partCustoAnchorList[i].m_PartAppend, typeof(GameObject));
			GameObject toAttach = Instantiate(data.target) as GameObject;
			toAttach.transform.SetParentKeepLocalInfo(partCustoAnchorList[i].m_Anchor);
			mEquippedCustomPartsList[m_CustoAnchorList.IndexOf(partCustoAnchorList[i])] = toAttach;

			// si un smoke poof est en param, on le place
			if(aSmokePoof != null)
			{	
				// on désactive puis on active le gameobject pour le "reset" utilisé si le smokePoof va être ré-utilisé
				aSmokePoof.transform.gameObject.SetActive(false);
				Vector3 tempPos = partCustoAnchorList[i].m_Anchor.position;
				// Offset 0.5 toward negative z from the anchor; with several foot anchors the poof
				// ends on the last one.
				tempPos.z -= 0.5f;
				aSmokePoof.transform.position = tempPos;
				aSmokePoof.transform.gameObject.SetActive(true);
			}
			

			HeroColorable[] heroColorableCompList = toAttach.GetComponentsInChildren<HeroColorable>();
			foreach(HeroColorable aComp in heroColorableCompList)
			{
				if(aComp != null)
					aComp.m_WantedColor = m_HeroType;
			}
		}
	}
}

[System.Serializable]
public class CustoAnchor
{
	public string 	m_PartAppend;
	public Transform m_Anchor;
}
