/*
 * Runs the local player in a networked shooter. HeaveHo must run before the first Update. It
 * resets the other game systems, caches components, publishes this object as gGoody and calls
 * MyReset, which picks a spawn and refills ammo. Each frame, Update either plays the death camera
 * or runs LiveToFight: read keyboard, mouse or touch input, move a CharacterController, place the
 * main camera and gun model, fire, and send position and hit tallies through usePhoton at timed
 * rates. Per-gun data lives in parallel arrays indexed by pWeapon, so every one must match pGuns
 * in length and order. Static members let other scripts reach the single live player.
 */
using System.Collections;
using UnityEngine;


public class goodyScript : MonoBehaviour
{
	/// <summary>
	/// Set by Hurt to the attacker's object, or to this object when the attacker is unknown.
	/// DeathAnim aims the camera at it.
	/// </summary>
	private GameObject pGrudge; //Who killed you?
	private bool pDead;
	/// <summary>
	/// Death camera target. Swoon sets it 1 unit above the nearest ground below the player.
	/// </summary>
	private Vector3 pKissTheCarpet;
	private Camera pCamera; //So you can see the damn game you moron!
	public int pID; //ID from the master/things
	/// <summary>
	/// GoodMUS adds nFrame*pMUSRate each frame and sends at 1, so at rate 5 a position goes out
	/// about every 0.2 s.
	/// </summary>
	private float pMUSSteps;
	public string pName = string.Empty; //I need a nickname ^_^
	private float pMUSRate = 5f; //Send a message 5 times a second ^_^
	/// <summary>
	/// Tallies sent by GunMus. "shots" counts rays fired; every other key is a baddy pID as a
	/// string, holding damage dealt since the last send.
	/// </summary>
	private Hashtable pGotchas;
	/// <summary>
	/// Most weapons set this to 1 on firing so GunMus sends on the next frame; ak47 leaves it to
	/// the pgmusrate timer.
	/// </summary>
	private float pgmustime;
	private float pgmusrate = 5f;
	private int[] pGotchashurts = null;
	
	/// <summary>
	/// Velocity. Move applies pMom*nFrame each frame, and BangRecoil adds impulses to it.
	/// </summary>
	private Vector3 pMom; //Momentum
	private CharacterController pController; //There's always order \o/
	/// <summary>
	/// Ground grace timer. It is set to 0.1 on floor contact and counts down in the air; while it
	/// is above 0, jumping and steering still work, for example for 0.1 s after running off an
	/// edge.
	/// </summary>
	private float pHitFloor = 0; //0 ; I love you
	
	public Vector3 pos; //Xyz
	public Vector3 rot; //xyZ

	//key controls
	string pOldKey;
	
	//guns for guns!
	public int pWeapon;
	/// <summary>
	/// DoGuns, AimGun and OnGUI compare these exact strings, so renaming one changes behaviour.
	/// </summary>
	private string[] pGuns = new string[]
	{
		"pistol" , "spas12" ,"ak47" , "rg6", "rpg" ,"dragunov"
	};
	/// <summary>
	/// Z offset the gun model jumps to on each shot; WiggleGuns eases it back.
	/// </summary>
	private float[] pGunBacks = new float[]
	{
		-0.3f , -0.5f , -0.1f , -0.5f , -2 , -1.5f
	};
	/// <summary>
	/// Seconds between shots for each gun, used by DoGuns.
	/// </summary>
	private float[] pWaits = new float[]
	{
		0.25f , 0.5f , 0.1f , 0.5f , 1 , 1
	};
	/// <summary>
	/// Scales the random recoil added to rot after a shot; a larger value gives more kick.
	/// </summary>
	private float[] pAccuracies= new float[]
	{
		0.2f , 0.8f , 0.6f , 0.7f , 1 , 0.8f
	};
	/// <summary>
	/// Damage per ray. spas12 fires 8 rays, so up to 40 per trigger pull.
	/// </summary>
	private int[] pHurts = new int[]
	{
		12 , 5 , 10, 30 , 30 ,36
	};
	/// <summary>
	/// pWaitGun is a clock that only advances while a gun is waiting. pOldWaitGun is its value at
	/// the last shot, so their difference is the time since that shot.
	/// </summary>
	private float pWaitGun;
	private float pOldWaitGun;
	public GameObject pReloadPrefab;
	public GameObject pDecalPrefab;
	
	
	private Transform pGunMod;
	private gunScript pGunScript;
	/// <summary>
	/// Reserve rounds for each gun; pFulls holds rounds in the magazine and pChambers the magazine
	/// capacity.
	/// </summary>
	private int[] pLoaded;
	private int[] pFulls;
	private int[] pChambers;
	
	/// <summary>
	/// Bob phase in degrees, advanced by forward speed and reversed by backward speed.
	/// </summary>
	private float pticker = 0; //5the gun wiggle, it goes backwards!
	/// <summary>
	/// Seconds left on the death camera, started at 15 by Swoon. OnGUI shows it, and DeathAnim
	/// calls Die when it goes below 0.
	/// </summary>
	private float pDeathCounter = 0; //Silent Scream

	/// <summary>
	/// Resting local gun position for each weapon, the target that WiggleGuns eases toward.
	/// </summary>
	Vector3[] pGunPoses = new Vector3[]
	{
		new Vector3( .4f , -0.8f , 0.8f ),
		new Vector3( .4f , -0.7f , 0.5f ),
		new Vector3( .4f , -0.7f , 0.5f ),
		new Vector3( .4f , -0.5f , 0.5f ),
		new Vector3( .4f , -0.8f , 1 ),
		new Vector3( .5f , -0.7f , 0.7f )
	};
	
	private Vector3 pGunPos;
	
	/// <summary>
	/// Low start pose the gun jumps to on Reload and on an rpg shot, before easing back up.
	/// </summary>
	Vector3[] pgunrelposes = new Vector3[]
	{
		new Vector3( -2 , -2 , -0.5f ),
		new Vector3( -2 , -6 , -0.5f ),
		new Vector3( -2 , -4 , 0.5f ),
		new Vector3( -2 , -4 , -0.5f ),
		new Vector3( -2 , -4 , -0.6f ),
		new Vector3( -2 , -4 , -0.5f )
	};

