/*
 * Drives the hero customization screen. Start shows the current hero, loads its saved look and
 * fills eight body-slot previews from the profile's equipped parts. Clicking a slot sets the
 * current part and rebuilds an inventory track with one button per unlockable element, marking
 * locked, new and equipped entries. Clicking an element equips it in PlayerProfileManager, updates
 * the 3D hero through CustomizationHandler and refreshes the highlight and preview. Slot IDs and
 * UI objects are mirrored: LEFT parts use the mRight* objects, and the mLeft* buttons select RIGHT
 * parts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;
using ExtensionsMethods;

public class CustomizationScreen : UIScreen
{
	public Camera m_UICamera;

	private GameEnums.CUSTOMIZATION_PART m_CurrentSelectedPart;
	/// <summary>
	/// COUNT serves as a "nothing selected" value; UpdatePanel compares against it so that clicking
	/// the same slot twice closes the inventory.
	/// </summary>
	private GameEnums.CUSTOMIZATION_PART m_LastSelectedPart = GameEnums.CUSTOMIZATION_PART.COUNT;
	private CustomizationHandler m_CustomizationHandler = null;

	public GameObject mLeftUpperArm = null;
	public GameObject mLeftUpperArmSelected = null;
	public GameObject mLeftForeArm = null;
	public GameObject mLeftForeArmSelected = null;
	public GameObject mLeftThigh = null;
	public GameObject mLeftThighSelected = null;
	public GameObject mLeftLeg = null;
	public GameObject mLeftLegSelected = null;

	public GameObject mRightUpperArm = null;
	public GameObject mRightUpperArmSelected = null;
	public GameObject mRightForeArm = null;
	public GameObject mRightForeArmSelected = null;
	public GameObject mRightThigh = null;
	public GameObject mRightThighSelected = null;
	public GameObject mRightLeg = null;
	public GameObject mRightLegSelected = null;

	public GameObject m_InventoryPanel = null;
	/// <summary>
	/// Entry k is the track layout with k+1 buttons, whose children are named "1" to "k+1"; the
	/// active one is picked by mNbPartAvailableOnCurrentSlot.
	/// </summary>
	public List<GameObject> m_InventoryTrackList = null;
	/// <summary>
	/// Number of unlockable elements for the current slot; it stays 0 until a slot is first opened,
	/// which tells DisplayProperInventoryTrack there is no old track to clear.
	/// </summary>
	private int mNbPartAvailableOnCurrentSlot = 0;

	public GameObject m_SmokePoof = null;
	public UILabel m_TxtTotalPieces = null;

	public bool m_IsFakeLoading;


	/// <summary>
	/// Joins the hero name for the element, the part name and "_UI" with underscores, giving
	/// &lt;hero&gt;_&lt;part&gt;_UI.
	/// </summary>
	private string GetPartName(GameEnums.ELEMENTS aHeroElement, GameEnums.CUSTOMIZATION_PART aPartId){
		return GameEnums.GetHeroNameByElement(aHeroElement) + "_" + GameEnums.GetCustomizationPartName(aPartId) + "_UI";
	}

	private void RemovedAllSelectedState()
	{
		mLeftUpperArmSelected.SetActive(false);
		mLeftForeArmSelected.SetActive(false);
		mLeftThighSelected.SetActive(false);
		mLeftLegSelected.SetActive(false);

		mRightUpperArmSelected.SetActive(false);
		mRightForeArmSelected.SetActive(false);
		mRightThighSelected.SetActive(false);
		mRightLegSelected.SetActive(false);
	}

	/// <summary>
	/// The current hero is activated before the lookup by name, since GameObject.Find only returns
	/// active objects; the handler loads the saved look before the slot previews are drawn.
	/// </summary>
	void Start()
	{
		GameObject lScript = GameObject.Find("Script");
		HeroSelectorLevel hero = lScript.GetComponent<HeroSelectorLevel>();
		GameObject lCharacter = hero.GetCurrentHero();
		lCharacter.SetActive(true);

		//Retrieving the reference of the character
		GameObject lHeroGO = GameObject.Find(PlayerProfileManager.Instance.GetCurrentHeroRData().name);
		m_CustomizationHandler = lHeroGO.GetComponent<CustomizationHandler>();
		m_CustomizationHandler.LoadAndSetCustomization();

		LoadDefaultCustomization();

		/// Update total pieces label
		m_TxtTotalPieces.text = PlayerProfileManager.Instance.GetAmountOfUnlockedPiece().ToString() + " / " + PlayerProfileManager.Instance.GetTotalAmountOfPieceToUnlock().ToString();

		AnalycticManager.Instance.LogPageView ("Customization");

		UpdateUnseenPartsIcons();
	}

	/// <summary>
	/// Reads the element saved for this slot on the current hero and draws it in that slot's
	/// preview; the int from GetEquippedPart is cast directly to ELEMENTS.
	/// </summary>
	private void DoOnePartFromSave(GameEnums.CUSTOMIZATION_PART aPartId)
	{
		GameEnums.ELEMENTS lHeroElement = PlayerProfileManager.Instance.GetHeroElement (PlayerProfileManager.Instance.GetCurrentHero ());
		int lItemId = PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, aPartId);
		DoOnePart ((GameEnums.ELEMENTS)lItemId, aPartId);
	}

	private void LoadDefaultCustomization()
	{
		DoOnePartFromSave (GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM);
		DoOnePartFromSave (GameEnums.CUSTOMIZATION_PART.LEFT_LEG);
		DoOnePartFromSave (GameEnums.CUSTOMIZATION_PART.LEFT_THIGH);
		DoOnePartFromSave (GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM);

		DoOnePartFromSave (GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM);
		DoOnePartFromSave (GameEnums.CUSTOMIZATION_PART.RIGHT_LEG);
		DoOnePartFromSave (GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH);
		DoOnePartFromSave (GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM);
	}

	/// <summary>
	/// Collects the children first, then destroys them; Object.Destroy is deferred, so the children
	/// still exist until the end of the frame.
	/// </summary>
	private void RemoveAllChild(GameObject aObj)
	{
		List<GameObject> l_Children = new List<GameObject>();
		foreach(Transform child in aObj.transform)
			l_Children.Add(child.gameObject);
		l_Children.ForEach(delegate(GameObject child) {
			GameObject.Destroy(child);
		});
	}

	/// <summary>
	/// Slot badges and per-item new badges are computed before FlagPartsSeenForHeroSlot marks this
	/// slot seen, so they still show on this opening.
	/// </summary>
	private void UpdatePanel()
	{
		UpdateUnseenPartsIcons();

		RemovedAllSelectedState();
		DisplayProperInventoryTrack();

		PlayerProfileManager.Instance.FlagPartsSeenForHeroSlot (PlayerProfileManager.Instance.GetCurrentHero (), m_CurrentSelectedPart);

		// Clicking a slot other than the last one highlights it and the equipped item; clicking
		// the same slot again takes the else branch and closes the inventory.
		if (m_LastSelectedPart != m_CurrentSelectedPart)
		{
			AddSelectedState();
			SelectProperPartInInventory();
			m_LastSelectedPart = m_CurrentSelectedPart;
		}

		// Reset the inventory in case any changes has been made - case: after deactivation of ice part
		else
		{
			m_InventoryTrackList.ForEach(x => x.SetActive(false));
			// Resetting to COUNT lets the next click on this slot reopen it.
			m_LastSelectedPart = GameEnums.CUSTOMIZATION_PART.COUNT;
		}
	}

	/// <summary>
	/// Rebuilds the inventory track for m_CurrentSelectedPart. Example: availability [unlockable,
	/// not unlockable, unlockable] gives two buttons, with element 0 on button "1", element 2 on
	/// button "2", and no button for element 1.
	/// </summary>
	private void DisplayProperInventoryTrack()
	{
		List<PartAvailabilityInfo> lPartAvailability = PlayerProfileManager.Instance.GetPartAvailabilityInfo (PlayerProfileManager.Instance.GetCurrentHero (), m_CurrentSelectedPart);

		// Clears item previews from the previously shown track before the count changes; buttons
		// that the lookup does not find are skipped.
		if(mNbPartAvailableOnCurrentSlot != 0)
		{
			GameObject currentInventoryTrackList = m_InventoryTrackList [mNbPartAvailableOnCurrentSlot - 1];

			for(int i = 0; i < lPartAvailability.Count; ++i)
			{
				Transform lButtonTransform = currentInventoryTrackList.transform.FindChildRecursively((i+1).ToString());

				if(lButtonTransform != null)
				{
					Transform lObjectTransform = lButtonTransform.Find("Object");

					RemoveAllChild(lObjectTransform.gameObject);
				}
			}
		}

		int l_NbItem = 0;
		for (int i = 0; i < lPartAvailability.Count; ++i)
		{
			if(lPartAvailability[i].mIsUnlockable)
				l_NbItem++;
		}
		mNbPartAvailableOnCurrentSlot = l_NbItem;

		for (int i = 0; i < lPartAvailability.Count; ++i)
		{
			// Hides tracks 0 to Count-1, so the track list needs at least as many entries as the
			// availability list.
			m_InventoryTrackList[i].SetActive(false);
		}

		// Expects at least one unlockable element for the slot.
		GameObject lInventoryTrack = m_InventoryTrackList[mNbPartAvailableOnCurrentSlot - 1];

		lInventoryTrack.SetActive(true);
		int id = 0;

		// i is the element index, while id is the compact button index, which advances only on
		// unlockable entries.
		for(int i = 0; i < lPartAvailability.Count; ++i)
		{
			if(!lPartAvailability[i].mIsUnlockable)
				continue;

			Transform lButtonTransform = lInventoryTrack.transform.FindChildRecursively((id+1).ToString());
			Transform lButtonBtnTransform = lButtonTransform.Find("btn");
			Transform lObjectTransform = lButtonTransform.Find("Object");
			Transform lDailyTransform = lButtonTransform.Find("Daily");
			Transform lLockTransform = lButtonTransform.Find("Locked");

			Vector3 pos = lDailyTransform.localPosition;
			pos.z = -200;
			lDailyTransform.localPosition = pos;
			pos = lLockTransform.localPosition;
			pos.z = -200;
			lLockTransform.localPosition = pos;

			// Both badges start hidden; an unlocked item may then get the new badge, and a locked
			// one gets the lock.
			lLockTransform.gameObject.SetActive(false);
			lDailyTransform.gameObject.SetActive(false);

			if(lPartAvailability[i].mIsUnlocked)
			{
				List<EventDelegate> l_CallBackList = new List<EventDelegate>();
				// The callback is chosen by element index i, not button id, so a shifted button
				// still equips the right element.
				EventDelegate l_Delegate = new EventDelegate(GetCallBackFromId(i));
				l_CallBackList.Add( l_Delegate );

				lButtonBtnTransform.GetComponent<UIButton>().isEnabled = true;
				lButtonBtnTransform.GetComponent<UIButton>().onClick = l_CallBackList;


				if(!lPartAvailability[i].mPartSeen)
				{
					lDailyTransform.gameObject.SetActive(true); 
				}
			}
			else
			{
				lLockTransform.gameObject.SetActive(true);
				// A locked but unlockable item still takes a button and a preview, but that button
				// cannot be clicked.
				lButtonBtnTransform.GetComponent<UIButton>().isEnabled = false;
			}	

			if(lPartAvailability[i].mIsUnlockable)
			{
				PutPartOnPanel2((GameEnums.ELEMENTS)i, m_CurrentSelectedPart, lObjectTransform);
				id++;
			}
		}

	}

	/// <summary>
	/// Maps an element index to its click handler: 0 fire, 1 ice, 2 earth, 3 water, 4 stone, 5
	/// jungle. Any other index falls back to fire.
	/// </summary>
	private EventDelegate.Callback GetCallBackFromId(int i)
	{
		switch(i)
		{
		case 0: 
			return OnFirePieceClick;
		case 1: 
			return OnIcePieceClick;
		case 2: 
			return OnEarthPieceClick;
		case 3: 
			return OnWaterPieceClick;
		case 4: 
			return OnStonePieceClick;
		case 5: 
			return OnJunglePieceClick;
		default:
			return OnFirePieceClick;
		}
	}

	/// <summary>
	/// Highlights the button of the element saved for this slot, after UnselectBottomPart clears
	/// every highlight on the active track.
	/// </summary>
	private void SelectProperPartInInventory()
	{
		GameEnums.ELEMENTS lHeroElement = PlayerProfileManager.Instance.GetHeroElement (PlayerProfileManager.Instance.GetCurrentHero ());
		int selectedPart = PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, m_CurrentSelectedPart);

		UnselectBottomPart ();
		EnableSelectPartBottom ((GameEnums.ELEMENTS)selectedPart);
	}

	/// <summary>
	/// Turns off the Selected marker on buttons "1" up to the current count on the active track.
	/// </summary>
	private void UnselectBottomPart()
	{
		GameObject lInventoryTrack = m_InventoryTrackList[mNbPartAvailableOnCurrentSlot - 1];

		for(int i = 0; i < mNbPartAvailableOnCurrentSlot; ++i)
		{
			Transform lButtonTransform = lInventoryTrack.transform.FindChildRecursively((i+1).ToString());
			
			Transform lSelectedTransform = lButtonTransform.Find("Selected");
			lSelectedTransform.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}
		
	/// <summary>
	/// Shows the highlight on the mirrored object, matching GetUISlotFromPartId; for example,
	/// LEFT_FOREARM lights mRightForeArmSelected.
	/// </summary>
	private void AddSelectedState()
	{
		switch(m_CurrentSelectedPart)
		{
		case GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM:
			mRightForeArmSelected.SetActive(true);
			break;
		case GameEnums.CUSTOMIZATION_PART.LEFT_LEG:
			mRightLegSelected.SetActive(true);
			break;
		case GameEnums.CUSTOMIZATION_PART.LEFT_THIGH:
			mRightThighSelected.SetActive(true);
			break;
		case GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM:
			mRightUpperArmSelected.SetActive(true);
			break;
		case GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM:
			mLeftForeArmSelected.SetActive(true);
			break;
		case GameEnums.CUSTOMIZATION_PART.RIGHT_LEG:
			mLeftLegSelected.SetActive(true);
			break;
		case GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH:
			mLeftThighSelected.SetActive(true);
			break;
		case GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM:
			mLeftUpperArmSelected.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// Instantiates the part's UI prefab and parents it under the button's Object node.
	/// </summary>
	private void PutPartOnPanel2(GameEnums.ELEMENTS aElement, GameEnums.CUSTOMIZATION_PART aPartID, Transform aUISlot)
	{
		GameObject CustomizationUIPart = InstanciatePart(aElement, aPartID);
		
		CustomizationUIPart.transform.SetParentKeepLocalInfo(aUISlot);
	}

	/// <summary>
	/// aUISlotId defaults to COUNT, which means the preview goes in aPartId's own slot. The slot is
	/// emptied before the new preview is parented, but the old children are only destroyed at frame
	/// end.
	/// </summary>
	private void DoOnePart(GameEnums.ELEMENTS aElement, GameEnums.CUSTOMIZATION_PART aPartId, GameEnums.CUSTOMIZATION_PART aUISlotId = GameEnums.CUSTOMIZATION_PART.COUNT)
	{
		if (aUISlotId == GameEnums.CUSTOMIZATION_PART.COUNT)
			aUISlotId = aPartId;
		
		RemoveAllChild (GetUISlotFromPartId(aUISlotId));
		GameObject CustomizationUIPart = InstanciatePart (aElement, aPartId);
		CustomizationUIPart.transform.SetParentKeepLocalInfo( GetUISlotFromPartId(aUISlotId).transform );
	}

	/// <summary>
	/// Sets the layer on root and, recursively, on every descendant.
	/// </summary>
	private void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach(Transform child in root)
			MoveToLayer(child, layer);
	}

	/// <summary>
	/// Loads the prefab named by GetPartName from Prefabs/CustomizbleParts_UI through RData and
	/// instantiates it. It then moves the whole copy to the UI layer and sets every HeroColorable
	/// in it to the current hero's color.
	/// </summary>
	private GameObject InstanciatePart(GameEnums.ELEMENTS aElement, GameEnums.CUSTOMIZATION_PART aPartId)
	{
		RData reference = new RData(
			"Prefabs/CustomizbleParts_UI",
			GetPartName(aElement, aPartId),
			typeof(GameObject)
		);

		GameObject lPartObject = UnityEngine.Object.Instantiate (reference.target) as GameObject;
		// Hack to make widgets render for real
		MoveToLayer(lPartObject.transform, LayerMask.NameToLayer("UI"));
		
		HeroColorable[] colorables = lPartObject.GetComponentsInChildren<HeroColorable>();
		
		foreach (HeroColorable c in colorables)
		{
			if (c != null)
				c.m_WantedColor = PlayerProfileManager.Instance.GetCurrentHero();
		}
		
		return lPartObject;
	}

	/// <summary>
	/// Empties all eight slot previews and refreshes the current track. It then reports how many
	/// parts differ from the hero's own element, switches to the screen stored in
	/// m_UIToShowInHeroSelector, and clears that field, so that field must be set again before the
	/// next return.
	/// </summary>
	public void OnBackClick()
	{
		RemoveAllChild (GetUISlotFromPartId (GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM));
		RemoveAllChild (GetUISlotFromPartId (GameEnums.CUSTOMIZATION_PART.LEFT_LEG));
		RemoveAllChild (GetUISlotFromPartId (GameEnums.CUSTOMIZATION_PART.LEFT_THIGH));
		RemoveAllChild (GetUISlotFromPartId (GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM));

		RemoveAllChild (GetUISlotFromPartId (GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM));
		RemoveAllChild (GetUISlotFromPartId (GameEnums.CUSTOMIZATION_PART.RIGHT_LEG));
		RemoveAllChild (GetUISlotFromPartId (GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH));
		RemoveAllChild (GetUISlotFromPartId (GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM));
		DisplayProperInventoryTrack();

		AnalycticManager.Instance.SendCustomizationEvent (GetNbCustomizationPartNotOriginal ());

		ScreenManager.Instance.ShowScreen (ApplicationManager.Instance.m_UIToShowInHeroSelector);
		LegoScreenManager.Instance.HideScreen(ERDataUtil.ToRData(GameEnums.SCREEN.CUSTOMIZATION));

		ApplicationManager.Instance.m_UIToShowInHeroSelector = null;
	}

	/// <summary>
	/// Counts the slots whose equipped element id differs from the hero's own element id, so the
	/// result ranges from 0 to 8. Example: a hero whose element id is 2, with two slots holding
	/// other ids, returns 2.
	/// </summary>
	private int GetNbCustomizationPartNotOriginal()
	{
		GameEnums.ELEMENTS lHeroElement = PlayerProfileManager.Instance.GetHeroElement (PlayerProfileManager.Instance.GetCurrentHero ());
		int lHeroElementId = (int)lHeroElement ;
		int ret = 0;

		ret += (lHeroElementId == PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM))? 0 : 1;
		ret += (lHeroElementId == PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, GameEnums.CUSTOMIZATION_PART.LEFT_LEG))	? 0 : 1;
		ret += (lHeroElementId == PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, GameEnums.CUSTOMIZATION_PART.LEFT_THIGH))	 	? 0 : 1;
		ret += (lHeroElementId == PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM))	? 0 : 1;
		ret += (lHeroElementId == PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM)) ? 0 : 1;
		ret += (lHeroElementId == PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, GameEnums.CUSTOMIZATION_PART.RIGHT_LEG)) 	? 0 : 1;
		ret += (lHeroElementId == PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH))	? 0 : 1;
		ret += (lHeroElementId == PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM)) ? 0 : 1;

		return ret;
	}

	/// <summary>
	/// Redraws the current slot's preview from the element now stored in the profile; the piece
	/// handlers call it after EquipPart, so it reads the new value.
	/// </summary>
	private void UpdateIcon()
	{
		GameEnums.CUSTOMIZATION_PART lPartId = m_CurrentSelectedPart;
		GameEnums.ELEMENTS lHeroElement = PlayerProfileManager.Instance.GetHeroElement (PlayerProfileManager.Instance.GetCurrentHero ());
		int lItemId = PlayerProfileManager.Instance.GetEquippedPart (lHeroElement, m_CurrentSelectedPart);

		DoOnePart((GameEnums.ELEMENTS)lItemId, m_CurrentSelectedPart, lPartId);
	}
		

	/// <summary>
	/// Each piece handler follows the same order: save the choice, update the 3D hero with the
	/// smoke effect, move the inventory highlight, then redraw the slot preview.
	/// </summary>
	public void OnEarthPieceClick()
	{
		PlayerProfileManager.Instance.EquipPart (m_CurrentSelectedPart, GameEnums.ELEMENTS.EARTH);
		m_CustomizationHandler.UpdateCustomizationPart (m_CurrentSelectedPart, m_SmokePoof);
		UnselectBottomPart ();
		EnableSelectPartBottom (GameEnums.ELEMENTS.EARTH);
		
		UpdateIcon();
	}

	/// <summary>
	/// Converts an element to its button by subtracting the non-unlockable elements before it.
	/// Example: an element value of 2 with element 1 not unlockable gives lButtonId 1, which is
	/// child "2".
	/// </summary>
	private void EnableSelectPartBottom(GameEnums.ELEMENTS aTarget)
	{
		int lButtonId = (int)aTarget;
        GameObject lInventoryTrack = m_InventoryTrackList[mNbPartAvailableOnCurrentSlot - 1];

		/// Need to take into acount that they are limited content, so the list will get shifted
		/// Use the size of partavailabilities to know how many to shift 
		int l_NbNotUnlockable = 0;
		List<PartAvailabilityInfo> lPartAvailability = PlayerProfileManager.Instance.GetPartAvailabilityInfo (PlayerProfileManager.Instance.GetCurrentHero (), m_CurrentSelectedPart);
		for (int i = 0; i < lButtonId; ++i)
		{
			if(!lPartAvailability[i].mIsUnlockable)
				l_NbNotUnlockable++;
		}
		lButtonId -= l_NbNotUnlockable;

        Transform lButtonTransform = lInventoryTrack.transform.FindChildRecursively( (lButtonId+1).ToString());

		Transform lSelectedTransform = lButtonTransform.Find("Selected");
		Transform lDailyTransform = lButtonTransform.Find("Daily");

        //1.0 chnage from new to not seen for sure
        lDailyTransform.gameObject.SetActive(false); 


		lSelectedTransform.gameObject.SetActive(true);
	}
	
	public void OnFirePieceClick()
	{
		PlayerProfileManager.Instance.EquipPart (m_CurrentSelectedPart, GameEnums.ELEMENTS.FIRE);
		m_CustomizationHandler.UpdateCustomizationPart (m_CurrentSelectedPart, m_SmokePoof);

		UnselectBottomPart();
		EnableSelectPartBottom(GameEnums.ELEMENTS.FIRE);

		UpdateIcon();
	}

	public void OnStonePieceClick()
	{
		PlayerProfileManager.Instance.EquipPart (m_CurrentSelectedPart, GameEnums.ELEMENTS.STONE);
		m_CustomizationHandler.UpdateCustomizationPart (m_CurrentSelectedPart, m_SmokePoof);

		UnselectBottomPart();
		EnableSelectPartBottom(GameEnums.ELEMENTS.STONE);

		UpdateIcon();
	}

	public void OnWaterPieceClick()
	{
		PlayerProfileManager.Instance.EquipPart (m_CurrentSelectedPart, GameEnums.ELEMENTS.WATER);
		m_CustomizationHandler.UpdateCustomizationPart (m_CurrentSelectedPart, m_SmokePoof);

		UnselectBottomPart();
		EnableSelectPartBottom(GameEnums.ELEMENTS.WATER);

		UpdateIcon();
	}

	public void OnIcePieceClick()
	{
		PlayerProfileManager.Instance.EquipPart (m_CurrentSelectedPart, GameEnums.ELEMENTS.ICE);
		m_CustomizationHandler.UpdateCustomizationPart (m_CurrentSelectedPart, m_SmokePoof);

		UnselectBottomPart();
		EnableSelectPartBottom(GameEnums.ELEMENTS.ICE);

		UpdateIcon();
	}

	public void OnJunglePieceClick()
	{
		PlayerProfileManager.Instance.EquipPart (m_CurrentSelectedPart, GameEnums.ELEMENTS.JUNGLE);
		m_CustomizationHandler.UpdateCustomizationPart (m_CurrentSelectedPart, m_SmokePoof);

		UnselectBottomPart();
		EnableSelectPartBottom(GameEnums.ELEMENTS.JUNGLE);

		UpdateIcon();
	}

	/// <summary>
	/// Stores the slot and rebuilds the panel; UpdatePanel checks m_LastSelectedPart to decide
	/// whether this click opens or closes the inventory.
	/// </summary>
	private void OnUISlotClick(GameEnums.CUSTOMIZATION_PART aPart)
	{
		m_CurrentSelectedPart = aPart;
		UpdatePanel();
	}

	/// <summary>
	/// Mirrored: this left-side button selects the RIGHT part, matching the LEFT-to-mRight* mapping
	/// in GetUISlotFromPartId.
	/// </summary>
	public void OnLeftUpperArmClick()
	{
		OnUISlotClick(GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM);
	}

	public void OnLeftForeArmClick()
	{
		OnUISlotClick(GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM);
	}

	public void OnLeftThighClick()
	{
		OnUISlotClick(GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH);
	}

	public void OnLeftLegClick()
	{
		OnUISlotClick(GameEnums.CUSTOMIZATION_PART.RIGHT_LEG);
	}

	public void OnRightUpperArmClick()
	{
		OnUISlotClick(GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM);
	}

	public void OnRightForeArmClick()
	{
		OnUISlotClick(GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM);
	}

	public void OnRightThighClick()
	{
		OnUISlotClick(GameEnums.CUSTOMIZATION_PART.LEFT_THIGH);
	}

	public void OnRightLegClick()
	{
		OnUISlotClick(GameEnums.CUSTOMIZATION_PART.LEFT_LEG);
	}

	/// <summary>
	/// Mirrored lookup from a part ID to its preview object; any unmatched value, COUNT included,
	/// returns mLeftForeArm.
	/// </summary>
	private GameObject GetUISlotFromPartId(GameEnums.CUSTOMIZATION_PART aPartId)
	{
		switch(aPartId)
		{
			case GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM:		return mRightForeArm;
			case GameEnums.CUSTOMIZATION_PART.LEFT_LEG: 			return mRightLeg;
			case GameEnums.CUSTOMIZATION_PART.LEFT_THIGH:		return mRightThigh;
			case GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM:	return mRightUpperArm;
			case GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM: 	return mLeftForeArm;
			case GameEnums.CUSTOMIZATION_PART.RIGHT_LEG: 		return mLeftLeg;
			case GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH: 		return mLeftThigh;
			case GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM: 	return mLeftUpperArm;
		}

		return mLeftForeArm;
	}

	/// <summary>
	/// For each of the eight slots, finds the Daily badge under the slot's parent and shows it only
	/// while that hero slot has unseen parts.
	/// </summary>
	private void UpdateUnseenPartsIcons()
	{
		var lHeroId = PlayerProfileManager.Instance.GetCurrentHero ();
		List<GameEnums.CUSTOMIZATION_PART> lParts = new List<GameEnums.CUSTOMIZATION_PART> () 
		{
			GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM,
			GameEnums.CUSTOMIZATION_PART.LEFT_LEG,
			GameEnums.CUSTOMIZATION_PART.LEFT_THIGH,
			GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM,

			GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM,
			GameEnums.CUSTOMIZATION_PART.RIGHT_LEG,
			GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH,
			GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM
		};

		for (int i = 0; i < lParts.Count; ++i)
		{
			var lNewIconGo = GetUISlotFromPartId (lParts [i]).transform.parent.Find ("Daily").gameObject;
            Vector3 pos = lNewIconGo.transform.localPosition;
            pos.z = -200;
            lNewIconGo.transform.localPosition = pos;
			lNewIconGo.SetActive(PlayerProfileManager.Instance.HasUnseenPartsForHeroSlot (lHeroId, lParts [i]));
		}
	}
}
