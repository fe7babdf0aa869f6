/*
 * Three receipt shapes. The first has a store name, a transaction id and a payload string, the
 * second has fields of a Google payload, and the third has only an order id.
 */
using System.ComponentModel;
using UnityEngine;

public class AppStoreReceiptModel
{
	public AppStoreReceiptModel()
	{
	}

	/// <summary>
	/// DefaultValue does not assign anything, so an unset string stays null.
	/// </summary>
	[DefaultValue("")]
	public string Store
	{
		get;
		set;
	}

	[DefaultValue("")]
	public string TransactionID
	{
		get;
		set;
	}

	[DefaultValue("")]
	public string Payload
	{
		get;
		set;
	}
}

public class GoogleReceiptPayloadJsonModel
{
	public GoogleReceiptPayloadJsonModel()
	{
	}

	[DefaultValue("")]
	public string orderId
	{
		get;
		set;
	}

	[DefaultValue("")]
	public string packageName
	{
		get;
		set;
	}

	[DefaultValue("")]
	public string productId
	{
		get;
		set;
	}

	[DefaultValue(0)]
	public int purchaseTime
	{
		get;
		set;
	}

	[DefaultValue(0)]
	public int purchaseState
	{
		get;
		set;
	}

	[DefaultValue("")]
	public string purchaseToken
	{
		get;
		set;
	}
}

public class StoreReceiptModel
{
	public StoreReceiptModel()
	{
	}

	[DefaultValue("")]
	public string orderId
	{
		get;
		set;
	}
}