	private Vector3 pguntarpos; 
	private bool pAimTog; //Are you aiming? Got a gun for exploding your friends.

	public GUISkin pSkin; //This ^_^
	
	//Dial a phrase
	private bool pTalkTog = false;
	private string pTalk = string.Empty;
	public Texture pLogoTex; //For the bottom right of desktop screens
	public Texture pTargetTex; //For the lil circle in the middle
	public Texture pHurtTex; //For when you've been hurt
	public Texture pSniperTex; //For a nicer sniper texture woot!
	
	/// <summary>
	/// Degrees relative to view yaw, used to rotate the hurt texture toward the attacker.
	/// </summary>
	private float pHurtAng; //Where the hit came from
	/// <summary>
	/// Set to 0.5 by Hurt. OnGUI draws the hurt texture while it is 0 or more and counts it down;
	/// Consussion shakes while it is above 0.1.
	/// </summary>
	private float pHurtFade; //It'll hurt more next time you're hit

	private int pKillerID; //See who you got revenge on

	/// <summary>
	/// Six '.'-separated entries built by SortWeapons; OnGUI splits on '.', so a gun name
	/// containing '.' would shift the buttons.
	/// </summary>
	private string pweaphud = string.Empty; //Lil box of all your guns
	private AudioSource pScream; //WTF does this do?!?

	/// <summary>
	/// Flips sign every frame in CheatFinder. pLives holds real health plus this value, and real
	/// health is pLives - pCheatFlick.
	/// </summary>
	int pCheatFlick;
	int pOldLives;
	float pCheatTime;
	/// <summary>
	/// Found lazily by DoCams; static, so every script shares the same camera object.
	/// </summary>
	public static GameObject gCam; //I've got 99 problems and my camera is one!
	public static goodyScript gGoody; //moi version


	/// <summary>
	/// Four message lines, newest first, shifted by Feedback.
	/// </summary>
	public static string[] gFeedback=new string[] // Feedback for feeders!
	{
		string.Empty , 
		string.Empty , 
		string.Empty , 
		string.Empty 
	};//Whoaaa a lot of strings!

	private static int pLives; //Initially 100%
	private static int pScore; //This makes the world go round!
	/// <summary>
	/// Kept equal to pScore*327 by UpdateScore; SubmitScores sends 0 when the two disagree.
	/// </summary>
	private static float pOldScore; //Making sure we have a nice factor

	/// <summary>
	/// Request started by SubmitScores; OnGUI polls isDone.
	/// </summary>
	private WWW pDownload;
	private bool pSubmitting;
	private string pDeadState = "start";
	
	public Texture2D pControllerTex; //the controller and stuffs ftw
	public Texture2D pControllerJumpTex; //jump!
	public Texture2D pControllerShootTex; //shoooot!
	public Texture2D pControllerZoomTex; //it's british zoom!
	private bool gFwds; //moves you forward
	private bool gBwds; //and back
	private bool gTurnLeft; //saw that movie jerry
	private bool gTurnRight; //unfortunately!
	private bool gLeft; //left 
	private bool gRight; //right
	private bool gFiring; //I've gotta gun!
	private bool gJumping; //I'm jumping for joy
	
	/// <summary>
	/// Screen-pixel rects with GUI's top-left origin; GetDroidInputs flips touch y to match.
	/// </summary>
	Rect pShootRect; //HAPPY MELTDOWN
	Rect pShootLeftRect; //left sided controls. people like options!
	Rect pZoomRect; //this is a zoom
	Rect pLookRect; //look around
	Rect pWalkRect; //where was I
	Rect pJumpRect; //hmm...
	/// <summary>
	/// Remembers that the zoom rect was touched last frame, so a held touch toggles aim only once.
	/// </summary>
	Rect pOldControllerRect; //ghost of ctrl's
	
	private float pSensitivity; //good for shooting


	private void Start()
	{
		//dementia
		pLookRect = new Rect( 0 , 0 , Screen.width , Screen.height);
		// Built once from the screen size at Start.
		pWalkRect = new Rect( 40 , Screen.height - 240 , 200 , 200 );
		// Middle 20% of the walk pad: a 200 px pad gives a 40 px square starting 80 px in.
		pJumpRect = new Rect( pWalkRect.xMin + pWalkRect.width*0.4f , pWalkRect.yMin + pWalkRect.height*0.4f , pWalkRect.width*0.2f , pWalkRect.height*0.2f );
		pShootRect = new Rect( Screen.width - 140 , Screen.height - 140 , 100 , 100 );
		pShootLeftRect = new Rect( 10 , Screen.height - 300 , 60 , 60 );
		pZoomRect = new Rect( pShootRect.xMax - 30 , Screen.height - 300 , 60 , 60 );	
		
		//Making things nicer
		pSensitivity = titleMenuScript.gMouseSensitivity*2;
		// Sensitivity is twice the menu setting, with a floor of 0.1.
		if(pSensitivity < 0.1f) pSensitivity = 0.1f;//bit too small, I know
	}

	public void HeaveHo( int nID , string nname ) //Where you come to life! :D
	{
		pSubmitting = false;
		gFeedback = new string[]{ string.Empty , string.Empty , string.Empty , string.Empty };
		baddyScript.ResetBaddies();
		pickUpScript.ResetPickUps();
		projectorScript.ResetProjectors();
		doorScript.ResetDoors();
		gGoody = this; //Because I have to be me

		// Cached here because LiveToFight uses these every frame, which is why HeaveHo must come
		// first.
		pController = GetComponent("CharacterController") as CharacterController;
		pGunMod = transform.Find( "gun" );
		pGunScript = pGunMod.GetComponent( "gunScript" ) as gunScript;
		pScream = GetComponent( "AudioSource" ) as AudioSource;

		// Keeps the player across scene loads.
		DontDestroyOnLoad( this ); //No matter what don't destroy me! I'll kill my friends >:D

		pID = nID;
		pName = string.Empty + nname;
		if(!titleMenuScript.gAndroid) Screen.lockCursor = true;
		
		Feedback( "Welcome to Russias's Army ,comrade " + pName );
		// "shots" is seeded because GunMus casts pGotchas["shots"] to int without a null check.
		pGotchas = new Hashtable();
		pGotchas.Add( "shots" , 0 );

		MyReset();
	}

