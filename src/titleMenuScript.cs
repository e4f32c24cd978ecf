/*
 * Runs the title menu as a string-keyed state machine redrawn in OnGUI. Each state fills pChoices
 * and pAllowed, reacts to the button name that vButChosen kept from the previous pass, and may
 * switch pMenuState, which other code can also set through SetMenuState. After the switch, shared
 * code draws the label and a right-aligned column of buttons and records any click for the next
 * pass. Start detects Android, restores the saved nickname and mouse sensitivity from PlayerPrefs,
 * and begins in Splash. Login hands the filtered nickname to usePhoton, and Lobby lists its rooms
 * for joining.
 */
using UnityEngine;

public class titleMenuScript : MonoBehaviour {
	public GUISkin gGUISkin;
	public Texture pLiteTex;
	
	private static string vButChosen;
	private static string pInputText;
	private static string[] pChoices;
	private static bool[] pAllowed;
	private static string pMenuState;
	
	public static bool gAndroid;
	public static bool gLite;
	
	public static float gMouseSensitivity;
	
	public static void SetMenuState(string nState){
		pMenuState = nState;
	}
		
	// Use this for initialization
	void Start () {
		gAndroid = Application.platform == RuntimePlatform.Android;
		gLite = false;
		
		pChoices = new string[0];
		pAllowed = new bool[0];
		pMenuState = "Splash";
		
		pInputText = string.Empty;	
		
		// Outside Android and the Windows editor, Application.absoluteURL is the hosting page
		// address; when it lacks the key string, a games page is opened.
		if(Application.platform != RuntimePlatform.Android){
			if(Application.platform != RuntimePlatform.WindowsEditor){
				string vString = Application.absoluteURL;
				string vKey = "melvatro.example";
				if(!ContainsString(vString, vKey)){
					Application.OpenURL("http://www.melvatro.example/games.php");	
				}
			}
		} else {
			iPhoneSettings.screenCanDarken = false;	
		}
		
		if(PlayerPrefs.GetString("RussiasArmyName") != string.Empty){
			pInputText = PlayerPrefs.GetString("RussiasArmyName");
		}
		
		gMouseSensitivity = 0.5f;
		// The Settings state saves this as text; a stored value outside 0 to 1 falls back to the
		// 0.5 default.
		if(PlayerPrefs.GetString("RussiasArmySensitivity") != string.Empty){
			gMouseSensitivity = float.Parse(PlayerPrefs.GetString("RussiasArmySensitivity"));
			if(gMouseSensitivity > 1 || gMouseSensitivity < 0){
				gMouseSensitivity = 0.5f;	
			}
		}
		
	}
	
