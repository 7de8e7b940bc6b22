/*
 * Shop entry that shows one product and reports its id through onClick. Init disables the collider
 * on every platform except iPhone, which stops clicks everywhere else.
 */
using UnityEngine;
using System;

public class ShopItem : MonoBehaviour
{
	public string productId;
	public UISprite icon;
	public UILabel itemName_txt;
	public UILabel price_txt;
	public UILabel itemDes_txt;
	public Action<string> onClick;

	public void Init(string id, string iconName, string itemName, string price, string itemDes)
	{
		productId = id; 
		icon.spriteName = iconName;
		itemName_txt.text = itemName;
		price_txt.text = price;
		itemDes_txt.text = itemDes;

		if(Application.platform != RuntimePlatform.IPhonePlayer){
			GetComponent<Collider>().enabled = false;
		}
	}

	void OnClick()
	{
		if(onClick != null){
			onClick(productId);
		}
	}
}