	private void MyReset()
	{	
		pCheatTime = 0; pOldKey = string.Empty; pDead = false;
		pGunMod.gameObject.active = true;
		
		Vector3[] spawns = new Vector3[] 
		{
			new Vector3( 1021.5f , 9 , 1072.5f ) ,
			new Vector3( 1110.5f , 28.1f , 1195 ) ,
			new Vector3( 1344.4f , 1.8f , 1385.4f ),
			new Vector3( 630.1f , 3.3f , 1384.2f ),
			new Vector3( 812.2f , 17.0f , 1140.1f ),
			new Vector3( 1016.3f , 24.1f , 1193.0f ),
			new Vector3( 1266.3f , 0.8f , 867.9f),
			new Vector3( 798.5f , 20.9f , 930.1f ),
			new Vector3( 615.7f , 18.5f , 940.8f )
		};

		Vector3[] turns = new Vector3[]
		{
			new Vector3( 3.5f , -433.3f , 0f ),
			new Vector3( 5.4f , -88.5f , 0f ),
			new Vector3( 4.5f , 249.5f , 0f ),
			new Vector3( -8.4f , 137.1f , 0f ),
			new Vector3( 2.7f , 170.1f , 0f ),
			new Vector3( 11.2f , 583.6f , 0f ),
			new Vector3( 4.5f , 698.5f , 0f ),
			new Vector3( 11.2f , 1126.3f , 0f),
			new Vector3( 6.1f , 1149.0f , 0f)
		};
		// One index picks both spawn and facing, so spawns and turns must have the same length;
		// the player is raised 2 units above the spawn point.
		int rnd = Random.Range( 0 , turns.Length );
		transform.position = spawns[ rnd ] + new Vector3( 0 , 2 , 0 );
		pos = transform.position;
		rot = turns[ rnd ];

		pLoaded = new int[]{ 54 , 24 , 140 , 18 , 12 , 12};
		pFulls = new int[]{ 8 , 6 , 28 , 6 , 1 , 30 };
		pChambers = new int[]{ 8 , 6 , 28 , 6 , 1 , 30 };
	
		// Starts on ak47 (index 2). Reload on a full magazine loads 0 rounds but still plays its
		// effect and sets the gun poses.
		pWeapon = 2 ; pWaitGun = pWaits[ pWeapon ] ; pOldWaitGun = 0;
		Reload();

		// Health is stored as 102 with flick 2, so it shows as 100; pOldLives holds the real 100
		// that CheatFinder compares.
		pLives = 100 + 2; pOldLives = pLives - 2; pCheatFlick = 2;
		pScore = 0; pOldScore = 0;
		pKillerID = 0;

		pMom = new Vector3( 0 , 0 , 0 );

		pAimTog = false;
	}

	void OnGUI()
	{
		GUI.skin = pSkin;
		string[] weaps = pweaphud.Split( char.Parse( "." ) );
		
		for( int i = 0 ; i < pGuns.Length ; ++i )
		{
			// Clicking a row switches to that gun if CheckWeapon accepts it, then reloads.
			if( GUI.Button( new Rect( 5 , 20 + i*17 , 200 , 15) , weaps[ i ] ) )
			{
				if(i < pGuns.Length)
					if(CheckWeapon( i ))
					{
						Reload();
					}
			}
		}
		
		Vector2 centered = new Vector2(Screen.width/2,Screen.height/2);
		if(pDead)
		{
			if(!pSubmitting)
			{
				GUI.Box( new Rect( Screen.width - 110 , 10 , 100 , 40) , "HEALTH: " + 0 + "\nSCORE: " + pScore );
				if( GUI.Button( new Rect( Screen.width - 110 , 60 , 100 , 30) , "Disconnect" ) )
				{
					Die();
				}
				if( GUI.Button( new Rect( Screen.width - 110 , 100 , 100 , 30) , "Submit" ) )
				{
					SubmitScores();
				}
				if(GUI.Button(new Rect(Screen.width - 110,140,100,30),"Re-Play"))
				{
					MyReset();
				}
				GUI.Label( new Rect( Screen.width - 110 , 180 , 100 , 30) , string.Empty + (int)pDeathCounter );
			} 
			else if(pDownload.isDone)
			{
				Application.OpenURL("http://scores.example/gameheroes.php?game=russiasarmynextgen");
				enabled = false;
				Die();
			} 
			else 
			{
				GUI.Label( new Rect( Screen.width - 110 , 60 , 100 , 30) , "Submitting..." );
			}
		}
		else
		{
			// Health is shown without the pCheatFlick offset.
			GUI.Box( new Rect( Screen.width - 110 , 10 , 100 , 40) , "HEALTH: " + ( pLives - pCheatFlick ) + "\nSCORE: " + pScore );
			int rad = 64;
			if( pHurtFade >= 0 )
			{
				pHurtFade -= Time.deltaTime;
				// Rotates the GUI around the screen centre so the hurt texture points at the
				// attacker; the matrix reset keeps later controls upright.
				GUIUtility.RotateAroundPivot( pHurtAng , centered );
				GUI.DrawTexture( new Rect( centered.x - rad , centered.y - rad , rad*2 , rad*2 ) , pHurtTex , ScaleMode.ScaleToFit , true );
				GUI.matrix = Matrix4x4.identity;


			} 
			rad = 16;
			if( pAimTog ) 
			{
				if(pGuns[pWeapon] == "dragunov")
				{
					// The scope overlay is twice as wide as it is tall. fakeX is the screen height
					// unless the aspect ratio exceeds 2: at 1920x1080 the rect is 2160x1080,
					// overhanging each side by 120 px.
					float X = Screen.width;
					float Y = Screen.height;
					float fakeX = Y;
					
					if(X/Y > 2) 
					{
						fakeX = X/2;
					} 
					GUI.DrawTexture( new Rect( centered.x - fakeX , centered.y  - (fakeX/2) , fakeX*2 , fakeX ) , pSniperTex );
				} 
				else 
				{
					GUI.DrawTexture( new Rect( centered.x - rad , centered.y - rad , rad*2 , rad*2 ) , pTargetTex , ScaleMode.ScaleToFit , true );
				}
			}
			else
			{
				GUI.DrawTexture( new Rect( centered.x - rad*2 , centered.y - rad*2 , rad*4 , rad*4 ) , pTargetTex , ScaleMode.ScaleToFit , true );
			}
		}
		
		string feedwritout = string.Empty +
				gFeedback[ 0 ] + "\n" +
				gFeedback[ 1 ] + "\n" +
				gFeedback[ 2 ] + "\n" +
				gFeedback[ 3 ];
		int leftie = 10; if(!titleMenuScript.gAndroid)
		{
			GUI.Box( new Rect( leftie , Screen.height - 150 , 400 , 120 ) , feedwritout );
			GUI.DrawTexture( new Rect( Screen.width - 256 , Screen.height - 256  , 256 , 256 ) , pLogoTex );
		}
		else
		{
			leftie = 250;
			GUI.Label( new Rect( leftie , Screen.height - 150 , 400 , 120 ) , feedwritout );
		}
		if(pTalkTog)
		{
			GUI.SetNextControlName("MyTextField");
			// Text field limited to 40 characters.
			pTalk = GUI.TextField( new Rect( leftie , Screen.height - 190 , 350 , 30 ) , pTalk , 40 );
			GUI.FocusControl("MyTextField");
			Event e = Event.current;
			bool enter = e.keyCode == KeyCode.Return;
			if( enter || GUI.Button( new Rect( 360 + leftie , Screen.height - 50 , 40 , 30 ) , "Send" ))
			{
				// The local feed shows the raw line; the network copy goes through
				// ProfanityScript.CleanRudeness.
				pTalk = string.Empty + pName + ": " + pTalk;
				Feedback( pTalk );
				usePhoton.SubmitTalk(ProfanityScript.CleanRudeness(pTalk));
				pTalk = string.Empty;
				pTalkTog = false;
			}
		}
		else
		{
			if( GUI.Button( new Rect( 360 + leftie, Screen.height - 50 , 40 , 30 ) , "Chat" ))
			{
				pTalkTog = true;
			}
		}
		if(titleMenuScript.gAndroid)
		{
			// Touch controls are drawn at 0.7 alpha, then the colour is restored for later GUI.
			GUI.color = new Color( 1 , 1 , 1 , 0.7f );
			GUI.DrawTexture( pWalkRect , pControllerTex );
			GUI.DrawTexture( pJumpRect , pControllerJumpTex );
			GUI.DrawTexture( pShootRect , pControllerShootTex );
			GUI.DrawTexture( pShootLeftRect , pControllerShootTex );
			GUI.DrawTexture( pZoomRect , pControllerZoomTex );
			GUI.color = new Color( 1 , 1 , 1 , 1 );
		}
	}