	void OnGUI(){
		
		
		GUI.skin = gGUISkin;
		if(gAndroid){
			if(!gLite){
				GUI.Label(new Rect(0,0,200,30),"RA Droid 1.0.1");
			}else {
				GUI.Label(new Rect(0,0,200,30),"RA Droid Lite 1.0.1");
				GUI.DrawTexture(new Rect(Screen.width - 138,10,128,128), pLiteTex);
			}
		} else {
			GUI.Label(new Rect(0,0,200,30),"RA 1.4.6");
		}
		
		
		string vLabel = string.Empty;

		int pOffSetY = 0;
		// Layout scales with screen height: at 600 px high, vSize is 40 and vSpacing 8, and the
		// 320-wide column sits 8 px from the right edge.
		int vSize = Screen.height / 15;
		
		int vSpacing = vSize / 5;

		int vLeft = vSize * 8;
		
		int vLeftishX = Screen.width - vLeft - vSpacing;
		
		// Uses the choice count left from the previous pass so the button block ends at the bottom
		// edge; with 4 choices at 600 px high, it starts at 600 - 4 * 48 = 408.
		int vTopishY = Screen.height - (pChoices.Length * (vSize + vSpacing));
		
		switch(pMenuState){
		case "Splash":
			if(!gAndroid){
				pChoices = new string[4];
				pChoices[0] = "Play";
				pChoices[1] = "Instructions";
				pChoices[2] = "Options";
				pChoices[3] = "More games";
				
				pAllowed = new bool[4];
				pAllowed[0] = true;
				pAllowed[1] = true;
				pAllowed[2] = true;
				pAllowed[3] = true;				
			} else {
				if(gLite){
					pChoices = new string[5];
					pChoices[0] = "Play";
					pChoices[1] = "Instructions";
					pChoices[2] = "Settings";
					pChoices[3] = "Buy Now";
					pChoices[4] = "More games";
					
					pAllowed = new bool[5];
					pAllowed[0] = true;
					pAllowed[1] = true;
					pAllowed[2] = true;
					pAllowed[3] = true;	
					pAllowed[4] = true;	
				} else {
					pChoices = new string[4];
					pChoices[0] = "Play";
					pChoices[1] = "Instructions";
					pChoices[2] = "Settings";
					pChoices[3] = "More games";
					
					pAllowed = new bool[4];
					pAllowed[0] = true;
					pAllowed[1] = true;
					pAllowed[2] = true;
					pAllowed[3] = true;	
				}
			}	
			
			// vButChosen holds the button clicked on the previous pass, or "Null"; Options appears
			// only off Android, while Settings and Buy Now appear only on Android, the latter only
			// in the lite build.
			if (vButChosen == "Play"){pMenuState = "Login";}
			if (vButChosen == "Options"){pMenuState = "Options";}
			if (vButChosen == "Settings"){pMenuState = "Settings";}
			if (vButChosen == "Buy Now"){pMenuState = "Buy";}			
			if (vButChosen == "Instructions"){pMenuState = "Instructions";}
			if (vButChosen == "More games"){pMenuState = "More Games";}
			
			break;
		case "Options":
			pChoices = new string[4];
			pChoices[0] = "Settings";
			pChoices[1] = "Resolution";
			pChoices[2] = "Quality";
			pChoices[3] = "Back";
			
			pAllowed = new bool[4];
			pAllowed[0] = true;
			pAllowed[1] = true;
			pAllowed[2] = true;
			pAllowed[3] = true;
			
			if (vButChosen == "Settings"){pMenuState = "Settings";}
			if (vButChosen == "Resolution"){pMenuState = "Resolution";}
			if (vButChosen == "Quality"){pMenuState = "Quality";}
			if (vButChosen == "Back"){pMenuState = "Splash";}
			
			break;
			
		case "Settings":
			pChoices = new string[1];
			pChoices[0] = "Back";
			pAllowed = new bool[1];
			pAllowed[0] = true;
			
			// The settings box sits three button rows above the Back button.
			GUI.BeginGroup(new Rect(vLeftishX, vTopishY - (3 * (vSize + vSpacing)), vLeft, vSize * 2.5f));
			
			GUI.Box(new Rect(0, 0, vLeft, vSize * 2.5f), "Mouse Sensitivity");
	
			GUI.backgroundColor = new Color(1, 0, 0, 1);
			Rect vSense = new Rect(5, 40, vLeft - 10, 30);
			gMouseSensitivity = GUI.HorizontalSlider(vSense, gMouseSensitivity, 0f, 1.0f);
			GUI.backgroundColor = new Color(1, 1, 1, 1);
			
			// Shows the 0 to 1 slider value times ten with one decimal, so 0.5 reads 5.0.
			GUI.Label(new Rect(vLeft - 40, 10, 60, 30), (gMouseSensitivity * 10).ToString("f1"));
			GUI.EndGroup();
			
			if (vButChosen == "Back"){
				// The static field applies slider changes at once, but they reach PlayerPrefs only
				// when leaving through Back.
				PlayerPrefs.SetString("RussiasArmySensitivity",gMouseSensitivity.ToString());
				pMenuState = "Splash";
			}
			
			break;
	
		case "Instructions":
			vLabel += "Instructions:\n\n";
			vLabel += "Shoot peoples.\n\n";
			
			if(gAndroid){
				vLabel += "-Touch left zone to move and strafe\n";
				vLabel += "-Center Touch Left Zone to Jump\n";
				vLabel += "-Select weapon  button to load that weapon\n";
				vLabel += "-Speech bubble to chat\n";
			} else {
				vLabel += "-ARROW keys or 'W' 'A' 'S' and 'D' strafing controls to move\n\n";
				vLabel += "-MOUSE to steer\n\n";
				vLabel += "-LEFT MOUSE to shoot\n\n";
				vLabel += "-SHIFT to aim\n\n";
				vLabel += "-1-6 weapon select\n\n";
				vLabel += "-TAB (or 'T') and ENTER to chat\n\n";
			}
			
			// Lifts the text label this many pixels above the first button so the longer text
			// fits.
			pOffSetY = 260;
			
			pChoices = new string[1];
			pChoices[0] = "Back";
			pAllowed = new bool[1];
			pAllowed[0] = true;
					
			
			if (vButChosen == "Back"){pMenuState = "Splash";}
			break;
		
		case "Buy":
			vLabel += "Buy the full game and unlock all glorious RussiaArmy weapons.\n\n";
			vLabel += "Featuring: \n\n";
			vLabel += "-RPG, Rocket Propelled Grenade launcher\n";
			vLabel += "-RG6, 6 barrel grenade launcher\n";
			vLabel += "-Pistol\n";
			vLabel += "-SPAS 12, Pump action 12 guage shotgun\n";
			vLabel += "-Dragunov, the iconic Russian Army Sniper Rifle, .50 cal\n\n\n";
			vLabel += "Upgrade Now & join the revolution comrade!\n\n\n";
			
			pOffSetY = 280;
			
			pChoices = new string[2];
			pChoices[0] = "Buy Now";
			pChoices[1] = "Back";
			pAllowed = new bool[2];
			pAllowed[0] = true;
			pAllowed[1] = true;		
			
			if (vButChosen == "Back"){pMenuState = "Splash";}
			if (vButChosen == "Buy Now"){
				Application.OpenURL("http://market.android.com/details?id=com.melvatro.russiasarmy");
				pMenuState = "Splash";
			}
			break;	
			
		case "More Games":
			if(gAndroid){
				Application.OpenURL("http://market.android.com/details?id=Melvatro");
			} else {
				Application.OpenURL("http://www.melvatro.example/games.php");
			}
			pMenuState = "Splash";
			break;	
			
		case "Resolution":
			Resolution[] pResList = Screen.resolutions;
			string[] pChoiceList;	
			
			pChoiceList = new string[6];
			pChoiceList[0] = "640x480";
			pChoiceList[1] = "800x600";
			pChoiceList[2] = "1024x768";
			pChoiceList[3] = "1200x720";
			pChoiceList[4] = "1440x900";
			pChoiceList[5] = "Back";
			
			// Entries are indexes into pChoiceList. Only resolutions both listed here and reported
			// by Screen.resolutions become buttons, each once.
			int[] vSupportedResNums = new int[pChoiceList.Length];
			int vActuals = 0;
          	// Each reported resolution is formatted as width x height to compare with the fixed
          	// strings; if 800x600 is reported twice along with 1024x768, vSupportedResNums starts
          	// {1, 2} and vActuals is 2.
          	for (int i = 0; i < pResList.Length; i++){
				string vRes = string.Empty + pResList[i].width + "x" + pResList[i].height;
				for (int j = 0; j < pChoiceList.Length; j++){
					// The search covers only the vActuals filled slots, because unused slots hold
					// 0 and would otherwise make 640x480 look already added.
					if(vRes == pChoiceList[j] && System.Array.IndexOf(vSupportedResNums, j, 0, vActuals) < 0){
						vSupportedResNums[vActuals]= j;
						vActuals++;
					}
				}

			}
			// One extra slot holds Back, so with no match the menu shows only Back.
			pChoices = new string[vActuals + 1];
			pAllowed = new bool[vActuals + 1];
			for(int i = 0; i < vActuals; i++){
				pChoices[i] = pChoiceList[vSupportedResNums[i]];
				pAllowed[i] = true;
			}
			pChoices[vActuals] = "Back";
			pAllowed[vActuals] = true;

			switch(vButChosen){
			case "640x480":
				// Each size is applied in full-screen mode before returning to Options.
				Screen.SetResolution(640,480,true);
				pMenuState = "Options";
				break;
			case "800x600":
				Screen.SetResolution(800,600,true);
				pMenuState = "Options";
				break;
			case "1024x768":
				Screen.SetResolution(1024,768,true);
				pMenuState = "Options";
				break;	
			case "1200x720":
				Screen.SetResolution(1200,720,true);
				pMenuState = "Options";
				break;
			case "1440x900":
				Screen.SetResolution(1440,900,true);
				pMenuState = "Options";
				break;
			case "Back":
				pMenuState = "Options";
				break;
			}
			break;	

		case "Quality":
			pChoices = new string[7];
			pChoices[0] = "Fantastic";
			pChoices[1] = "Beautiful";
			pChoices[2] = "Good";
			pChoices[3] = "Simple";
			pChoices[4] = "Fast";
			pChoices[5] = "Fastest";
			pChoices[6] = "Back";
			
			pAllowed = new bool[7];
			pAllowed[0] = true;
			pAllowed[1] = true;
			pAllowed[2] = true;
			pAllowed[3] = true;
			pAllowed[4] = true;
			pAllowed[5] = true;
			pAllowed[6] = true;
			

			switch(vButChosen){
			case "Fantastic":
				QualitySettings.currentLevel = QualityLevel.Fantastic;
				pMenuState = "Options";
				break;
			case "Beautiful":
				QualitySettings.currentLevel = QualityLevel.Beautiful;
				pMenuState = "Options";
				break;
			case "Good":
				QualitySettings.currentLevel = QualityLevel.Good;
				pMenuState = "Options";
				break;	
			case "Simple":
				QualitySettings.currentLevel = QualityLevel.Simple;
				pMenuState = "Options";
				break;
			case "Fast":
				QualitySettings.currentLevel = QualityLevel.Fast;
				pMenuState = "Options";
				break;
			case "Fastest":
				QualitySettings.currentLevel = QualityLevel.Fastest;
				pMenuState = "Options";
				break;	
			case "Back":
				pMenuState = "Options";
				break;	
			}
			break;	
			
		case "Login":

			vLabel = "Give youself a nickname";

			pOffSetY = 70; 
			// Naming the field and focusing it on every pass keeps keyboard input on the nickname
			// box.
			GUI.SetNextControlName("MyTextField");							
			// LimitTheString keeps only ASCII letters and digits from the first 15 characters, so
			// spaces and symbols vanish as they are typed.
			pInputText = LimitTheString(GUI.TextField(new Rect(vLeftishX, vTopishY - vSize - vSpacing, vLeft, vSize), pInputText),15);
			GUI.FocusControl("MyTextField");
			
			pChoices = new string[2];
			pChoices[0] = "Log in";
			pChoices[1] = "Back";

			pAllowed = new bool[2];
			pAllowed[0] = true;
			pAllowed[1] = true;
			
			// Holding Return submits just like the button.
			if (vButChosen == "Log in" || Input.GetKey(KeyCode.Return)){
				// A name containing either blocked word, in any letter case, is cleared before
				// cleaning and the length check.
				if (ContainsString(pInputText.ToLower(),"melvatro") || ContainsString(pInputText.ToLower(),"admin")){
					pInputText = string.Empty;
				}
				pInputText = ProfanityScript.CleanRudeness(pInputText);
				// Needs at least two non-space characters; on success the name is saved, the
				// buttons cleared and the connection started while the state shows Waiting.
				if(LongEnough(pInputText)){
					PlayerPrefs.SetString("RussiasArmyName",pInputText);
					pChoices = new string[0];
					pMenuState = "Waiting";
					usePhoton.ConnectToServer(pInputText);
				}
			}
			
			if (vButChosen == "Back"){pMenuState = "Splash";}
			break;	
		
		case "Waiting":
			vLabel = "Please wait, connecting...";

			pOffSetY = 70; 
			
			pChoices = new string[1];
			pChoices[0] = "Stop";	
			pAllowed = new bool[1];
			pAllowed[0] = true;
			
			// Stop is the only exit from Waiting within this method; it disconnects and returns to
			// Splash.
			if (vButChosen == "Stop"){
				usePhoton.DisconnectFromServer();
				pMenuState = "Splash";
			}
			
			break;
		
		case "Pre-lobby":
			vLabel = "Loading rooms";
			pOffSetY = 70; 	
			
			pChoices = new string[1];
			pChoices[0] = "Back";	
			pAllowed = new bool[1];
			pAllowed[0] = true;	
			
			if(vButChosen == "Back"){
				usePhoton.DisconnectFromServer();
			}
		
			break;
		
		case "Lobby":
			// Room names double as button labels; any name containing FULL is drawn as a locked
			// label instead of a button.
			string[] pRooms = usePhoton.ShowRooms();
			int pSize = pRooms.Length + 1;
			pChoices = new string[pSize];
			pAllowed = new bool[pSize];
			for(int i = 0; i < pRooms.Length; i++){
				pChoices[i] = pRooms[i];
				if(ContainsString(pRooms[i],"FULL")){
					pAllowed[i] = false;
				} else {
					pAllowed[i] = true;
				}
			}
			pChoices[pRooms.Length] = "Back";	
			pAllowed[pRooms.Length] = true;	
					
			if(vButChosen == "Back"){
				pMenuState = "Splash";
				usePhoton.DisconnectFromServer();
			} else if (vButChosen != "Null"){
				// The clicked label is matched back to its room index for usePhoton.JoinRoom.
				for(int i = 0; i < pRooms.Length; i++){
					if(vButChosen == pRooms[i]){
						pMenuState = "loading";
						usePhoton.JoinRoom(i);
					}
				}
			}
			
		break;
		
		}
		

		// The label's top sits pOffSetY above the first button, and the buttons stack one vSize +
		// vSpacing step apart.
		GUI.Label(new Rect(vLeftishX, vTopishY - pOffSetY, vLeft, Screen.height), vLabel);
		// Reset before drawing, so a click is seen only on the pass after it and then cleared.
		vButChosen = "Null";
		for (int i=0; i<pChoices.Length; i++){
			Rect vButton = new Rect(vLeftishX, vTopishY + ( i * (vSize + vSpacing) ), vLeft, vSize);
			if (pAllowed[i]){
				if (GUI.Button(vButton, pChoices[i])) {
					vButChosen = pChoices[i];
				}
			} else {
				// Disallowed entries use the skin's LockedButton style and cannot be clicked.
				GUI.Label(vButton, pChoices[i], "LockedButton");
			}
		}
		
		if (gAndroid){
			// On Android the back key quits from Splash and returns to Splash from any other
			// state.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				if(pMenuState == "Splash"){
					Application.Quit();
				} else {
					pMenuState = "Splash";
				}
			}
		}
		
	}
	
	/// <summary>
	/// Walks only the first nNum positions and keeps ASCII letters and digits, so the result is at
	/// most nNum long; for example, "Ab c!9" with 15 gives "Abc9". nString must not be null.
	/// </summary>
	public static string LimitTheString(string nString, int nNum){
		string vString = string.Empty;
		for(int i = 0; i < nNum; i++){
			if(nString.Length > i && nString[i] != '\n'){
				if ((nString[i] >= 'a' && nString[i] <= 'z') || 
					(nString[i] >= 'A' && nString[i] <= 'Z') ||
					(nString[i] >= '0' && nString[i] <= '9')){
					vString += nString[i];
				}
			}
		}		
		return vString;
	}
	
	/// <summary>
	/// Counts characters other than spaces and needs at least two, so "a" and " a " fail while "ab"
	/// passes.
	/// </summary>
	public static bool LongEnough(string nString){
		int vInt = 0;
		for(int i = 0; i < nString.Length; i++){
			if(nString[i] != ' '){
				vInt++;
			}
		}
		if(vInt > 1){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Scans for nKey while tracking how many key characters are matched so far. A mismatch
	/// restarts the count at 1 if the character equals the key's first character, otherwise at 0.
	/// For example, "xmelvatro" contains "melvatro". nKey must not be empty.
	/// </summary>
	public static bool ContainsString(string nString, string nKey){
		int vInt = 0;
		for(int i = 0; i < nString.Length; i++){
			if(nKey[vInt] == nString[i]){
				vInt++;
				if(vInt == nKey.Length){
					return true;
				}
			}else if(nKey[0] == nString[i]){
				vInt = 1;
			}else{
				vInt = 0;
			}
		}
		return false;
	}
	
	
	
}
