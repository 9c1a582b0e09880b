/*
 * Drives one shop entry's UI from upgrade levels, a store product, or a plain price list.
 * ConfigValues picks the branch. With upgradeLevels it shows the next level's description and
 * price, lights one icon per reached level, and marks the item complete once every level is
 * reached. Otherwise it shows productKit.formattedPrice, or else the priceList entry for level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MarketItem : MonoBehaviour {

	public StoreKitProduct productKit;

	/// <summary>
	/// The description list.
	/// </summary>
	public List<string> descriptionList;

	/// <summary>
	/// The price list.
	/// </summary>
	public List<float>  priceList;

	/// <summary>
	/// The value list.
	/// </summary>
	public List<int>    valueList;

	/// <summary>
	/// Clamps level + 1 into 0..upgradeLevels.Length - 1 but indexes priceList, so priceList needs
	/// at least as many entries as upgradeLevels. With 3 levels and level 2 it returns
	/// priceList[2]; with no upgrade levels, lev ends at 0.
	/// </summary>
	public float priceNext {
		get{
			int lev = level + 1;
			if( lev > upgradeLevels.Length - 1 ) lev = upgradeLevels.Length - 1;
			if( lev < 0 ) lev = 0;
			return priceList[lev];
		}
	}

	/// <summary>
	/// Unlike priceNext, price, description and value index their lists with level unclamped, so
	/// level must be a valid index into each list.
	/// </summary>
	public float price {
		get{
			return priceList[level];
		}
	}

	public string description {
		get{
			return descriptionList[level];
		}
	}

	public int value {
		get{
			return valueList[level];
		}
	}

	private bool _complete;
	public bool complete {
		get{
			return _complete;
		}
		set{
			_complete = value;
		}
	}

	private int _level;
	public  int level{
		get{
			return _level;
		}
		set{
			_level = value;
		}
	}
		
	public GameObject readyIcon;
	public Text titleLabel;
	public Text descriptionLabel;
	public Text priceLabel;
	public Text buttonLabel;
	public Text messageConnection;
	public GameObject connectionLabel;
	public GameObject iconPrices;
	
	public Button button;
	public GameObject[] upgradeLevels;

	public UnityEngine.UI.Button.ButtonClickedEvent clickEvent;

	public void SetActivePrices( bool status = true ){
		iconPrices.SetActive ( status );
	}

	/// <summary>
	/// Configs the values.
	/// </summary>
	public void ConfigValues ( ){
		
		this.button.gameObject.SetActive ( ! complete );
		if( readyIcon != null ){
			readyIcon.SetActive ( complete );
			iconPrices.SetActive (  ! complete );
		}
		
		// Replaces the button's whole click event with clickEvent, dropping any listeners it
		// already had.
		button.onClick = clickEvent;
		
		// Set Upgrade levels
		if( upgradeLevels.Length > 0 ){
			// Forces the price icons on, overriding the complete-based setting above. They are
			// hidden again below only when all levels are reached and readyIcon exists.
			iconPrices.SetActive ( true );
			
			//Validate
			int lev = _level + 1;
			if( lev > upgradeLevels.Length - 1 ) lev = upgradeLevels.Length - 1;
			if( lev < 0 ) lev = 0;

			descriptionLabel.text  = descriptionList [ lev ];
			priceLabel.text = priceList [ lev ].ToString();

			
			//Icone por nivel
			int completeUpgradeLevels = 0;
			
			// Each upgrade level object needs children named Icon and Text. For example, with 3
			// levels and _level 1, icons 0 and 1 light up and their text is cleared, icon 2 stays
			// off, and the labels show entry 2.
			for ( int i = 0; i < upgradeLevels.Length; i ++ ){
				GameObject upgradeLevel = upgradeLevels[i];
				GameObject icon = upgradeLevel.transform.FindChild ( "Icon" ).gameObject;
				Text   	   levelText= upgradeLevel.transform.FindChild ( "Text" ).GetComponent<Text>();
				if( i <= _level ){
					icon.SetActive ( true );
					levelText.text = string.Empty;
					completeUpgradeLevels ++;
				}else{
					icon.SetActive ( false );
				}
			}

			// Reached when _level is at least the last index; complete then stays true, because
			// nothing in this method resets it.
			if( completeUpgradeLevels == upgradeLevels.Length ) {
				complete = true;
				this.button.gameObject.SetActive ( ! complete);
				if( readyIcon != null ){
					readyIcon.SetActive ( complete );
					iconPrices.SetActive (  ! complete );
				}
			}
			
		//Not upgradeble	
		}else if( productKit != null){
			//Set price
			priceLabel.text = productKit.formattedPrice;
			Debug.Log ( "ConfigValues() (productKit) ? " + productKit.productIdentifier );

		//set From Upgradie list
		}else{
			priceLabel.text = price.ToString ();
			
		}
		
	}

	public void ShowDescription ( ){
		descriptionLabel.text = description;
	}

	public void ShowDescription ( string text ){
		descriptionLabel.text = text;
	}
}