	void GetDroidInputs()
	{
		// Flags are cleared and rebuilt from every touch, so a later touch overwrites earlier
		// ones.
		gFiring = false;
		gFwds = false;
		gBwds = false;
		gTurnLeft = false;
		gTurnRight = false;
		gLeft = false;
		gRight = false;
		gJumping = false;
		
		Vector2 point;
		bool walk = false , look = false;
		
		if(Input.touches.Length > 0)
		{
			for(int i = 0 ; i < Input.touches.Length ; ++i)
			{
				Touch a = Input.GetTouch(i);
				// Touch y counts from the bottom; flipped to match the GUI rects.
				point = new Vector2(a.position.x,Screen.height-a.position.y);
				walk = pWalkRect.Contains(point);
				look = pLookRect.Contains(point);
				
				Vector3 delta = a.deltaPosition;

				if(walk)
				{
					// A direction counts only beyond a sixth of the pad from its centre (33 px in
					// a 200 px pad). The jump square reaches just 20 px from centre, so touching
					// it causes no movement.
					gFwds = point.y < pWalkRect.center.y - pWalkRect.height/6;
					gBwds = point.y > pWalkRect.center.y + pWalkRect.height/6;
					gLeft = point.x < pWalkRect.center.x - pWalkRect.width/6;
					gRight = point.x > pWalkRect.center.x + pWalkRect.width/6;
				} 
				else if(look)
				{
					// pLookRect covers the whole screen, so any touch outside the walk pad,
					// including on the fire buttons, also turns the view; aiming slows turning to
					// 0.4.
					float mulie = 1;
					if(pAimTog) mulie = 0.4f;
					rot.y += delta.x*mulie*pSensitivity;
					rot.x += -delta.y*mulie*pSensitivity;
					if(rot.x > 90) rot.x = 90; else if(rot.x < -90) rot.x = -90;
				}

				// Fire takes priority; jump registers only when the touch is not on a fire button.
				if(pShootRect.Contains(point) || pShootLeftRect.Contains(point)) gFiring = true;
				else if(pJumpRect.Contains(point)) gJumping = true;
				if(pZoomRect.Contains(point))
				{
					if(pOldControllerRect != pZoomRect)
					{
						pAimTog = !pAimTog;
						pOldControllerRect = pZoomRect;
					}
				} 
				else 
				{
					pOldControllerRect = new Rect(0,0,0,0);
				}
			}
		}
		else 
		{
			pOldControllerRect = new Rect(0,0,0,0);
		}
	}


	void Update()
	{
		float nFrame = Time.deltaTime; //Allow me to living a in a fixed function world, nFrame for fixed

		//action!
		if( pDead )
		{
			DeathAnim( nFrame );
		}
		else
		{
			LiveToFight( nFrame );
			// Skipped when LiveToFight has just killed the player.
			if( !pDead ) CheatFinder( nFrame);
		}
		
		baddyScript.LookAtName();
		
	}
	
