using UnityEngine;
using System.IO;
using System.Globalization;
using LitJson;

public class PbemInit : MonoBehaviour
{
	public enum modes { connecting, login, register, registerNew }
	private modes mode;

	public bool visible = false;

	public string password = string.Empty;
	public string password_repeat = string.Empty;

	public bool rememberPW = false;

	public Texture2D loginBackground;
	public Texture2D registerBackground;
	public Texture2D registerNewBackground;
	public Texture2D atlas;
	public Texture2D avatarEmpty;

	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle checkStyle;

	int posX;
	int posY;

	public bool serialChecked = false;

	private void Start()
	{
		LoadAsset.Unload(App.online.avatar);
		if (Settings.avatar != -1)
		{
			App.online.avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + Settings.avatar + ".png", false, false);
		}
		else
		{
			App.online.avatar = avatarEmpty;
		}

		posX = (Screen.width - 284) / 2;
		if (Screen.height >= 1024)
		{
			posY = (Screen.height - 450 - 120) / 2;
		}
		else
		{
			posY = (Screen.height - 450) / 2;
		}
	}

	public void Show()
	{
		visible = true;

		if (!serialChecked)
		{
			CheckSerial();
		}
		else
		{
			password = Encryption.Decrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER");
			rememberPW = Settings.rememberPW;
			mode = modes.login;
		}
	}

	public void Hide()
	{
		visible = false;
	}

	private void OnGUI()
	{
		if (!visible)
		{
			return;
		}

		GUI.depth = 0;

		switch (mode)
		{
		case modes.login:
			LoginContent();
			break;
		case modes.register:
			RegisterContent();
			break;
		case modes.registerNew:
			RegisterNewContent();
			break;
		}
	}

	void LoginContent()
	{
		bool enterPressed = false;

		GUI.DrawTexture(new Rect(posX, posY, 284, 450), loginBackground, ScaleMode.ScaleToFit, true, 0);
		GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), App.online.login, titleStyle);
		GUI.DrawTexture(new Rect(posX + 56, posY + 67, 170, 170), App.online.avatar, ScaleMode.ScaleToFit, false);

		GUI.Label(new Rect(posX + 28, posY + 253, 228, 24), Localisation.GetLocalText("pbem_password"), textStyle);
		password = GUI.PasswordField(new Rect(posX + 38, posY + 277, 210, 20), password, "*"[0], GeneralUI.instance.editCenterStyle);

		rememberPW = GUI.Toggle(new Rect(posX + 38, posY + 304, 208, 30), rememberPW, Localisation.GetLocalText("pbem_remember_pw"), checkStyle);

		if (GUI.Button(new Rect(posX + 28, posY + 341, 228, 40), Localisation.GetLocalText("pbem_login"), GeneralUI.instance.mainButton))
		{
			enterPressed = true;
		}

		if (Event.current.isKey && (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter))
		{
			enterPressed = true;
		}

		if (enterPressed)
		{
			if (password == string.Empty)
			{
				GeneralUI.popupDialog.Show("pbem_password_empty_title", "pbem_password_empty_text");
			}
			else
			{
				Settings.password = rememberPW ? Encryption.Encrypt(password, "ENCRYPTION_KEY_PLACEHOLDER") : string.Empty;
				Settings.rememberPW = rememberPW;
				Settings.Save();

				App.online.password = password;
				Login();
			}
		}

		if (GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
		}
	}

	void RegisterContent()
	{
		GUI.DrawTexture(new Rect(posX, posY, 284, 450), registerBackground, ScaleMode.ScaleToFit, true, 0);
		GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), Localisation.GetLocalText("pbem_sign_in"), titleStyle);

		GUI.Label(new Rect(posX + 28, posY + 70, 228, 24), Localisation.GetLocalText("pbem_login_name"), textStyle);
		App.online.login = GUI.TextField(new Rect(posX + 38, posY + 93, 208, 19), App.online.login, GeneralUI.instance.editCenterStyle);

		GUI.Label(new Rect(posX + 28, posY + 121, 228, 24), Localisation.GetLocalText("pbem_password"), textStyle);
		password = GUI.PasswordField(new Rect(posX + 38, posY + 144, 208, 19), password, "*"[0], GeneralUI.instance.editCenterStyle);

		if (GUI.Button(new Rect(posX + 28, posY + 290, 228, 40), Localisation.GetLocalText("pbem_login"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			App.online.password = password;
			Login();
		}

		if (GUI.Button(new Rect(posX + 28, posY + 341, 228, 40), Localisation.GetLocalText("pbem_register_new"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			mode = modes.registerNew;
		}

		if (GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
		}
	}

	void RegisterNewContent()
	{
		GUI.DrawTexture(new Rect(posX, posY, 284, 450), registerNewBackground, ScaleMode.ScaleToFit, true, 0);
		GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), Localisation.GetLocalText("pbem_register_account"), titleStyle);

		GUI.Label(new Rect(posX + 28, posY + 70, 228, 24), Localisation.GetLocalText("pbem_login_name"), textStyle);
		App.online.login = GUI.TextField(new Rect(posX + 38, posY + 93, 208, 19), App.online.login, GeneralUI.instance.editCenterStyle);

		GUI.Label(new Rect(posX + 28, posY + 121, 228, 24), Localisation.GetLocalText("pbem_password"), textStyle);
		password = GUI.PasswordField(new Rect(posX + 38, posY + 144, 208, 19), password, "*"[0], GeneralUI.instance.editCenterStyle);

		GUI.Label(new Rect(posX + 28, posY + 172, 228, 24), Localisation.GetLocalText("pbem_repeat_password"), textStyle);
		password_repeat = GUI.PasswordField(new Rect(posX + 38, posY + 195, 208, 19), password_repeat, "*"[0], GeneralUI.instance.editCenterStyle);

		GUI.Label(new Rect(posX + 28, posY + 223, 228, 24), Localisation.GetLocalText("pbem_email"), textStyle);
		App.online.email = GUI.TextField(new Rect(posX + 38, posY + 246, 208, 19), App.online.email, GeneralUI.instance.editCenterStyle);

		if (GUI.Button(new Rect(posX + 28, posY + 290, 228, 40), Localisation.GetLocalText("pbem_register"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			if (password == password_repeat)
			{
				App.online.password = password;
				Settings.password = Encryption.Encrypt(password, "ENCRYPTION_KEY_PLACEHOLDER");
				Register();
			}
		}

		if (GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("back"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			mode = modes.register;
		}
	}

	public void CheckSerial()
	{
		GeneralUI.menuUI.pbemPanel.connectingPanel.Show();

		Stream stream = HTTP.Get(App.online.server_path + "serial_information.php?serial_num=" + App.PBEMContent.serial + "&password=SERVER_PASSWORD_PLACEHOLDER", false);
		if (stream == null)
		{
			Hide();
			GeneralUI.menuUI.multiplayerPanel.Show();
			Online.SetError("pbem_error_connection");
			return;
		}

		string[] split = new StreamReader(stream).ReadLine().Split(' ');
		stream.Close();

		int errorCode = int.Parse(split[0]);
		if (errorCode == 0)
		{
			serialChecked = true;
			App.online.login = split[1].Trim();
			password = Encryption.Decrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER");
			rememberPW = Settings.rememberPW;
			mode = modes.login;
			GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
		}
		else if (errorCode == 5)
		{
			mode = modes.register;
			GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
		}
		else
		{
			Hide();
			GeneralUI.menuUI.multiplayerPanel.Show();
			Online.SetError("pbem_error_" + errorCode);
		}
	}

	public void Login()
	{
		mode = modes.connecting;
		GeneralUI.menuUI.pbemPanel.connectingPanel.Show();

		JsonData jd = HTTP.StreamToJson(HTTP.Get(App.online.pbem_path + "auth.php?serialNum=" + App.PBEMContent.serial + "&login=" + System.Uri.EscapeDataString(App.online.login) + "&password=" + System.Uri.EscapeDataString(App.online.password), true));

		if (jd == null)
		{
			mode = modes.login;
			return;
		}

		int errorCode = int.Parse((string)jd[0]["ErrorCode"]);
		if (errorCode != 0)
		{
			mode = modes.login;
			Online.SetError("pbem_error_" + errorCode);
			return;
		}

		App.pbem = new Pbem();
		App.pbem.connected = true;
		App.pbem.serverVersion = (string)jd[0]["version"];
		App.pbem.serverStatus = (string)jd[0]["status"];
		App.pbem.kickTimeRequirement = int.Parse((string)jd[0]["kickTime"]);
		App.pbem.serverTime = System.DateTime.ParseExact((string)jd[0]["time"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

		App.online.DownloadPlayerBatches();

		App.online.player = new Player();
		App.online.player.name = App.online.login;
		App.online.player.avatarId = int.Parse(PBEMFunctions.GetCustomData(App.online.login, "avatar", "0"));
		App.online.player.SetBatch();

		mode = modes.login;
		Hide();
		GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
		GeneralUI.menuUI.pbemPanel.Show();
	}

	public void Register()
	{
		mode = modes.connecting;
		GeneralUI.menuUI.pbemPanel.connectingPanel.Show();

		JsonData jd = HTTP.StreamToJson(HTTP.Get(App.online.server_path + "register.php?serialNum=" + App.PBEMContent.serial + "&login=" + System.Uri.EscapeDataString(App.online.login) + "&password=" + System.Uri.EscapeDataString(App.online.password) + "&email=" + System.Uri.EscapeDataString(App.online.email), true));

		if (jd == null)
		{
			mode = modes.registerNew;
			return;
		}

		int errorCode = int.Parse((string)jd[0]["ErrorCode"]);
		if (errorCode == 0)
		{
			App.online.login = (string)jd[0]["login"];
			password = Encryption.Decrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER");
			rememberPW = Settings.rememberPW;
			mode = modes.login;
			GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
		}
		else
		{
			mode = modes.registerNew;
			Online.SetError("pbem_error_" + errorCode);
		}
	}
}
