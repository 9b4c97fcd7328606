/*
 * Runs the account settings panel. With no stored email it offers a choice between creating a new
 * account and linking an existing one; with a stored email it shows the linked address, two
 * per-platform balances and a web link. Awake, OnEnable and Cancel all rebuild the view through
 * Init. While the form is shown, LateUpdate validates the fields every frame and enables OK only
 * for valid input. CreateAccount sends the fields to the server and, on success, either refreshes
 * into the linked view or returns to the login screen.
 */
using System;
using UnityEngine;

public class SettingsAccountScript : OSD
{
	public GameObject accountElement;
	public GameObject accountSelection;
	
	public UILabel createNewBtnLabel;
	public UILabel createNewDescription;
	public UILabel useExistingBtnLabel;
	public UILabel useExistingDescription;
	
	public GameObject emailInputElement;
	public GameObject pwdInputElement;
	public GameObject pwd2InputElement;
	public UILabel currentEmailLabel;
	
	public UILabel accountDescription;
	public UIButton createAccountBtn;
	public UILabel createAccountLabel;
	public UIButton cancelButton;
	public UILabel cancelLabel;
	public UIButton gotoAccountBtn;
	public UILabel gotoAccountLabel;
	public UILabel manageAccount;
	
	public UILabel emailDescrLabel;
	public UILabel emailInfoLabel;
	public UILabel pwd1DescrLabel;
	public UILabel pwd1InfoLabel;
	public UILabel pwd2DescrLabel;
	public UILabel pwd2InfoLabel;
	public UIInput emailInput;
	public UIInput pwdInput;
	public UIInput pwd2Input;
	
	public GameObject moonstoneElement;
	public UILabel moonstoneHeader;
	public UILabel moonstoneDescription;
	public UILabel webMoonstones;
	public UILabel webMoonstonesValue;
	public UILabel andMoonstones;
	public UILabel andMoonstonesValue;
	public UILabel availableHeader;
	public UILabel availabelLink;
	
	public UILabel errorInfo;
	/// <summary>
	/// Seconds an error message stays visible. LateUpdate counts it down and clears errorInfo once
	/// it reaches zero, and a failed request sets it back to 5.
	/// </summary>
	float errorInfoTimer = 5f;
	
	/// <summary>
	/// Selects between creating an account, which needs two matching passwords, and linking an
	/// existing one, which needs one password and sends the overwrite flag.
	/// </summary>
	bool createNewAccount = true;
	
	private void Awake()
	{
		Init();
	}
	
	private void OnEnable()
	{
		Init();
	}

	private void Init()
	{
		createNewBtnLabel.text = Language.Get("%%BTN_CREATE_ACCOUNT");
		useExistingBtnLabel.text = Language.Get("%%BTN_USE_EXISTING");
		createNewDescription.text = Language.Get("%%DESC_NEW_ACCOUNT");
		useExistingDescription.text = Language.Get("%%DESC_EXISTING_ACCOUNT");
		
		emailDescrLabel.text = Language.Get("%%TITLE_EMAIL_ADDR");
		pwd1DescrLabel.text = Language.Get("%%TITLE_PASSWORD");
		pwd2DescrLabel.text = Language.Get("%%TITLE_PASSWORD_AGAIN");
		
		createAccountLabel.text = Language.Get("%%BTN_OK");
		cancelLabel.text = Language.Get("%%BTN_CANCEL");
		gotoAccountLabel.text = Language.Get("%%SETTINGS_ACCOUNT_LINK");
		manageAccount.text = Language.Get("%%DESC_MANAGE_ACCOUNT");
		
		moonstoneHeader.text = Language.Get("%%SETTINGS_MOONSTONE_HEADER");
		moonstoneDescription.text = Language.Get("%%SETTINGS_MOONSTONE_DESCRIPTION");
		webMoonstones.text = Language.Get("%%SETTINGS_MOONSTONE_WEB");
		andMoonstones.text = Language.Get("%%SETTINGS_MOONSTONE_ANDROID");
		
		webMoonstonesValue.text = GameEngine.Instance().PlayerDetails().moonstoneWeb + "";
		andMoonstonesValue.text = GameEngine.Instance().PlayerDetails().moonstoneAndroid + "";
		moonstoneElement.SetActive(false);
		
		availableHeader.text = "";
		availabelLink.text = "";
		
		errorInfo.text = "";
		
		// An empty stored address means no account is linked yet, so the create or link choice is
		// shown.
		if (GameEngine.Instance().emailAddr == "")
		{
			SwitchView(false);
		}
		else
		{
			// SwitchView hides the email label and the account button, so they must be turned back
			// on after it, as the lines below do.
			SwitchView(true);
			emailDescrLabel.text = Language.Get("%%TITLE_CURRENT_IXMETRO_ACCOUNT");
			currentEmailLabel.gameObject.SetActive(true);
			currentEmailLabel.text = GameEngine.Instance().emailAddr;
			emailInputElement.SetActive(false);
			pwd2InputElement.SetActive(false);
			pwdInputElement.SetActive(false);
			createAccountBtn.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(false);
			gotoAccountBtn.gameObject.SetActive(true);
			accountDescription.text = "";
			
			moonstoneElement.SetActive(true);
			// The link label holds the URL itself, which LinkPressed opens; outside this branch
			// the label is empty.
			availabelLink.text = Language.Get("%%LINK_WARCASTER_HOMEPAGE", "Links");
			availableHeader.text = Language.Get("%%SETTINGS_GAME_AVAILABLE_ALSO_WEB");
		}
	}
	