	void CheatFinder( float nFrame )
	{
		// Example: pLives 102, flick 2, pOldLives 100. The match restores 100; flick becomes -2,
		// pOldLives 100 and pLives 98. Next frame 98-(-2)=100 matches again, so pOldLives always
		// equals real health. A pLives change that Hurt did not make breaks the match and calls
		// FuckOffCheat.
		if( pOldLives == pLives - pCheatFlick && pCheatFlick != 0 )
		{
			pLives -= pCheatFlick;
				
		} 
		else 
		{
			FuckOffCheat();
		}
		pCheatFlick = -pCheatFlick;
		pOldLives = pLives;
		pLives += pCheatFlick;
		pCheatTime += nFrame;
		// Every 5 seconds, a server time under 4000 also calls FuckOffCheat.
		if(pCheatTime > 5)
		{
			if(usePhoton.GetServerTime() < 4000)
				FuckOffCheat();
			pCheatTime = 0;
		}
	}

	private void LiveToFight( float nFrame )
	{
		JustOneKey();
		if(!titleMenuScript.gAndroid) Screen.lockCursor = !pTalkTog;


		// Order matters: DoCams sets the camera before DoGuns casts rays from it, and Consussion's
		// shake comes after DoCams, so the next frame overwrites it.
		MouseRot();
		ChooseGun();
		GetInputs();
		if(!pTalkTog)
			Move( nFrame );
		DoCams( nFrame );
		GoodMUS( nFrame );
		GunMus( nFrame );
		if(!pTalkTog)
			DoGuns( nFrame );
		AimGun( nFrame );
		Consussion();
	}

	private void JustOneKey()
	{
		// Only one key counts, in the priority r, m, tab, t, shift, escape; actions fire only when
		// that key changes, so holding one does not repeat it.
		string key = string.Empty;
		if(Input.GetKey("r")) key = "r";
		else if(Input.GetKey("m")) key = "m";
		else if(Input.GetKey("tab")) key = "tab";
		else if(Input.GetKey("t")) key = "t";
		else if(Input.GetKey("left shift") || Input.GetKey("right shift")) key = "shift";
		else if(Input.GetKey("escape")) key = "escape";
		//all the exclusive events
		if(pOldKey != key) 
		{
			if(key == "r") Reload();
			else if(key == "m") Feedback(baddyScript.GetBadNames()+pName);
			else if(key == "t")
			{
				if(!pTalkTog)
				{
					pTalkTog = true;
					pTalk = string.Empty;
				}
			} 
			else if(key == "tab")
			{
				pTalkTog = !pTalkTog;
				pTalk = string.Empty;
			}
			else if(key == "shift") pAimTog = !pAimTog;
			else if(key == "escape") Hurt(1000,pID);
		}
		// Escape deals 1000 damage credited to the player's own pID.
		pOldKey = key;
	}


	private void DeathAnim( float nFrame )
	{
		if(!titleMenuScript.gAndroid) Screen.lockCursor = false;
		// Moves a fraction nFrame of the remaining distance each frame, about 1.7% at 60 fps.
		gCam.transform.position += ( pKissTheCarpet - gCam.transform.position ) * nFrame;
		if( pGrudge != null ) gCam.transform.LookAt( pGrudge.transform.position , new Vector3( 0 , 1 , 0 ) );
		pDeathCounter -= nFrame;
		if( pDeathCounter < 0 )
		{
			Die();
		}
	}


	void GetInputs()
	{
		if(!titleMenuScript.gAndroid)
		{
			// While chatting, firing is cleared but the move flags keep their old values; Move is
			// skipped then.
			gFiring = false;
			if(!pTalkTog)
			{
				if(!titleMenuScript.gAndroid)
					gFiring = //Right Control |
					Input.GetKey(KeyCode.RightControl) || 
					//Left Control |
					Input.GetKey(KeyCode.LeftControl) ||
					//Left mouse button
					Input.GetKey(KeyCode.Mouse0);
				
				gFwds = Input.GetKey("up") ||
					Input.GetKey("w") ||
					Input.GetKey(KeyCode.Mouse1);
				gBwds = Input.GetKey("down") ||
					Input.GetKey("s");
				gTurnLeft = Input.GetKey("left");
				gTurnRight = Input.GetKey("right");
	
				gLeft = Input.GetKey("a");
				gRight = Input.GetKey("d");
				
				gJumping = Input.GetKey("space");//Space bar
			}
		} else 
		{
			GetDroidInputs();
		}
	}

	private void Move( float nFrame )
	{
		// Arrow keys turn at 180 degrees per second.
		float nMoveAm = 180 * nFrame;
		if( gTurnLeft )
		{
			rot.y -= nMoveAm;
		} 
		else if( gTurnRight )
		{
			rot.y += nMoveAm;
		}


		if( pHitFloor > 0 )
		{
			if( gJumping )
			{
				pMom.y = 35;
				pHitFloor = 0;
			}
			Vector3 moveWay = new Vector3( 0 , 0 , 0 );
			if( gFwds )
			{
				moveWay = transform.forward;
			} else if( gBwds )
			{
				moveWay = -transform.forward;
			}
			if( gLeft )
			{
				moveWay -= transform.right;
			} else if( gRight )
			{
				moveWay += transform.right;
			}

			// Normalizing keeps diagonal input from being faster.
			pMom += moveWay.normalized * nFrame * 100;
			// Four (1-nFrame) factors damp all axes. Input adds 100*nFrame per frame, so speed
			// settles near 100/4 = 25 units/s, and near 12.5 while aiming, which uses eight
			// factors.
			pMom *= 1 - nFrame;pMom *= 1 - nFrame;pMom *= 1 - nFrame;pMom *= 1 - nFrame;
			if(pAimTog) 
			{
				pMom *= 1 - nFrame; pMom *= 1 - nFrame; pMom *= 1 - nFrame; pMom *= 1 - nFrame;
			}
		} 
		else
		{
			// Airborne: gravity of 100 units/s² and no steering.
			pMom.y -= nFrame * 100;
		}

		pController.Move( pMom * nFrame );
		// The body turns only in yaw; pitch is applied to the camera alone.
		transform.rotation = Quaternion.Euler( new Vector3( 0 , rot.y , 0 ) );
		// The flags enum stringifies to "None" when nothing touches below.
		if( "" + ( pController.collisionFlags & CollisionFlags.Below ) != "None" )
		{
			pHitFloor = 0.1f;
		} 
		else if( pHitFloor > 0 )
		{
			pHitFloor -= nFrame;
		}

		pos = transform.position;
	}

