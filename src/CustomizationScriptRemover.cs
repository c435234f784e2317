using UnityEngine;
using FrimaEngine;

public class PieceInfo
{
	public GameObject mPiece;              // The head / body / members.
	public Vector3 mPosition;               // The position of the piece [Not needed]
	public float mWaitTime;                    // How long to wait for /before doing the explode
	public GameEnums.CUSTOMIZATION_PART mPart;  // The head / body / members //[Not needed]
	public GameEnums.ELEMENTS mElement;     // The element of the color part (if any) //[Not needed]
}



public class CustomizationScriptRemover : MonoBehaviour 
{
	void Start ()
	{
		// On the customization and hero selector screens, gameplay components are stripped so the
		// model can be posed; otherwise nothing is removed.
		if (ScreenManager.Instance.ContainsScreen (GameEnums.SCREEN.CUSTOMIZATION.ToRData ()) || ScreenManager.Instance.ContainsScreen (GameEnums.SCREEN.HERO_SELECTOR.ToRData ()))
		{
			// We are on the customization screen. dispose of these scripts, they mess up the posing.
			Destroy (GetComponent<PlayerController> ());
			Destroy (GetComponent<BulletTimeController> ());
			Destroy (GetComponent<CapsuleCollider> ());
			Destroy (GetComponent<Rigidbody> ());
			Destroy (GetComponent<ToaFXHandler> ());
			// Removing this component too makes the check run only once per object.
			Destroy (this);
		}
	}
}
