/*
 * Drives the in-level pause overlay. Escape or OpenPauseMenu freezes game time through DeltaTime,
 * fades in a tint, and slides a continue, restart, menu and sound button plus a stars object into
 * view; ClosePauseMenu undoes this. Slides are queued as BaseAction objects in menuActions and
 * advanced by Update each frame, and each method that starts new slides clears the list first.
 * Buttons call back into this component by method name. While soundMenu is set, closing,
 * restarting and leaving are blocked until CloseSoundMenu clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseMenu : MonoBehaviour {
	public ScreenFade screenFade;
	public GameObject pauseButton;
	private GameObject pauseStars;
	
	private GameObject nextButton;
	private GameObject restartButton;
	private GameObject menuButton;
	private GameObject soundButton;
	private GameObject soundMenu;
	/// <summary>
	/// Visible width and height of the orthographic camera in world units, set in Start. For
	/// orthographicSize 5 and aspect 1.5, it is (15, 10, 0).
	/// </summary>
	private Vector3 camSize;
	/// <summary>
	/// Set by ShowButtons and consumed at the start of the next Update, which then runs
	/// ShowButtons2 once.
	/// </summary>
	bool showButtons = false;
	/// <summary>
	/// Once a restart or map load has begun, this keeps further button presses from starting
	/// another.
	/// </summary>
	bool loading = false;
	bool open = false;
	
	List<BaseAction> menuActions = new List<BaseAction>();
	
	// Use this for initialization
	void Start(){
		camSize = new Vector3(GetComponent<Camera>().orthographicSize*GetComponent<Camera>().aspect*2,GetComponent<Camera>().orthographicSize*2,0);
	}
	
	void Update(){
		if(showButtons){
			showButtons = false;
			ShowButtons2();
		}
		// Runs every frame whether or not the menu is open. The list is empty after
		// ClosePauseMenu, but CloseSoundMenu queues a delayed ShowButtons into it.
		BaseAction.UpdateActionsPaused(menuActions);
		if(Input.GetKeyDown (KeyCode.Escape)){
 			if(!open){
				OpenPauseMenu();
			}
			else if (open){
                ClosePauseMenu();
			}
        }
	}
	
	public void OpenPauseMenu(){
		// No pause is allowed over a failed-level screen or while any popup is counted.
		if(LevelFailed.shared != null || Popup.count > 0){
			return;
		}
		// Pauses recording only if it is in progress; ClosePauseMenu resumes it only if it reports
		// paused.
		if(Everyplay.IsRecording ()){
			Everyplay.PauseRecording();
		}
		open = true;
		Debug.Log("OpenPauseMenu menu actions count: " + menuActions.Count);
		menuActions.Clear();
		pauseButton.SetActive(false);
		DeltaTime.Pause();
		screenFade.StartFade(new Color(0.22f,0.11f,0.29f,0.0f),new Color(0.22f,0.11f,0.29f,0.4f),0,0.15f);
		
		float iconPad = 1.5f;
		float hPad = 2.6f;
		// Buttons are built once, on the first open, and start off-screen relative to the camera.
		// At y of -0.8 view heights they sit below the bottom edge at -0.5; for a view 10 high,
		// that is -8 against -5. The stars start at +0.8, above the top edge.
		if(nextButton == null){
			nextButton = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/ContinueButton"),transform.position + new Vector3(hPad,-camSize.y*0.8f,2),Quaternion.identity);
			Button button = nextButton.GetComponent<Button>();
			button.target = this.gameObject;
			button.targetFunction = "ClosePauseMenu";
		
			restartButton = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/RestartButton"),transform.position + new Vector3(0,-camSize.y*0.8f,2),Quaternion.identity);
			button = restartButton.GetComponent<Button>();
			button.target = this.gameObject;
			button.targetFunction = "RestartGame";
			
			menuButton = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/MenuButton"),transform.position + new Vector3(-hPad,-camSize.y*0.8f,2),Quaternion.identity);
			button = menuButton.GetComponent<Button>();
			button.target = this.gameObject;
			button.targetFunction = "BackToMap";
			
			soundButton = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/SoundButton"),transform.position + new Vector3(-camSize.x*0.5f+iconPad,-camSize.y*0.5f-iconPad,2),Quaternion.identity);
			button = soundButton.GetComponent<Button>();
			button.target = this.gameObject;
            button.targetFunction = "OpenSoundMenu";
			
			pauseStars = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/PauseStars"),transform.position + new Vector3(0,camSize.y*0.8f,2),Quaternion.identity);
		}
		else{
			// Same objects just shown again after being hidden
			nextButton.SetActive(true);
			restartButton.SetActive(true);
			menuButton.SetActive(true);
			soundButton.SetActive(true);
			// Resets every object to its off-screen start point, so each open slides in from the
			// same place even after a HideButtons slide.
			nextButton.transform.position = transform.position + new Vector3(hPad,-camSize.y*0.8f,2);
			restartButton.transform.position = transform.position + new Vector3(0,-camSize.y*0.8f,2);
			menuButton.transform.position = transform.position + new Vector3(-hPad,-camSize.y*0.8f,2);
			soundButton.transform.position = transform.position + new Vector3(-camSize.x*0.5f+iconPad,-camSize.y*0.5f-iconPad,2);
			pauseStars.SetActive(true);
			pauseStars.transform.position = transform.position + new Vector3(0,camSize.y*0.8f,2);
		}
		
		// The slide-in is deferred to the next Update through the showButtons flag.
		ShowButtons();
	}
	
	/// <summary>
	/// Slides every object back to its off-screen start point over 0.2 with a sine ease-in. It does
	/// not deactivate them, and the Clear drops any slide still running.
	/// </summary>
	public void HideButtons(){
		menuActions.Clear();
		float iconPad = 1.5f;
		float hPad = 2.6f;
		ActionMoveTo nextButtonMove = new ActionMoveTo(nextButton,transform.position + new Vector3(hPad,-camSize.y*0.8f,2),0.2f);
		EaseSineInAction nextButtonEase = new EaseSineInAction(nextButtonMove);
		
		ActionMoveTo restartButtonMove = new ActionMoveTo(restartButton,transform.position + new Vector3(0,-camSize.y*0.8f,2),0.2f);
		EaseSineInAction restartButtonEase = new EaseSineInAction(restartButtonMove);
		
		ActionMoveTo menuButtonMove = new ActionMoveTo(menuButton,transform.position + new Vector3(-hPad,-camSize.y*0.8f,2),0.2f);
		EaseSineInAction menuButtonEase = new EaseSineInAction(menuButtonMove);
		
		ActionMoveTo soundButtonMove = new ActionMoveTo(soundButton,transform.position + new Vector3(-camSize.x*0.5f+iconPad,-camSize.y*0.5f-iconPad,2),0.2f);
		EaseSineInAction soundButtonEase = new EaseSineInAction(soundButtonMove);
		
		menuActions.Add(nextButtonEase);
		menuActions.Add(restartButtonEase);
		menuActions.Add(menuButtonEase);
		menuActions.Add(soundButtonEase);
		
		ActionMoveTo pauseStarsMove = new ActionMoveTo(pauseStars,transform.position + new Vector3(0,camSize.y*0.8f,2),0.2f);
		EaseSineInAction pauseStarsEase = new EaseSineInAction(pauseStarsMove);
		menuActions.Add(pauseStarsEase);
	}
	
	public void ShowButtons(){
		showButtons = true;
	}
	
	public void ShowButtons2(){
		menuActions.Clear();
		
		float iconPad = 1.5f;
		float hPad = 2.6f;
		
		// Targets put the three main buttons 0.3 view heights below the camera centre and 2.6
		// apart. The staggered durations of 0.7, 0.6 and 0.5 make them arrive at different times.
		ActionMoveTo nextButtonMove = new ActionMoveTo(nextButton,new Vector3(transform.position.x+hPad,transform.position.y-camSize.y*0.3f,nextButton.transform.localPosition.z),0.7f);
		EaseElasticOutAction nextButtonEase = new EaseElasticOutAction(nextButtonMove,0.7f);
		
		ActionMoveTo restartButtonMove = new ActionMoveTo(restartButton,new Vector3(transform.position.x,transform.position.y-camSize.y*0.3f,restartButton.transform.localPosition.z),0.6f);
		EaseElasticOutAction restartButtonEase = new EaseElasticOutAction(restartButtonMove,0.7f);
		
		ActionMoveTo menuButtonMove = new ActionMoveTo(menuButton,new Vector3(transform.position.x-hPad,transform.position.y-camSize.y*0.3f,menuButton.transform.localPosition.z),0.5f);
		EaseElasticOutAction menuButtonEase = new EaseElasticOutAction(menuButtonMove,0.7f);
		
		// The sound button lands iconPad in from the bottom-left corner and keeps menuButton's z,
		// not its own.
		ActionMoveTo soundButtonMove = new ActionMoveTo(soundButton,new Vector3(transform.position.x-camSize.x*0.5f+iconPad,transform.position.y-camSize.y*0.5f+iconPad,menuButton.transform.localPosition.z),0.5f);
		EaseElasticOutAction soundButtonEase = new EaseElasticOutAction(soundButtonMove,0.7f);
		
		menuActions.Add(nextButtonEase);
		menuActions.Add(restartButtonEase);
		menuActions.Add(menuButtonEase);
		menuActions.Add(soundButtonEase);
		
		// The stars land 0.25 view heights above centre over 0.9, using nextButton's z.
		ActionMoveTo pauseStarsMove = new ActionMoveTo(pauseStars,new Vector3(transform.position.x,transform.position.y+camSize.y*0.25f,nextButton.transform.localPosition.z),0.9f);
		EaseElasticOutAction pauseStarsEase = new EaseElasticOutAction(pauseStarsMove,0.4f);
		menuActions.Add(pauseStarsEase);
	}
	
	public void ClosePauseMenu(){
		// Does nothing while soundMenu is set, so CloseSoundMenu has to run first.
		if(soundMenu==null){
			open = false;
			Debug.Log("ClosePauseMenu menu actions count: " + menuActions.Count);
			menuActions.Clear();
			pauseButton.SetActive(true);
			screenFade.Hide();
			nextButton.SetActive(false);
			restartButton.SetActive(false);
			menuButton.SetActive(false);
			soundButton.SetActive(false);
			pauseStars.SetActive(false);
			DeltaTime.Resume();
			if(Everyplay.IsPaused()){
				Everyplay.ResumeRecording();
			}
		}
	}
	
	public void RestartGame(){
		// The analytics event and the loading flag come before the load, so a second press is
		// ignored.
		if(soundMenu==null && !loading){
			GA.API.Design.NewEvent("PlayerProgress:LevelRestarted:Level" + LevelManager.currentLevel);
			loading = true;
			Debug.Log ("restart");
			// Level numbers from 1000 up load the scene named special rather than reloading the
			// current scene index.
			if(LevelManager.currentLevel >= 1000){
				Application.LoadLevel ("special");
			}
			else{
				Application.LoadLevel(Application.loadedLevel);
			}
			// Resumes time here because this path never goes through ClosePauseMenu.
			DeltaTime.Resume();
		}
	}
	
	public void BackToMap(){
		if(soundMenu==null && !loading){
			
			GA.API.Design.NewEvent("PlayerProgress:LevelCancel:Level" + LevelManager.currentLevel);
			// Resets the session icecream count and key flag before leaving the level.
			Icecream.SessionIcecreams = 0;
			Key.SessionCollected = false;
			loading = true;
			Debug.Log("Back to map");
			
			// Level numbers from 1000 up return to PortalMenu; all others go to WorldMap.
			if(LevelManager.currentLevel >= 1000){
				Application.LoadLevel ("PortalMenu");
			}
			else{
				Application.LoadLevel ("WorldMap");
			}
			
			Everyplay.StopRecording();
			DeltaTime.Resume();
		}
	}
	
	public void OpenSoundMenu(){
		if(soundMenu==null){
			HideButtons();
			// This delay matches the 0.2 length of the HideButtons slide started just above.
			SoundMenu.delay = 0.2f;
			soundMenu = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/SoundMenu"),Vector3.zero,Quaternion.identity);
			SoundMenu soundMenuComp = soundMenu.GetComponent<SoundMenu>();
			soundMenuComp.closeTarget = this.gameObject;
			soundMenuComp.closeFunction = "CloseSoundMenu";
			// Placed one view height above the camera, at z -27.
			soundMenu.transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y+camSize.y,-27);
		}
	}
	
	public void CreateSoundMenu(){
		
	}
	
	public void CloseSoundMenu(){
		if(soundMenu!=null){
			menuActions.Clear();
			// Queues ShowButtons behind a 0.2 DelayAction, which in turn sets the flag that slides
			// the buttons back in. Nulling soundMenu re-enables close, restart and map.
			menuActions.Add(new DelayAction(new ActionCallFunc(this.gameObject,"ShowButtons"),0.2f));
			soundMenu = null;
		}
	}
}