	private void MouseRot()
	{
		if(!titleMenuScript.gAndroid)
		{
			float mulie = 3;
			if( pAimTog ) mulie *= 0.5f;
			if(!pTalkTog)
			{
				rot.y += Input.GetAxis( "Mouse X" ) * mulie * pSensitivity;
				rot.x -= Input.GetAxis( "Mouse Y" ) * mulie * pSensitivity;
				if( rot.x > 90 )
				{
					rot.x = 90;
				} else if( rot.x < -90 )
				{
					rot.x = -90;
				}
			}
		}
	}

	private void DoCams( float nframe ) 
	{
		// The first call only finds the camera; placement starts the next frame.
		if( gCam == null )
		{
			gCam = GameObject.Find( "Main Camera" );
			pCamera = gCam.GetComponent( "Camera" ) as Camera;
		} 
		else 
		{
			// Reparents the gun under the camera every frame with a fixed local rotation; the
			// camera sits 2 units above the player.
			pGunMod.parent = gCam.transform;
			pGunMod.localRotation = Quaternion.Euler( new Vector3( -90 , -90 , 0 ) );
			gCam.transform.rotation = Quaternion.Euler( rot );
			gCam.transform.position = transform.position + new Vector3( 0 , 2 , 0 );
		}
	}

	private void DoGuns( float nFrame )
	{
		WiggleGuns( nFrame ); //make em wiggle!!

		// Example, pistol (0.25 s): after a shot the difference is 0 and grows with pWaitGun until
		// it reaches 0.25, when firing is allowed again. Reload pushes pOldWaitGun 0.6 ahead, so
		// the next shot waits 0.85 s.
		float sinceShot = pWaitGun - pOldWaitGun;
		if( sinceShot > pWaits[ pWeapon ]*4 )
		{
			pOldWaitGun = pWaitGun;
			sinceShot = 0;
		}
		else if( sinceShot <= pWaits[ pWeapon ] ) //estimating as it's got to be fast
		{
			pWaitGun += nFrame;
		}
		if( sinceShot >= pWaits[ pWeapon ] ) //delaaaay
		{
			// An empty rpg reloads by itself without the trigger being pulled.
			if(pGuns[ pWeapon ] == "rpg" && pFulls[ pWeapon ] == 0)
			{
				Reload();
				return;
			}
			if( gFiring )
			{
				if( pFulls[ pWeapon ] > 0 )
				{
					pGunPos.z = pGunBacks[ pWeapon ];

					// Projectiles start 3 units ahead of the camera.
					Vector3 shootPos = gCam.transform.position + gCam.transform.forward * 3;
					
					
					//PEW PEW!
					switch( pGuns[ pWeapon ] )
					{
						case "pistol":
						
							pgmustime = 1; ShootRay( pHurts[ pWeapon ] );
							break;
						case "spas12":
							pgmustime = 1;
							for( int i = 0 ; i < 8 ; ++i )
							{
								ShootRay( pHurts[ pWeapon ] );
								// The integer Random.Range excludes its maximum, so each step is
								// -6 to 5 degrees. The spread builds up across the 8 rays, and
								// DoCams restores the view next frame.
								gCam.transform.Rotate( new Vector3( Random.Range( -6 , 6 ) , Random.Range( -6 , 6 ) , 0 ) );
							}
							break;
						case "ak47":
							ShootRay( pHurts[ pWeapon ] );
							break;
						case "rg6":
							pgmustime = 1;
							// The projectile is announced to the network, then spawned locally
							// under the player's own pID.
							usePhoton.SubmitRG6( shootPos , gCam.transform.eulerAngles );
							RG6Script.newRG6( shootPos , gCam.transform.eulerAngles , pID );
							break;
						case "rpg":
							pgmustime = 1;
							pGunPos = pgunrelposes[ pWeapon ] ;
							usePhoton.SubmitRPG( shootPos , gCam.transform.eulerAngles );
							RPGScript.newRPG( shootPos , gCam.transform.eulerAngles , pID );
							break;
						case "dragunov":
							pgmustime = 1;
							ShootRay( pHurts[ pWeapon ] );
							break;
						default :
							break;
					}
					pGunScript.Fire();
					pOldWaitGun = pWaitGun;
					// Recoil is an integer from -6 to 5, scaled by 0.3 while aiming and by
					// accuracy; kickX goes to pitch and kickY to yaw.
					float kickX = Random.Range( -6 , 6 );
					float kickY = Random.Range( -6 , 6 );
					if(pAimTog) {kickX *= 0.3f; kickY *= 0.3f;}
					rot += new Vector3( kickX * pAccuracies[ pWeapon ] , kickY * pAccuracies[ pWeapon ] , 0 );
					// SortWeapons refreshes the HUD and rebroadcasts the gun.
					pFulls[ pWeapon ] -= 1; SortWeapons();
				} else
				{//Gotta reload
					Reload();
				}
			}
		}
	}

	private void AimGun( float nFrame )
	{
		if( pAimTog )
		{
			if(pGuns[ pWeapon ] == "dragunov")
			{
				// Only dragunov zooms: the FOV snaps to 35, then eases toward 8. Other guns keep
				// their FOV while aiming, and releasing aim restores 60.
				if(pCamera.fieldOfView > 35)
				{
					pCamera.fieldOfView = 35;
				}else if( pCamera.fieldOfView > 8 ) 
				{ 
					pCamera.fieldOfView += ( 8 - pCamera.fieldOfView ) * nFrame;
				}
			}
		} 
		else
		{
			pCamera.fieldOfView = 60;
		}
	}

