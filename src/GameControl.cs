/*
 * Runs the game as a persistent singleton state machine: title screen, bike selection, race start,
 * racing, and race finished. ChangeMode stores the static mode, optionally reloads the current
 * scene, and then starts InitMode on this surviving object to build what the new mode needs.
 * Update advances from the title and select screens on Space, Continue or a click. While racing it
 * fills the HUD from the player's RacerProgress and switches to RaceFinished when the lap count
 * passes numLaps. The static stageNum carries progress across reloads: a win raises it, and a new
 * title screen resets it to startStage.
 */
using UnityEngine;
using System.Collections;

public class GameControl : MonoBehaviour {

	public Car carPrefab;
	private Car playerCar;
	private RacerProgress playerProgress;
	public Texture2D[] skins;
	public Transform titleScreenStuff;
	public Transform selectCarPrefab;
	public Transform tracksideCamPrefab;

	public static GameControl instance;
	public Transform ingameGui;


	#region internal state
	
	private enum Mode {Null,TitleScreen,SelectCar,RaceStart,Playing,RaceFinished,EndScreen};
	public static int stageNum;
	private int numLaps;
	private int numCars;
	private int targetPosition;
	private int wonPlace;

	//music
	public AudioClip startBeepLow;
	public AudioClip startBeepHigh;
	public AudioClip titleScreenMusic;
	public AudioClip raceStartMusic;
	public AudioClip raceEndWinMusic;
	public AudioClip raceEndLoseMusic;
	public AudioClip gameEndWinMusic;
	private AudioSource musicSource;


	//GUI
	private GuiItem positionDisplay;
	private GuiItem lapDisplay;
	private string[] numOrdinal = new string[]{"","1st","2nd","3rd","4th","5th","6th","7th","8th"};
	private int lastLapDisplayed;
	private int lastSpeedDisplayed;
	private int lastPositionDisplayed;


	#endregion


	//When doing development, you can choose what stage you want to start the game on.
	public int startStage = 1;

	/// <summary>
	/// Every scene reload makes a fresh copy of this object, while the first instance survives
	/// through DontDestroyOnLoad, so the copy destroys itself.
	/// </summary>
	void Awake()
	{
		//If a "GameControl" object already exists, delete this one.
		if (instance != null)
		{
			Destroy (this.gameObject);
		}
	}
	
	/// <summary>
	/// The early return stops a copy from taking over instance, the music source or the mode.
	/// </summary>
	void Start(){ 

		//If a "GameControl" object already exists, do NOT reinitialize.
		if (instance != null)
		{
			return;
		}
		instance = this;
		DontDestroyOnLoad(this);

		//Add audiosource
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;

		//GameControl initialization code goes here.
		if(mode == Mode.Null){
			// Mode is static, so it is Null only on the very first start.
			ChangeMode(Mode.TitleScreen, false);
		}

		//set up stuff
		lastLapDisplayed = -1;
		lastSpeedDisplayed = -1;
		lastPositionDisplayed = -1;
	}


	#region Title screen
	/// <summary>
	/// Set by Continue, for example from a GUI button. Update and the RaceFinished loop each clear
	/// it when they use it, so one press advances only one step.
	/// </summary>
	private bool proceed;
	public void Continue()
	{
		proceed = true;
	}
	#endregion

	#region Pause, music/sound toggle
	/// <summary>
	/// The music volume itself serves as the on/off state.
	/// </summary>
	public void ToggleMusic()
	{
		if(musicSource.volume > 0){
			musicSource.volume = 0;
			GameObject.Find("Music Button").GetComponent<GuiItem>().SetTexture("off");
		}
		else{
			musicSource.volume = 1;
			GameObject.Find("Music Button").GetComponent<GuiItem>().SetTexture("on");
		}
	}
	/// <summary>
	/// This is static so the mute choice survives scene reloads. TogglePause reads it to restore
	/// the listener volume when unpausing.
	/// </summary>
	private static bool muteSound;
	public void ToggleSound()
	{
		muteSound = !muteSound;
		if(muteSound){
			AudioListener.volume = 0;
			GameObject.Find("Sound Button").GetComponent<GuiItem>().SetTexture("off");
		}
		else{
			AudioListener.volume = 1;
			GameObject.Find("Sound Button").GetComponent<GuiItem>().SetTexture("on");
		}
	}
	/// <summary>
	/// Pausing sets timeScale to 0 and also silences all audio. The Pause Button shows "on" while
	/// the game is paused.
	/// </summary>
	public void TogglePause()
	{
		if(Time.timeScale > 0){
			Time.timeScale = 0;
			AudioListener.volume = 0;
			GameObject.Find("Pause Button").GetComponent<GuiItem>().SetTexture("on");
		}
		else{
			Time.timeScale = 1;
			AudioListener.volume = muteSound ? 0 : 1;
			GameObject.Find("Pause Button").GetComponent<GuiItem>().SetTexture("off");
		}
	}
	#endregion