	public void Cancel()
	{
		emailInput.text = "";
		pwdInput.text = "";
		pwd2Input.text = "";
		// Clears the inputs before Init, which returns an unlinked player to the create or link
		// choice.
		Init();
	}

	public void UseExisting()
	{
		SwitchView(true);
		createNewAccount = false;
		pwd2InputElement.SetActive(false);
		accountDescription.text = Language.Get("%%DESC_EXISTING_ACCOUNT_LONG");
	}
	
	public void CreateNew()
	{
		SwitchView(true);
		createNewAccount = true;
		pwd2InputElement.SetActive(true);
		accountDescription.text = Language.Get("%%DESC_NEW_ACCOUNT_LONG");
	}
	
	void SwitchView(bool accountVisible)
	{
		accountElement.SetActive(accountVisible);
		accountSelection.SetActive(!accountVisible);
		currentEmailLabel.gameObject.SetActive(false);
		gotoAccountBtn.gameObject.SetActive(false);
	}
	
	void LinkPressed()
	{
		Application.OpenURL(availabelLink.text);
	}
	
	void LateUpdate()
	{
		// Runs only while the form is shown; the button state and hints are recomputed from
		// scratch each frame.
		if (accountElement.activeSelf)
		{
			if (errorInfoTimer > 0)
			{
				errorInfoTimer -= Time.deltaTime;
			}
			else
			{
				if (errorInfo.text != "")
				{
					errorInfo.text = "";
				}
			}
			
			// The hints are cleared every frame, so only the first failing rule below shows a
			// message.
			emailInfoLabel.text = "";
			pwd1InfoLabel.text = "";
			pwd2InfoLabel.text = "";
			createAccountBtn.isEnabled = false;
			
			if (createNewAccount)
			{
				// Create account and login
				createAccountBtn.isEnabled = ( pwdInput.text != "" && pwdInput.text.Length > 5 && 
						pwdInput.text == pwd2Input.text && 
						emailInput.text.Length > 5 && emailInput.text.IndexOf("@") >= 0);
						
				if (emailInput.text.IndexOf("@") < 0 || emailInput.text.Length <= 5)
				{
					emailInfoLabel.text = Language.Get("%%LOGIN_INVALID_EMAIL");
				}
				else
				{
					if (pwdInput.text.Length <= 5)
					{
						pwd1InfoLabel.text = Language.Get("%%LOGIN_TOO_SHORT_PWD");
					}
					else
					{
						if (pwdInput.text != pwd2Input.text)
						{
							pwd2InfoLabel.text = Language.Get("%%LOGIN_PWDS_DONT_MATCH");
						}
					}
				}
			}
			else
			{
				//Log in using email address
				createAccountBtn.isEnabled = ( pwdInput.text != "" && pwdInput.text.Length > 5 && emailInput.text.Length > 5 && emailInput.text.IndexOf("@") >= 0);
				
				// Linking an existing account has no second password, so there is no match check.
				if (emailInput.text.IndexOf("@") < 0 || emailInput.text.Length <= 5)
				{
					emailInfoLabel.text = Language.Get("%%LOGIN_INVALID_EMAIL");
				}
				else
				{
					if (pwdInput.text.Length <= 5)
					{
						pwd1InfoLabel.text = Language.Get("%%LOGIN_TOO_SHORT_PWD");
					}
				}
			}
		}
	}

	public void CreateAccount()
	{
		LogError("Create account");
		
		GameEngine ge = GameEngine.Instance();

		string email = emailInput.text;
		string password = pwdInput.text;
		ServerConnector.LoginServerCode lsc;
		// 0 creates a new account; 1 is sent when linking an existing one.
		Byte overwriteXixmetro= 0;
		
		if (!createNewAccount)
		{
			overwriteXixmetro = 1;
		}

		// The call returns its result code directly, so everything below works on the finished
		// request.
		lsc = ge.Server().LoginServerDeviceAccountAdd(ge.mobileLoginId, 1,
		                                          email, password, overwriteXixmetro);
		
		Debug.Log("Login status: " + lsc);
		
		if (lsc == ServerConnector.LoginServerCode.NO_ERROR)
		{
			errorInfoTimer = 0f;
			errorInfo.text = "";
			if(createNewAccount)
			{
				GA_WarCaster.DesignEvent("Account.CreateMobile");
				
				ge.emailAddr = email;
				// Once emailAddr is set, Init takes the linked branch and shows the stored
				// address.
				OnEnable();
			}
			else
			{
				GA_WarCaster.DesignEvent("Account.BindMobile");
				
				// After linking an existing account, the game goes back to the login screen
				// instead of refreshing this panel.
				ge.LoadLoginScreen();
			}
		}
		else
		{
			// Restarts the 5-second display window for the message set below.
			errorInfoTimer = 5f;
			
			// Check error code and show appropriate message
			if(lsc == ServerConnector.LoginServerCode.USERNAME_NOT_FREE)
			{
				errorInfo.text = Language.Get("%%LOGIN_USERNAME_TAKEN");
			}
			else if(lsc == ServerConnector.LoginServerCode.INVALID_EMAIL)
			{
				errorInfo.text = Language.Get("%%LOGIN_WRONG_USERNAME");
			}
			else if(lsc == ServerConnector.LoginServerCode.USERNAME_PASSWORD_MISMATCH)
			{
				errorInfo.text = Language.Get("%%LOGIN_WRONG_PASSWORD");
			}
			else
			{
				// Codes without a specific message show a generic one with the code name appended.
				errorInfo.text = Language.Get("%%LOGIN_ERROR") + ": " + lsc;
			}
		}
	}
}