	private void ShootRay( int nHurt )
	{
		Vector3 camFor = gCam.transform.forward; //time to shoot!!!!!!
		// The ray starts 1 unit in front of the camera and has no length limit.
		Vector3 realCam = gCam.transform.position + camFor * 1; //time to shoot!!!!!!
		RaycastHit[] hits = Physics.RaycastAll( realCam , camFor );
		UpdateGotchas( "shots" , 1 );
		if( hits.Length > 0 )
		{
			float distie = hits[ 0 ].distance;
			RaycastHit theone = hits[ 0 ];
			// RaycastAll returns hits in no set order, so this loop picks the nearest one.
			for( int i = 0 ; i < hits.Length ; ++i )
			{
				if( hits[ i ].distance < distie )
				{
					theone = hits[ i ];
					distie = hits[ i ].distance;
				}
			}

			// The decal sits 0.01 units off the surface, with its up axis along the hit normal.
			GameObject dct = Instantiate( pDecalPrefab, theone.point + theone.normal*0.01f, Quaternion.FromToRotation( Vector3.up , theone.normal ) ) as GameObject;
			baddyScript bsc = theone.collider.GetComponent( "baddyScript" ) as baddyScript;
			decalScript dsc = dct.GetComponent( "decalScript" ) as decalScript;
			if( bsc != null )
			{
				bsc.Hurt( nHurt , pID );
				dsc.pWeapon = "blood";
				UpdateGotchas( string.Empty + bsc.pID , nHurt );
			} 
			else 
			{
				dsc.pWeapon = pGuns[ pWeapon ];
			}
		}
		else
		{
		}
	}

	private void UpdateGotchas( string nstringid , int namount )
	{
		// A Hashtable returns null for a missing key, which adds a new entry.
		if( pGotchas[ nstringid ] != null )
		{
			int total = (int)pGotchas[ nstringid ]; total += namount;
			pGotchas[ nstringid ] = total;
		} 
		else 
		{
			pGotchas.Add( string.Empty + nstringid , namount );
		}
	}

	private void ChooseGun()
	{
		// 1000 means no number key was pressed, and the range check below rejects it.
		int pChoice = 1000;
		if( Input.GetKeyDown( "1" ) ) pChoice = 0;
		else if( Input.GetKeyDown( "2" ) ) pChoice = 1;
		else if( Input.GetKeyDown( "3" ) ) pChoice = 2;
		else if( Input.GetKeyDown( "4" ) ) pChoice = 3;
		else if( Input.GetKeyDown( "5" ) ) pChoice = 4;
		else if( Input.GetKeyDown( "6" ) ) pChoice = 5;
		if( pChoice < pGuns.Length )
			if( CheckWeapon( pChoice ) )
			{
				Reload();
			}
	}

	private bool CheckWeapon( int nchoice )
	{
		// Android lite builds force index 2 with a message on every call.
		if(titleMenuScript.gAndroid && titleMenuScript.gLite)
		{
			Feedback("Lite: Buy full version to unlock all weapons!");
			nchoice = 2;
		}
		if( pLoaded[ nchoice ] > 0 || pChambers[ nchoice ] > 0 )
		{
			pWeapon = nchoice;
			SortWeapons();
			pAimTog = false;
			return true;
		}
		return false;
	}

	private void SortWeapons()
	{
		pweaphud = string.Empty;
		for( int i = 0 ; i < pGuns.Length ; ++i )
		{
			string weapname = string.Empty + pGuns[ i ] + ": ";
			int strlen = weapname.Length;
			// Pads the name to 10 characters: "ak47: " gains 4 spaces, giving "ak47:     28 /
			// 140".
			for( int f = strlen ; f < 10 ; ++f ) weapname += " ";

			string bulletnames = string.Empty + pFulls[ i ] + " / " + pLoaded[ i ];

			pweaphud += weapname + bulletnames + ".";
		}
		WhichGun();
	}

	private bool Reload()
	{
		// Space in the magazine. Example: ak47 with 10 of 28 and 140 in reserve loads 18, giving
		// 28 / 122; with only 5 in reserve it loads 5.
		int inchamber = pChambers[ pWeapon ] - pFulls[ pWeapon ];
		int reserves = pLoaded[ pWeapon ];
		if( reserves > 0 )
		{
			int reload;
			if( reserves >= inchamber )
			{
				reload = inchamber;
			} 
			else 
			{
				reload = reserves;
			}
			pLoaded[ pWeapon ] -= reload;
			pFulls[ pWeapon ] += reload;	
		} 
		else 
		{
			// With no reserves and an empty magazine, tries each gun until CheckWeapon accepts one
			// (i = 1000 ends the loop) and returns false without reload effects.
			if( pFulls[ pWeapon ] <= 0 )
			{
				pWeapon = 9;
				for( int i = 0 ; i < pGuns.Length ; ++i )
				{
					if( CheckWeapon( i ) )
						i = 1000;
				}
				return false;
			}
		}
		
		GameObject rlp = Instantiate( pReloadPrefab , pGunMod.position , Quaternion.identity ) as GameObject;
		reloadsoundscript rls = rlp.GetComponent( "reloadsoundscript" ) as reloadsoundscript;
		rls.pWeapon = pWeapon;
		// Delays the next shot by 0.6 s and drops the gun to its reload pose.
		pOldWaitGun = pWaitGun + 0.6f;
		pGunPos = pgunrelposes[ pWeapon ];
		pguntarpos = pGunPoses[ pWeapon ];
		SortWeapons();
		return true;
	}
	
	private void WhichGun()
	{
		pGunScript.pWeapon = pWeapon;
		SendAboutMe();
	}
	
	private void WiggleGuns( float nFrame )
	{
		float away = Vector3.Dot( pMom , transform.forward );
		pticker += away * nFrame * 15;
		float lsin = -Mathf.Sin( pticker * Mathf.PI / 180 ) * 0.1f;
		float lcos = -Mathf.Cos( pticker * Mathf.PI / 180 ) * 0.1f;
		// The absolute value keeps the vertical bob between 0 and 0.1 upward.
		if ( lcos < 0 ) lcos = -lcos;
		
		Vector3 adjie = new Vector3( 0 , 0 , 0 );
		if( pAimTog ) adjie = new Vector3( -0.1f , 0.07f , -0.07f );
		
		// Eases 4*nFrame of the way toward the rest pose, offset while aiming.
		pGunPos += ( pguntarpos + adjie - pGunPos) * nFrame * 4; // wiggle! wiggle! Wiggle That Thing!
		pGunMod.localPosition = pGunPos + new Vector3( lsin , lcos , 0 ) ;
	}
	
