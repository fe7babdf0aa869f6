/*
 * Holds one store product: per-platform store ids, display data, purchase state, reward and price.
 * The typed constructors chain down to the twelve-argument one. That one fills every field and
 * gives OnModelChange an empty handler. The string constructor parses text values and leaves the
 * OSX id and save percent unset. Setting Purchased is the only change that raises OnModelChange.
 * GetStringData writes fields in the same order that the string constructor reads them.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;

namespace ru.galnenex.narde
{
	/// <summary>
	/// Модель буста, статуса приобретения и цены.
	/// </summary>
	public class ItemModel
	{
		public enum ShopTypes{local, global}
		public enum PurchaseTypes{coins, booster, board, other}
		
		/// <summary>
		/// Raised only from the Purchased setter, with a single argument, "purchased".
		/// </summary>
		public NardiController.DChanged OnModelChange;
		
		private string itemId_Android;
		private string itemId_iOS;
		private string itemId_OSX;
		private string itemId_WP8;
		private string itemName;
		private ProductType itemType;
		private ShopTypes shopType;
		private int savePercent;
		private bool purchased;
		private int reward;
		private float cost;
		private PurchaseTypes purchaseType;
		
		/// <summary>
		/// The one id is used for all four platforms.
		/// </summary>
		public ItemModel(string id, string name, ProductType item_type, ShopTypes shop_type, bool purchased, int reward, int save, float cost, PurchaseTypes purchase_type)
			:this(id, id, id, name, item_type, shop_type, purchased, reward, save, cost, purchase_type)
		{
			
		}
		
		/// <summary>
		/// The iOS id is reused as the OSX id.
		/// </summary>
		public ItemModel(string id_andr, string id_ios, string id_wp8, string name, ProductType item_type, ShopTypes shop_type, bool purchased, int reward, int save, float cost, PurchaseTypes purchase_type)
			:this(id_andr, id_ios, id_ios, id_wp8, name, item_type, shop_type, purchased, reward, save, cost, purchase_type)
		{
			
		}
		
		public ItemModel(string id_andr, string id_ios, string id_osx, string id_wp8, string name, ProductType item_type, ShopTypes shop_type, bool purchased, int reward, int save, float cost, PurchaseTypes purchase_type)
		{
			itemId_Android = id_andr;
			itemId_iOS = id_ios;
			itemId_OSX = id_osx;
			itemId_WP8 = id_wp8;
			
			itemName = name;
			itemType = item_type;
			shopType = shop_type;
			this.purchased = purchased;
			this.reward = reward;
			savePercent = save;
			this.cost = cost;
			purchaseType = purchase_type;
			
			// This empty handler keeps the Purchased setter from invoking a null delegate when
			// nothing has subscribed.
			OnModelChange += delegate(object[] args) {};
		}
		
		/// <summary>
		/// Конструктор модели из xml строки.
		/// </summary>
		public ItemModel(string id_andr, string id_ios, string id_wp8, string name, string item_type, string shop_type, string purchased, string reward, string cost, string purchase_type)
		{
			// Here itemId_OSX stays null and savePercent stays 0.
			itemId_Android = id_andr;
			itemId_iOS = id_ios;
			itemId_WP8 = id_wp8;
			itemName = name;
			// Lowercasing makes "NonConsumable" match. Any other value leaves itemType at its
			// default.
			switch(item_type.ToLower())
			{
				case "consumable":itemType = ProductType.Consumable; break;
				case "nonconsumable":itemType = ProductType.NonConsumable; break;
			}
			
			// This match is case-sensitive, unlike item_type. Anything else leaves the default,
			// local.
			switch(shop_type)
			{
				case "local":shopType = ShopTypes.local; break;
				case "global":shopType = ShopTypes.global; break;
			}
			
			// Boolean.Parse accepts "True" or "true" and throws FormatException otherwise.
			// float.Parse reads cost with the current culture's decimal separator.
			this.purchased = Boolean.Parse(purchased);
			this.reward = Int32.Parse(reward);
			this.cost = float.Parse(cost);
			// An unmatched value leaves the default, coins.
			switch(purchase_type)
			{
				case "coins":purchaseType = PurchaseTypes.coins; break;
				case "booster":purchaseType = PurchaseTypes.booster; break;
				case "board":purchaseType = PurchaseTypes.board; break;
				case "other":purchaseType = PurchaseTypes.other; break;
				
			}
			
			OnModelChange += delegate(object[] args) {};
		}
		
		/// <summary>
		/// Returns the Android id.
		/// </summary>
		public string ItemId {get{return ItemId_Android;}}
		public string ItemId_Android {get{return itemId_Android;}}
		public string ItemId_iOS {get{return itemId_iOS;}}
		public string ItemId_OSX {get{return itemId_OSX;}}
		public string ItemId_WP8 {get{return itemId_WP8;}}
		public string ItemName {
			get{return itemName;} 
			set{itemName = value;}
		}
		public ProductType ItemType{
			get{return itemType;}
			set{itemType = value;}
		}
		public ShopTypes ShopType{
			get{return shopType;}
			set{shopType = value;}
		
		}
		public int SavePercent{
			get{return savePercent;}
			set{savePercent = value;}
		
		}
		public bool Purchased{
			get{return purchased;}
			// The event fires even when the value is unchanged.
			set{purchased = value; OnModelChange(new object[]{"purchased"});}
		}
		public int Reward{
			get{return reward;}
			set{reward = value;}
		
		}
		public float Cost{
			get{return cost;}
			set{cost = value;}
		
		}
		public PurchaseTypes PurchaseType{
			get{return purchaseType;}
			set{purchaseType = value;}
		
		}
		
		public override string ToString ()
		{
			return string.Format ("[Item: ItemID ={0}, ItemName ={1}, ItemType ={2}, ShopType ={3}, Purchased ={4}, Reward ={5}, Cost ={6}, PurchaseType ={7}]", ItemId, itemName, itemType, shopType, purchased, reward, cost, purchaseType);
		}
		
		
		/// <summary>
		/// The field order matches the string constructor's parameters. itemType prints as
		/// "Consumable", which that constructor lowercases back to a match. The OSX id and
		/// savePercent are left out.
		/// </summary>
		public string GetStringData()
		{
			return "["+itemId_Android+","+itemId_iOS+","+itemId_WP8+","+itemName+","+itemType+","+shopType+","+purchased+","+reward+","+cost+","+purchaseType+"]";
		}
		
		
	}
	

}
