/*
 * Shows the login and registration window for online play and, after a successful login, connects
 * the game to its lobby server. Show picks the starting screen, either from an earlier serial
 * check or by asking the server about the stored serial. OnGUI then draws the screen matching the
 * shared mode field on each GUI event. The request methods make blocking HTTP calls and set mode
 * to connecting while they run. Afterwards they move mode to the next screen, or put back the one
 * the player was on. Login chains authentication, an optional extra auth request, the player
 * download and the server list before it connects to the lobby.
 */
using UnityEngine;
using System.IO;
using LitJson;
using System;

public class TCPInit : MonoBehaviour
{
	/// <summary>
	/// OnGUI draws only login, register and registerNew; in connecting or lobby nothing is drawn
	/// while visible.
	/// </summary>
	public enum modes { connecting, login, register, registerNew, lobby }
	private modes mode;

	public bool visible = false;

	public const bool useThreading = false;

	public bool connecting = false;

	public string password = "something";
	public string password_repeat = string.Empty;

	public bool rememberPW = false;

	public Texture2D loginBackground;
	public Texture2D registerBackground;
	public Texture2D registerNewBackground;
	public Texture2D atlas;
	public Texture2D avatarEmpty;

	protected bool GetDone;
	protected JsonData data;

	/// <summary>
	/// Texture drawn by LoginContent; the two register screens draw their own textures but also
	/// switch this field when moving between them.
	/// </summary>
	public Texture2D background;

	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle checkStyle;

	/// <summary>
	/// Computed once in Start from loginBackground's size and reused as the origin of every screen,
	/// so all backgrounds are assumed to share that layout.
	/// </summary>
	int posX;
	int posY;

	/// <summary>
	/// Becomes true only when CheckSerial gets code 0; after that Show skips the server check and
	/// opens the login screen with the saved password.
	/// </summary>
	public bool serialChecked = false;
	public bool serialRegistered = false;

	public TCPPanel tcpPanel;

	private void Start() 
	{
		// The previous avatar is unloaded before it is replaced; a Settings.avatar of -1 selects
		// the avatarEmpty texture instead of loading a file.
		LoadAsset.Unload(App.online.avatar);
		if(Settings.avatar != -1)
		{
			App.online.avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_"+Settings.avatar+".png", false, false);
		}
		else
		{
			App.online.avatar = avatarEmpty;
		}

		// Centres the window, e.g. screen width 1920 and background width 300 give posX
		// (1920-300)/2 = 810. On screens at least 1024 high, 120 is subtracted before halving,
		// which raises it 60 px: height 1080 and background 450 give 255 instead of 315.
		posX = ((Screen.width - loginBackground.width) / 2);
		if(Screen.height >= 1024)
		{
			posY = ((Screen.height - loginBackground.height - 120) / 2);
		}
		else
		{
			posY = ((Screen.height - loginBackground.height) / 2);
		}

		background = loginBackground;

		// Cached so the request methods can show and hide its connecting panel.
		tcpPanel = GeneralUI.menuUI.tcpPanel;
	}

	public void Show()
	{
		// Reopens on whatever screen mode last held.
		Show(mode);
	}

	public void Show(modes newMode)
	{		
		// The router, its two chats and the panel's Init run only when no router exists yet; later
		// calls reuse them.
		if(App.tcpip == null)
		{
			App.tcpip = new TCPRouter();
			App.tcpip.chatGame = new Chat(true);
			App.tcpip.chatLobby = new Chat(true);
			
			GeneralUI.menuUI.tcpPanel.Init();
		}

		visible = true;
		mode = newMode;

		// Until a check has succeeded, a running Steam client with no stored serial goes straight
		// to register. Otherwise CheckSerial runs, and it overwrites the mode set just above with
		// its own result.
		if(!serialChecked)
		{
			if(SteamManager.Initialized && (App.PBEMContent.serial == string.Empty || App.PBEMContent.serial == null))
			{
				//NO SERIAL, Register in Steam
				mode = modes.register;
			}
			else
			{
				CheckSerial();
			}
		}
		else
		{
			password = Encryption.Decrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER");;
			rememberPW = Settings.rememberPW;
			
			mode = modes.login;
		}
	}
	