	public void GunMus( float nFrame )
	{
		pgmustime += nFrame * pgmusrate;
		if( pgmustime >= 1 )
		{
			Hashtable fresh = new Hashtable();
			fresh.Add("shots",0);
			// Damage is only tallied after a shot is counted. Until something fires, the timer
			// stays at 1 or above and the table is cleared every frame; a shot then goes out on
			// the next frame, since DoGuns runs after this.
			if( (int)pGotchas[ "shots" ] > 0 )
			{
				usePhoton.SubmitShots( pGotchas );
				pgmustime = 0;
			}
			pGotchas = fresh;
		}
	}

	public void ScavengeGuns(int nGun)
	{
		Feedback("You've picked up " + pGuns[ nGun ] + " ammo");
		// A pickup adds one magazine's capacity to reserves, then switches to the gun and reloads.
		pLoaded[ nGun ] += pChambers[ nGun];
		CheckWeapon( nGun );
		Reload();
	}

	public void GoodMUS( float nFrame )
	{
		pMUSSteps += nFrame * pMUSRate;
		if( pMUSSteps >= 1 )
		{
			pMUSSteps = 0;
			Hashtable place = new Hashtable();
			// Sends position and rotation under the "p" and "r" prefixes, plus the name, through
			// usePhoton.
			place = usePhoton.VecToHash( place , pos , "p" );
			place = usePhoton.VecToHash( place , rot , "r" );
			place.Add( "name" , pName );
			usePhoton.SubmitWhere( place );
		}
	}

	public void Hurt( int nHurt , int nID )
	{
		// Ignored once displayed health reaches 0, so a dying player is not hit again.
		if( ( pLives - pCheatFlick ) > 0 ) 
		{
			if( !pScream.isPlaying ) pScream.Play();
			baddyScript bsc = baddyScript.FindBaddy( nID );
			if( bsc != null )
			{
				pGrudge = bsc.gameObject;
				Vector3 castie = transform.position - bsc.transform.position;
				// Example: attacker straight ahead at +z with yaw 0 gives atan2(0,-d) = 180
				// degrees, so the texture is rotated by 180.
				pHurtAng = Mathf.Atan2( castie.x , castie.z ) * Mathf.Rad2Deg - rot.y;
				pKillerID = nID;
			} 
			else 
			{
				pGrudge = gameObject;
				pHurtAng = 0;
			}
			pHurtFade = 0.5f;
			pLives -= nHurt;
			// Lowering both keeps CheatFinder's comparison matching.
			pOldLives -= nHurt;
			// Health above 100, for example after negative damage, also counts as death.
			if( ( pLives - pCheatFlick ) <= 0 || ( pLives - pCheatFlick ) > 100 ) 
			{
				if( bsc != null ) Feedback( "You are pieces of Russian history thanks to " + bsc.pName );
				Swoon();
			}
		}
	}

	public void BangRecoil( Vector3 nKickAss )
	{
		pMom += nKickAss;
	}

	private void Consussion()
	{
		if( pHurtFade > 0.1f ) 
		{
			gCam.transform.Rotate( new Vector3( Random.Range( -1f , 1f ) , Random.Range( -1f , 1f ) , Random.Range( -1f , 1f ) ) );
		}
	}

	private void Swoon() //embarassing!
	{
		// Reports the last attacker's ID, which is 0 if none was recorded.
		usePhoton.SubmitDead( pKillerID );
		pDead = true;
		pGunScript.SortMods( false );
		pLives = 0;
		pKissTheCarpet = pos;

		// Picks the nearest surface straight down; if nothing is hit, the camera target stays at
		// the player position.
		RaycastHit[] hits = Physics.RaycastAll( pos , -transform.up );
		if( hits.Length > 0 )
		{
			float distie = hits[ 0 ].distance;
			RaycastHit theone = hits[ 0 ];
			for( int i = 0 ; i < hits.Length ; ++i )
			{
				if( hits[ i ].distance < distie )
				{
					theone = hits[ i ];
					distie = hits[ i ].distance;
				}
			}

			pKissTheCarpet = theone.point + new Vector3( 0 , 1 , 0 );
		}
		pDeathCounter = 15;
	}
	
	public void FuckOffCheat()
	{
		usePhoton.SubmitDead( pKillerID );
		Die();
	}
	public void Die() //pull the plug
	{
		// Destroys the player and leaves the network room; used by the GUI, the death timer and
		// FuckOffCheat.
		Destroy( gameObject );
		usePhoton.LeaveRoom();
	}

	public static int UpdateScore( int nScore )
	{
		// Returns its argument unchanged.
		pScore += nScore;
		pOldScore += nScore * 327;
		return nScore;
	}

	public static void SendAboutMe()
	{
		// Reads gGoody, so it needs HeaveHo to have run.
		Hashtable about = new Hashtable();
		about.Add( "name" , gGoody.pName );
		about.Add( "gun" , gGoody.pWeapon );
		usePhoton.SendPlayerInfo( about );
	}

	public static void Feedback( string nWri )
	{
		// Example: ["a","b","c","d"] plus "e" gives ["e","a","b","c"]; the oldest line drops off.
		string[] holder = new string[]{ string.Empty , string.Empty , string.Empty , string.Empty };
		for( int i = gFeedback.Length - 1 ; i > 0 ; --i )
		{
			holder[ i ] = gFeedback[ i - 1 ];
		}
		holder[ 0 ] = nWri;
		gFeedback = holder;
	}


	public static bool IsCloser(Vector3 nPos , int nMax)
	{
		if(gGoody != null)
		{
			// Strictly less than nMax; false when there is no player.
			if((nPos-gGoody.transform.position).magnitude < nMax) return true;
		}
		return false;
	}

	void SubmitScores()
	{
		string gameName = "russiasarmynextgen";
		
		WWWForm lout = new WWWForm();
		lout.AddField( "game" , gameName );
		lout.AddField( "nickname" , pName );
		int sendThisScore = pScore;
		// Integer division: score 12 stores 3924, and 3924/327 = 12 matches, so 12 is sent; any
		// mismatch sends 0.
		if( sendThisScore != (int)pOldScore / 327 ) sendThisScore = 0;
		lout.AddField( "score" , sendThisScore );
		pDownload = new WWW( "http://scores.example/scoreboard.php" , lout );
		pSubmitting = true;
	}
	
}
