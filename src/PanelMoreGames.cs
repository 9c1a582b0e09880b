/*
 * Hides or shows the panel and opens store pages: a short code is matched to a fixed store
 * address, which is logged and then handed to the platform to open. Show and GoURL share no state
 * and can be called in any order.
 */
using UnityEngine;

public class PanelMoreGames : MonoBehaviour 
{
	public PanelMoreGames()
	{
	}
	
	public void Show( bool status )
	{
		// False deactivates the whole GameObject, so the panel's children are hidden with it.
		gameObject.SetActive(status);
	}
	
	public void GoURL( string urlCode )
	{
		string urlString = string.Empty;
		// Codes are matched exactly and case-sensitively, so "msk" matches no case.
		switch( urlCode )
		{
		case "MSK":
			urlString = "https://store.example/developer/id100000000";
			break;
		case "PIXIES":
			urlString = "https://store.example/app/game01/id100000001";
			break;
		case "SLAPPY":
			urlString = "https://store.example/app/game02/id100000002";
			break;
		case "ICE":
			urlString = "https://store.example/app/game03/id100000003";
			break;
		case "ZOMBIE":
			urlString = "https://store.example/app/game04/id100000004";
			break;
		case "TOYSTORE1":
			urlString = "https://store.example/app/game05/id100000005";
			break;
		case "BABYTAP":
			urlString = "https://store.example/app/game06/id100000006";
			break;
		case "TOYSTORE2":
			urlString = "https://store.example/app/game07/id100000007";
			break;
        case "GUESSWHO":
			urlString = "https://store.example/app/game08/id100000008";
			break;
        case "PARENTPANIC":
			urlString = "https://store.example/app/game09/id100000009";
			break;
		case "FLYSMACKER":
			urlString = "https://store.example/app/game10/id100000010";
			break;
		case "SUDOKU":
			urlString = "https://store.example/app/game11/id100000011";
			break;
		case "PARKRANGER":
			urlString = "https://store.example/app/game12/id100000012";
			break;
            
		}
		
		// An unmatched or null code leaves urlString empty, and that empty string is still logged
		// and passed to OpenURL.
		Debug.Log( urlString );
		
		Application.OpenURL( urlString );
	}
}
