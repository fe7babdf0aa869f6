/*
 * Loads the scene named "shop" when its button is clicked.
 */
using UnityEngine;

public class MenuTempView : MonoBehaviour {

	
	void Start () 
	{
		
	}

	
	void Update () 
	{
	
	}
	
	public void ShopBtnClick()
	{
		
		Application.LoadLevel("shop");
	}
}