	public void Hide()
	{
		visible = false;
	}

	/// <summary>
	/// Unity may call this several times per frame, once per GUI event, so each screen method also
	/// handles input on every call.
	/// </summary>
	private void OnGUI()
	{
		if(visible)
		{
			GUI.depth = 0;

			switch(mode)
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
	}

	public void LoginContent()
	{	
		// Set by either the login button or a Return/KeypadEnter key event, so both take the same
		// path below.
		bool enterPressed = false;

		GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleToFit, true, 0);

		GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), App.online.login, titleStyle);

		GUI.DrawTexture(new Rect(posX + 56, posY + 67, 170, 170), App.online.avatar, ScaleMode.ScaleToFit, false);
		GUI.DrawTextureWithTexCoords(new Rect(posX + 42, posY + 51, 197, 202), atlas, new Rect(0f, 0f, 197f / 1024f, 202f / 1024f));

		GUI.Label(new Rect(posX + 28, posY + 253, 228, 24), Localisation.GetLocalText("pbem_password"), textStyle);
		password = GUI.PasswordField(new Rect(posX + 38, posY + 277, 210, 20), password, "*"[0], GeneralUI.instance.editCenterStyle);

		rememberPW = GUI.Toggle(new Rect(posX + 38, posY + 304, 208, 30), rememberPW, Localisation.GetLocalText("pbem_remember_pw"), checkStyle);

		if(GUI.Button(new Rect(posX + 28, posY + 341, 228, 40), Localisation.GetLocalText("pbem_login"), GeneralUI.instance.mainButton))
		{
			enterPressed = true;
		}

		if(Event.current.isKey)
		{
			if(Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter)
			{
				enterPressed = true;
			}
		}

		if(enterPressed)
		{
			// An empty password only shows a popup; no request is sent.
			if(password == string.Empty)
			{
				GeneralUI.popupDialog.Show("pbem_password_empty_title", "pbem_password_empty_text");
			}
			else
			{
				// Settings are written and saved only when the remember flag or the password
				// differs from what is stored. Turning remember off clears the stored password.
				if(rememberPW != Settings.rememberPW || password != Encryption.Decrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER"))
				{
					if(rememberPW)
					{
						Settings.password = Encryption.Encrypt(password, "ENCRYPTION_KEY_PLACEHOLDER");
					}
					else
					{
						Settings.password = string.Empty;
					}

					Settings.rememberPW = rememberPW;
					Settings.Save();
				}

				// Login builds its requests from App.online.password, so it must be set first.
				App.online.password = password;
				Login();
			}
		}

		if(GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
		}
	}
	
	/// <summary>
	/// Sign-in screen for an existing account; its login button skips the empty-password check and
	/// the settings update that LoginContent performs.
	/// </summary>
	public void RegisterContent()
	{
		GUI.DrawTexture(new Rect(posX, posY, registerBackground.width, registerBackground.height), registerBackground, ScaleMode.ScaleToFit, true, 0);
		
		GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), Localisation.GetLocalText("pbem_sign_in"), titleStyle);
		
		GUI.Label(new Rect(posX + 28, posY + 70, 228, 24), Localisation.GetLocalText("pbem_login_name"), textStyle);
		App.online.login = GUI.TextField(new Rect(posX + 38, posY + 93, 208, 19), App.online.login, GeneralUI.instance.editCenterStyle);
		
		GUI.Label(new Rect(posX + 28, posY + 121, 228, 24), Localisation.GetLocalText("pbem_password"), textStyle);
		password = GUI.PasswordField(new Rect(posX + 38, posY + 144, 208, 19), password, "*"[0], GeneralUI.instance.editCenterStyle);

		if(GUI.Button(new Rect(posX + 28, posY + 341, 228, 40), Localisation.GetLocalText("pbem_register_new"), GeneralUI.instance.mainButton))
		{			
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			
			mode = modes.registerNew;
			background = registerNewBackground;
		}
		
		if(GUI.Button(new Rect(posX + 28, posY + 290, 228, 40), Localisation.GetLocalText("pbem_login"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			
			App.online.password = password;
			Login();
		}
		
		if(GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
		}
	}

	public void RegisterNewContent()
	{
		GUI.DrawTexture(new Rect(posX, posY, registerNewBackground.width, registerNewBackground.height), registerNewBackground, ScaleMode.ScaleToFit, true, 0);
		
		GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), Localisation.GetLocalText("pbem_register_account"), titleStyle);
		
		GUI.Label(new Rect(posX + 28, posY + 70, 228, 24), Localisation.GetLocalText("pbem_login_name"), textStyle);
		App.online.login = GUI.TextField(new Rect(posX + 38, posY + 93, 208, 19), App.online.login, GeneralUI.instance.editCenterStyle);
		
		GUI.Label(new Rect(posX + 28, posY + 121, 228, 24), Localisation.GetLocalText("pbem_password"), textStyle);
		password = GUI.PasswordField(new Rect(posX + 38, posY + 144, 208, 19), password, "*"[0], GeneralUI.instance.editCenterStyle);
		
		GUI.Label(new Rect(posX + 28, posY + 172, 228, 24), Localisation.GetLocalText("pbem_repeat_password"), textStyle);
		password_repeat = GUI.PasswordField(new Rect(posX + 38, posY + 195, 208, 19), password_repeat, "*"[0], GeneralUI.instance.editCenterStyle);
		
		GUI.Label(new Rect(posX + 28, posY + 223, 228, 24), Localisation.GetLocalText("pbem_email"), textStyle);
		App.online.email = GUI.TextField(new Rect(posX + 38, posY + 246, 208, 19), App.online.email, GeneralUI.instance.editCenterStyle);
		
		if(GUI.Button(new Rect(posX + 28, posY + 290, 228, 40), Localisation.GetLocalText("pbem_register"), GeneralUI.instance.mainButton))
		{			
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);

			// Nothing happens when the two fields differ. The encrypted password is placed in
			// Settings so that Register or RegisterSteam can decrypt it back into the field on
			// success.
			if(password == password_repeat)
			{
				App.online.password = password;
				Settings.password = Encryption.Encrypt(password, "ENCRYPTION_KEY_PLACEHOLDER");

				// RegisterSteam is chosen when Steam is running or when no serial is stored; only
				// otherwise is Register, which sends the serial, used.
				if(SteamManager.Initialized || App.PBEMContent.serial == GeneralUI.emptyString || App.PBEMContent.serial == null)
				{
					RegisterSteam();
				}
				else
				{
					Register();
				}
			}
		}
		
		if(GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("back"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			
			mode = modes.register;
			background = registerBackground;
		}
	}

	/// <summary>
	/// Blocking request whose first response line is "code rest". No response clears serialChecked
	/// and returns to the multiplayer panel. Code 0 takes the login name from the second token.
	/// Code 5 opens the register screen. Any other code is reported as "pbem_error_" plus the code,
	/// e.g. 3 gives "pbem_error_3". A first token that is not an integer makes int.Parse throw.
	/// </summary>
	public void CheckSerial()
	{
		tcpPanel.connectingPanel.Show();

		Stream stream = HTTP.Get(App.online.server_path + "serial_information.php?serial_num=" + App.PBEMContent.serial + "&password=SERVER_PASSWORD_PLACEHOLDER", false);
		StreamReader sr = stream == null ? null : new StreamReader(stream);

		if(sr == null)
		{
			serialChecked = false;
			GeneralUI.menuUI.multiplayerPanel.Show();
			return;
		}

		string line = sr.ReadLine();
		string[] split = line.Split(' ');
		
		int errorCode = int.Parse(split[0]);
		if(errorCode == 0)
		{
			serialChecked = true;
			App.online.login = split[1].Trim();

			// A password already held in App.online wins over the stored one.
			if(App.online.password != string.Empty)
			{
				password = App.online.password;
			}
			else
			{
				// Settings from a version older than 1.0.4 have their stored password encrypted
				// and saved once, so the decrypt below reads the same format in every case.
				if(Files.CompareVersions(Settings.version, "1.0.4") == "older")
				{
					Settings.password = Encryption.Encrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER");
					Settings.Save();
				}

				password = Encryption.Decrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER");
			}

			rememberPW = Settings.rememberPW;

			mode = modes.login;

			tcpPanel.connectingPanel.Hide();
		}
		else if(errorCode == 5)
		{
			//SERIAL NOT IN DATABASE, CLIENT HAS PBEM SERIAL: Register a new Steam serial
			mode = modes.register;

			tcpPanel.connectingPanel.Hide();
		}
		else
		{
			GeneralUI.menuUI.multiplayerPanel.Show();
			Online.SetError("pbem_error_" + errorCode);
		}
	}
	
	/// <summary>
	/// previousMode is kept so that a failed authorisation puts the player back on the screen they
	/// came from. Without a serial, a Steam auth request first asks for a new serial and saves it
	/// on code 0. The main auth request then sends the serial with the escaped login and password.
	/// </summary>
	public void Login()
	{
		tcpPanel.connectingPanel.Show();

		StreamReader sr = null;

		modes previousMode = mode;
		mode = modes.connecting;

		if(App.PBEMContent.serial == GeneralUI.emptyString || App.PBEMContent.serial == null)
		{
			//REGISTER THIS COPY VIA STEAM
			Stream steamStream = HTTP.Get(App.online.server_path + "auth_steam.php?client_serial=new" + "&login=" + App.online.login + "&password=" + App.online.password, false);
			sr = steamStream == null ? null : new StreamReader(steamStream);

			if(sr == null)
			{
				return;
			}

			string line = sr.ReadLine();
			string[] split = line.Split(' ');

			int errorCode = int.Parse(split[0]);
			if(errorCode == 0)
			{
				//SAVE SERIAL FROM HERE
				App.PBEMContent.serial = split[1].Trim();
				SerialHandler.SaveSerials();
			}

			sr.Close();
		}

		Stream authStream = HTTP.Get(App.online.server_path + "auth.php?serial_num=" + App.PBEMContent.serial + "&login=" + Uri.EscapeDataString(App.online.login) + "&password=" + Uri.EscapeDataString(App.online.password), false);
		sr = authStream == null ? null : new StreamReader(authStream);

		if(sr == null)
		{
			Debug.Log("Failed to authorize on TCP server");
			mode = previousMode;
			Online.SetError("pbem_error_connection");
			return;
		}

		string line2 = sr.ReadLine();
		string[] split2 = line2.Split(' ');

		// Only the first line is needed, so the reader is closed before the code is parsed.
		sr.Close();

		// With an empty cookie jar, one more auth request goes to pbem_path, in a Steam or
		// non-Steam form; its response is not read.
		if(App.online.cookieJar.Count == 0)
		{
			if(SteamManager.Initialized)
			{
				HTTP.Get(App.online.pbem_path + "auth_steam.php?serialNum=" + App.PBEMContent.serial + "&login=" + Uri.EscapeDataString(App.online.login) + "&password=" + Uri.EscapeDataString(App.online.password), false);
			}
			else
			{
				HTTP.Get(App.online.pbem_path + "auth.php?serialNum=" + App.PBEMContent.serial + "&login=" + Uri.EscapeDataString(App.online.login) + "&password=" + Uri.EscapeDataString(App.online.password), false);
			}
		}

		int errorCode2 = int.Parse(split2[0]);
		// On success the player is created before GetServerInfo runs, because that method writes
		// the player id. The avatar id is read from custom data, with "0" as the default.
		if(errorCode2 == 0)
		{
			App.online.player = Player.NewTCPPlayer();

			App.online.DownloadPlayerBatches();

			if(GetServerInfo())
			{
				App.online.player.avatarId = int.Parse(PBEMFunctions.GetCustomData(App.online.login, "avatar", "0"));

				App.tcpip.ConnectLobby();
				tcpPanel.Show(true);
				Hide();

				tcpPanel.connectingPanel.Hide();
			}
			else
			{
				Online.SetError("tcp_failed_to_get_server_ip");
				tcpPanel.connectingPanel.Hide();
				return;
			}
		}
		else
		{
			Debug.Log("Failed to authorize on PBEM server");
			mode = previousMode;
			Online.SetError("pbem_error_" + errorCode2);
		}
		
	}
	/// <summary>
	/// The response is JSON whose first element carries ErrorCode as a string. On 0 the server's
	/// login name is taken and the screen returns to login with the password restored from
	/// Settings. A nonzero code shows "pbem_error_" plus the code. A null result goes back to
	/// registerNew with no message.
	/// </summary>
	public void Register()
	{
		tcpPanel.connectingPanel.Show();
		
		mode = modes.connecting;
		JsonData jd = HTTP.StreamToJson(HTTP.Get(App.online.server_path + "register.php?serialNum=" + App.PBEMContent.serial + "&login=" + Uri.EscapeDataString(App.online.login) + "&password=" + Uri.EscapeDataString(App.online.password) + "&email=" + Uri.EscapeDataString(App.online.email), true));

		if(jd != null)
		{
			int getErrorCode = int.Parse((string)jd[0]["ErrorCode"]);
			if(getErrorCode == 0)
			{
				App.online.login = (string)jd[0]["login"];

				mode = modes.login;

				password = Encryption.Decrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER");
				rememberPW = Settings.rememberPW;

				tcpPanel.connectingPanel.Hide();
			}
			else
			{
				mode = modes.registerNew;
				Online.SetError("pbem_error_" + getErrorCode);
			}
		}
		else
		{
			mode = modes.registerNew;
		}
	}

	/// <summary>
	/// Works like Register but sends no serial and uses the register_steam endpoint.
	/// </summary>
	public void RegisterSteam()
	{
		tcpPanel.connectingPanel.Show();

		mode = modes.connecting;
		JsonData jd = HTTP.StreamToJson(HTTP.Get(App.online.server_path + "register_steam.php?login=" + App.online.login + "&password=" + App.online.password + "&email=" + App.online.email, true));

		if(jd != null)
		{
			int getErrorCode = int.Parse((string)jd[0]["ErrorCode"]);
			if(getErrorCode == 0)
			{
				App.online.login = (string)jd[0]["login"];
				
				mode = modes.login;
				
				password = Encryption.Decrypt(Settings.password, "ENCRYPTION_KEY_PLACEHOLDER");
				rememberPW = Settings.rememberPW;
				
				tcpPanel.connectingPanel.Hide();
			}
			else
			{
				mode = modes.registerNew;
				Online.SetError("pbem_error_" + getErrorCode);
			}
		}
		else
		{
			mode = modes.registerNew;
		}
	}

	/// <summary>
	/// Expected response lines are an error code, a server count, then one "ip;port" line per
	/// server. The first server is the lobby and the rest are hosts. A count below 2 or a nonzero
	/// code returns false.
	/// </summary>
	private bool GetServerInfo()
	{
		Stream stream = HTTP.Get(App.online.server_path + "servers.php" + "?password=SERVER_PASSWORD_PLACEHOLDER", false);
		StreamReader sr = stream == null ? null : new StreamReader(stream);

		if(sr != null)
		{
			string errorCode = sr.ReadLine();
			
			if(int.Parse(errorCode) == 0)
			{
				int serverCount = int.Parse(sr.ReadLine());
				
				if(serverCount >= 2)
				{
					string[] split = sr.ReadLine().Split(';');

					App.tcpip.lobbyIP = TCPIP.IPStringToIPAddress(split[0]);
					App.tcpip.lobbyPort = int.Parse(split[1]);

					// With a count of 3 the loop reads two more lines; each one overwrites hostIP
					// and hostPort, so the last line listed stays.
					for(int i = 0, m = serverCount-1; i < m; i++)
					{
						split = sr.ReadLine().Split(';');

						App.tcpip.hostIP = TCPIP.IPStringToIPAddress(split[0]);
						App.tcpip.hostPort = int.Parse(split[1]);
					}

					sr.Close();

					// -1 marks "not found"; success depends on GetAllPlayers replacing it with the
					// player's real id.
					App.online.player.id = -1;

					App.tcpip.GetAllPlayers();

					if(App.online.player.id == -1)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
			}
		}

		return false;
	}
}
