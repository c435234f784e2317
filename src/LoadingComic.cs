/*
 * Screen type with an empty constructor and an empty click handler.
 */
using UnityEngine;
using FrimaEngine;

public class LoadingComic : UIScreen {

	public LoadingComic()
    {
    }

	public void Button_OnClick()
	{
	}
}
