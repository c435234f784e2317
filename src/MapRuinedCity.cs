/*
 * Screen type that adds nothing to its base screen class.
 */
using UnityEngine;
using FrimaEngine;

public class MapRuinedCity : UIScreen {

}
