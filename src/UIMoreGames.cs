/*
 * Hides this button on first login, after it has been clicked before, or when the server time
 * reads -1.
 */
using UnityEngine;

public class UIMoreGames : Singleton<UIMoreGames> {

    public void Notify() {
	    if(!GameData.IsFirstLogin){
            if (GameData.IsMoreGamesClicked || Platform.GetServerTime() == -1) {
                NGUITools.SetActive (gameObject, false);
            }
		} else {
            NGUITools.SetActive (gameObject, false);
		}
    }

}
