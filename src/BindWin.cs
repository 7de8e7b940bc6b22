/*
 * Lets the player bind an email or phone number to the account, using a password; the fields are
 * prefilled from the current user. The bind button validates the input and calls the cloud
 * service. Success updates the user and destroys the window, and failure shows an Alert.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;

public class BindWin : MonoBehaviour
{
	public UIInput email;
	public UIInput phone;
	public UIInput pwd;
	public GameObject btn;
	public GameObject btn_close;
	public UILabel info_txt;
	public UILabel title_txt;

	void OnEnable()
	{
		info_txt.text = Localization.Get("bind-tip");
		email.value = GameData.user.email;
		phone.value = GameData.user.phone;
		UIEventListener.Get(btn).onClick += onClick;
		UIEventListener.Get(btn_close).onClick += onClick;
	}

	void OnDisable()
	{
		UIEventListener.Get(btn).onClick -= onClick;
		UIEventListener.Get(btn_close).onClick -= onClick;
	}

	void onClick(GameObject go)
	{
		if(go == btn){
			// Blocks only when the phone is empty and the email is badly formed, so a filled-in
			// phone lets an invalid email through.
			if(phone.value == string.Empty && !IsEmail(email.value)){
				info_txt.text = Localization.Get("email-error");
				Warning();
				return;
			}
			DoBind();
		}

		if(go == btn_close){
			Destroy(this.gameObject);
		}
	}
	
	void DoBind()
	{
		// An empty password returns silently, with no message.
		if(pwd.value.Length == 0){
			return;
		}

		// An invalid email is cleared so that only the phone number is sent.
		if(!IsEmail(email.value)){
			email.value = string.Empty;
		}

		CloudNet.BindAccount(email.value,phone.value,pwd.value,s=>{
			GameData.UpdateUser(s);
			Destroy(this.gameObject);
		}, e=>{
			Alert.Init(e);
		});
	}

	bool IsEmail(string input)
	{
		string pattern = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
		return IsMatch(pattern,input);
	}

	bool IsMatch(string pattern,string input)
	{
		// Null or empty input counts as no match.
		if(input == null || input == string.Empty) {
			return false;
		}
		Regex rx = new Regex(pattern);
		return rx.IsMatch(input);
	}

	bool IsNumeric(string input)
	{
		try{
			Convert.ToInt32(input);
			return true;
		}catch{
			return false;
		}
	}

	void Warning()
	{
		Utils.Bob(info_txt.gameObject);
	}
}