	#region State Mechanics
	/// <summary>
	/// This is static so the mode survives the scene reload that ChangeMode may start.
	/// </summary>
	private static Mode mode;
	
	
	public static Car[] cars = null;
	
	/// <summary>
	/// Setup is put off by one frame, after ChangeMode's optional reload.
	/// </summary>
	IEnumerator InitMode(){
		yield return null;
		
		// This undoes a pause that was left on, since TogglePause sets timeScale to 0.
		Time.timeScale = 1;
		Time.fixedDeltaTime = 0.02f;
		
		switch(mode){
		
		case Mode.TitleScreen:
			Instantiate(titleScreenStuff);

			Instantiate(tracksideCamPrefab); 
			musicSource.clip = titleScreenMusic;
			musicSource.loop = true;
			musicSource.Play();

			// Eight AI bikes drive as background for the title screen, each with skin i, so skins
			// needs at least eight entries.
			cars = new Car[8];
			for(int i=0;i<8;i++){
				cars[i] = Instantiate(carPrefab) as Car;
				cars[i].Reset();
				cars[i].useSound = false;
				cars[i].parked = false;
				cars[i].rigidbody.velocity = cars[i].transform.forward * cars[i].maxSpeed * 0.5f;
				foreach(Renderer r in cars[i].GetComponentsInChildren<Renderer>()) {
					if(r.material.name.ToLower().Contains("quad")){
						r.material.mainTexture = skins[i];
					}
				}
			}
			
			// Each return to the title restarts the campaign at startStage.
			stageNum = startStage;
			
			break;
			
		case Mode.SelectCar:
			Instantiate(selectCarPrefab);
			GameMessage.Show("USE LEFT AND RIGHT ARROWS\nTO SELECT YOUR BIKE",100,Screen.height*0.8f);
			break;
			
		case Mode.RaceStart:
			Instantiate(ingameGui);

			musicSource.clip = raceStartMusic;
			musicSource.loop = false;
			musicSource.Play();
			
			//get GUI for display
			positionDisplay = GameObject.Find("PositionDisplay").GetComponent<GuiItem>();
			lapDisplay = GameObject.Find("LapDisplay").GetComponent<GuiItem>();
			lastPositionDisplayed = -1;

			// Stage 1 has 4 racers and stage 5 has 8. The tables below are read at stageNum-1, so
			// stageNum must be between 1 and 5.
			numCars = stageNum+3;
			numLaps =           (new int[]{1,1,1,2,2})[stageNum-1];
			targetPosition =    (new int[]{3,3,2,2,1})[stageNum-1];
			int ccs =           (new int[]{100,150,200,300,500})[stageNum-1];
			
			cars = new Car[numCars];

			// AI bikes skip the player's chosen skin, and the last car gets it. With 4 cars and
			// SelectCar.skinNum 1, the AI bikes get skins 0, 2 and 3 and the player gets 1.
			int skinNum = 0;
			float stagei = (stageNum - 1) / 4f;  //0 for stage 1, 1 for stage 5

			for(int i=0;i<numCars;i++){

				if(skinNum == SelectCar.skinNum && i < numCars - 1){
					skinNum++;
				}
				if(i == numCars - 1){
					skinNum = SelectCar.skinNum;
				}

				cars[i] = Instantiate(carPrefab) as Car;
				cars[i].Reset();

				foreach(Renderer r in cars[i].GetComponentsInChildren<Renderer>()) {
					if(r.material.name.ToLower().Contains("quad")){
						r.material.mainTexture = skins[skinNum];
					}
				}

				// This runs from 1 for car 0 down to 0 for the last car. For stage 1 with 4 cars,
				// car 0's torque and gear scale grow by a factor of 1.2.
				float carAdvantage = 1 - i / (numCars - 1f);
				
				cars[i].maxMotorTorque *= 1 + stagei * 0.7f + carAdvantage * 0.2f;
				cars[i].globalGearScale *= 1 + stagei * 0.7f + carAdvantage * 0.2f;

				skinNum++;
			}
			
			// The player is always the last car.
			int playerNum = numCars - 1;
			playerCar = cars[playerNum];
			playerProgress = playerCar.GetComponent<RacerProgress>();
			RacerProgress.playerProgress = playerProgress;
			
			cars[playerNum].isPlayer = true;
			cars[playerNum].isHumanPlayer = true;
			cars[playerNum].GetComponent<UserCarInput>().enabled = true;
			
			float playerAdvantage = 2f;
			// The player copies the already scaled values of AI car stageNum, which always exists
			// because numCars is stageNum+3. Those values are then raised by 10% at stage 1,
			// shrinking to 0% at stage 5.
			cars[playerNum].maxMotorTorque = cars[stageNum].maxMotorTorque;
			cars[playerNum].globalGearScale = cars[stageNum].globalGearScale;
			cars[playerNum].maxMotorTorque *= 1 + playerAdvantage * 0.05f * (1-stagei);
			cars[playerNum].globalGearScale *= 1 + playerAdvantage * 0.05f * (1-stagei);
			
			// These words are indexed by stageNum, numLaps and numCars, which are all 8 or less.
			string[] numbers = new string[]{"Zero","One","Two","Three","Four","Five","Six","Seven","Eight"};
			
			//allow new racers to settle
			float settleTime = Time.time + 1;
			while(Time.time < settleTime) yield return null;
			
			// This runs after a one-second wait that lets the new bikes settle.
			MainCamera.StartIntro();
			GameMessage.Show("COMPETITION "+numbers[stageNum].ToUpper()+"\n\n"
			                 +ccs+"cc class\n"
			                 +numbers[numLaps]+" lap"+(numLaps==1?"":"s")+"\n"
			                 +numbers[numCars]+" competitors",5);
			// The wait is one second longer than the message's display time.
			yield return new WaitForSeconds(6);

			// Covers target positions 1 to 3, which are the only values in the table above.
			string[] ordinal = new string[]{"","first","second","third"};
			if(stageNum < 5){
				GameMessage.Show("Place "+ordinal[targetPosition]+" or better\nto stay in the competition",5);
			}else{
				GameMessage.Show("Get first place to win the competition!",5);
			}
			yield return new WaitForSeconds(6);
			
			GameMessage.Show("READY...",1);
			AudioSource.PlayClipAtPoint(startBeepLow,Camera.main.transform.position);
			yield return new WaitForSeconds(2);
			GameMessage.Show("GO!",1);
			AudioSource.PlayClipAtPoint(startBeepHigh,Camera.main.transform.position);
			
			// The mode only becomes Playing at GO, but Update already shows the HUD during
			// RaceStart.
			mode = Mode.Playing;
			foreach(Car car in cars){
				car.parked = false;
			}
			
			break;
			
		case Mode.RaceFinished:
			// Removes player control and the player flags from the finished bike.
			playerCar.isHumanPlayer = false;
			playerCar.isPlayer = false;
			playerCar.GetComponent<UserCarInput>().enabled = false;
			
			GameMessage.Show("RACE OVER!\n"+numOrdinal[wonPlace]+" place!");
			
			Instantiate(tracksideCamPrefab);
			
			// For example, stage 3 has a target of 2, so first or second place counts as a win.
			bool won = wonPlace <= targetPosition;
			
			if(won){
				if(stageNum < 5){
					musicSource.clip = raceEndWinMusic;
				}else{
					musicSource.clip = gameEndWinMusic;
				}
			}else{
				musicSource.clip = raceEndLoseMusic;
			}
			musicSource.loop = true;
			musicSource.Play();
			
			yield return new WaitForSeconds(5);
			
			if(won){
				
				if(stageNum < 5){
					//qualified for next level:
					stageNum++;
					
					// stageNum has already been raised, so winning stage 1 names the 150cc cup.
					string cup = (new string[]{"100cc","150cc","200cc","300cc","final"})[stageNum-1];
					GameMessage.Show("Congratulations!\nQualified for the "+cup+" cup!");
					
				}else{
					//finish game
					GameMessage.Show("Congratulations!\nYou have won the final competition!\n");
					yield return new WaitForSeconds(4);
					
					GameMessage.Show("You are the\nQUAD BIKE TRAIL KING");
					yield return new WaitForSeconds(4);
					
					// Clearing won after the final makes the continue step below go back to the
					// title.
					won = false;
				}
				
			}else{
				won = false;
				GameMessage.Show("Game Over\nYou are out of the competition.\nTry again!");
			}
			
			GameObject.Find("Play More Games").GetComponent<GuiItem>().enabled = true;
			
			yield return new WaitForSeconds(4);
			
			// The Continue Button is enabled again every 6 seconds while the loop waits.
			float msgTime = Time.time;
			
			while(true){
				
				if(Time.time > msgTime){
					msgTime = Time.time + 6;
					GameObject.Find("Continue Button").GetComponent<GuiItem>().enabled = true;
				}
				
				// After a win the scene reloads into the next stage's race. Otherwise it returns
				// to the title. yield break ends this coroutine.
				if(Input.GetKeyDown(KeyCode.Space) || proceed){
					proceed = false;
					musicSource.Stop();
					if(won){
						ChangeMode(Mode.RaceStart,true);
					}else{
						ChangeMode(Mode.TitleScreen,true);
					}
					yield break;
				}
				
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// The mode is set before the reload so that InitMode, running on this persistent object, reads
	/// the new value.
	/// </summary>
	private void ChangeMode(Mode newMode, bool resetScene){
		mode = newMode;
		if(resetScene){
			Application.LoadLevel(Application.loadedLevel);
		}
		StartCoroutine(InitMode());
	}
	#endregion

	/// <summary>
	/// Advances the menus on input and refreshes the HUD only when a shown value changes.
	/// </summary>
	private void Update () {

		if(mode == Mode.TitleScreen){
			if(Input.GetKeyDown(KeyCode.Space) || proceed){
				proceed = false;
				ChangeMode(Mode.SelectCar,true);
				return;
			}
		}else if(mode == Mode.SelectCar){
			if(Input.GetKeyDown(KeyCode.Space) || proceed || Input.GetMouseButtonDown(0)){
				proceed = false;
				ChangeMode(Mode.RaceStart,true);
				return;
			}
		}else if(mode == Mode.Playing || mode == Mode.RaceStart){
			//show HUD

			if(playerProgress != null){
				//update position display
				if(lastPositionDisplayed != playerProgress.position){
					// position is used as an index into numOrdinal, so it must be between 1 and 8.
					positionDisplay.text = numOrdinal[playerProgress.position].ToUpper();
					lastPositionDisplayed = playerProgress.position;
				}
				
				// For example, a speed of 20 gives 36 (20 × 3.6 × 0.5).
				int speedDisplay = (int)(playerCar.speed * 3.6f * 0.5f);
				
				//update lap/speed display
				if(lastSpeedDisplayed != speedDisplay || lastLapDisplayed != playerProgress.lap){
					// With numLaps 2, the race ends when lap reaches 3. The player's position at
					// that moment becomes wonPlace.
					if(playerProgress.lap > numLaps){
						wonPlace = playerProgress.position;
						ChangeMode(Mode.RaceFinished,false);
					}else{
						lapDisplay.text = "LAP "+playerProgress.lap+"/"+numLaps+"\n"+speedDisplay+"kph";
					}
					lastLapDisplayed = playerProgress.lap;
					lastSpeedDisplayed = speedDisplay;
				}
			}
		}
	}
}
