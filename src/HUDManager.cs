/*
 * Runs the in-game HUD camera: a 2x2 grid of animated powerup indicators, the ice cream counter,
 * screen fades, the life-lost penguin, the failed popup, and the fade and scene load on level
 * completion. Indicator animations are queued as actions in one list, which Update passes on every
 * frame. Start publishes the instance in shared and subscribes the counter to Icecream's label
 * event; OnDestroy undoes both. OpenLifeDecrease and CloseLifeDecrease bracket a lost life.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class HUDManager : MonoBehaviour
{
    public Transform PowerupAnchor;

    public TextMeshPro collectedIcecreams;

    public ScreenFade screenFade;

    public Vector2 powerupIndicatorOffset = new Vector2(1.2f, 1.3f);

    /// <summary>
    /// Queued scale, move and hide animations, passed to BaseAction.UpdateActions every frame.
    /// </summary>
    private List<BaseAction> actions = new List<BaseAction>();

    public GameObject leftAnchor, rightAnchor;

    /// <summary>
    /// Half extents of the orthographic view: orthographicSize times aspect, then orthographicSize.
    /// A size of 5 at 16:9 gives (8.89, 5, 0).
    /// </summary>
    private Vector3 cameraSize;

    public Player player;
    public CameraFollow cam;

    private GameObject lifePenguin;

    private bool complete;

    public class PowerupIndicator
    {
        public PowerupIndicator(PowerupType type, GameObject go)
        {
            this.type = type;
            this.go = go;
            this.active = false;
        }

        public PowerupType type;
        public GameObject go;
        public bool active;
    }

    private List<PowerupIndicator> powerupIndicators = new List<PowerupIndicator>();
    /// <summary>
    /// Shown indicators in slot order; an entry's index picks its place in
    /// powerupIndicatorPositions. It holds at most four, one for each type that Start maps.
    /// </summary>
    private List<PowerupIndicator> activePowerups = new List<PowerupIndicator>();

    private List<Vector3> powerupIndicatorPositions = new List<Vector3>();

    /// <summary>
    /// Taken from the x scale of the first child under PowerupAnchor; indicators grow back to this
    /// uniform scale.
    /// </summary>
    private float indicatorMaxScale = 1f;

    public static HUDManager shared = null;

    public static event System.Action OnReset;



    public void HideHUD()
    {
        leftAnchor.SetActive(false);
        rightAnchor.SetActive(false);
    }

    public void ShowHUD()
    {
        leftAnchor.SetActive(true);
        rightAnchor.SetActive(true);
    }

    /// <summary>
    /// Returns the first indicator of the type, so a second child with the same name is never
    /// found; returns null when none matches.
    /// </summary>
    public PowerupIndicator FindIndicator(PowerupType type)
    {
        for (int i = 0; i < this.powerupIndicators.Count; i++)
        {
            if (this.powerupIndicators[i].type == type)
            {
                return this.powerupIndicators[i];
            }
        }
        return null;
    }

    public void ActivatePowerupIndicator(PowerupType type)
    {
        PowerupIndicator indicator = FindIndicator(type);

        if (indicator == null)
        {
            Debug.LogError("Gameobject not found for: " + type);
            return;
        }

        float duration = 0.5f;

        if (!indicator.active)
        {
            indicator.active = true;
            activePowerups.Add(indicator);
            indicator.go.SetActive(true);
            indicator.go.transform.localScale = Vector3.one * 0.01f;
            // The new indicator takes the next free slot: the first goes to (0, 0), the second to
            // its left, the third below and the fourth diagonally.
            indicator.go.transform.localPosition = powerupIndicatorPositions[activePowerups.Count - 1];

            // Grows from 0.01 to indicatorMaxScale in 0.5 s with an elastic ease.
            ActionScaleTo scaleTo = new ActionScaleTo(indicator.go, new Vector3(indicatorMaxScale, indicatorMaxScale, indicatorMaxScale), duration);
            EaseElasticOutAction elastic = new EaseElasticOutAction(scaleTo, 0.5f);

            actions.Add(elastic);
        }
    }

    public void HidePowerupIndicator(PowerupIndicator indicator)
    {
        float duration = 0.5f;

        if (indicator.active)
        {
            indicator.active = false;
            // Each later indicator slides into the slot of the one before it. The target is read
            // before any move has run, so it is still the old slot. Example: with A, B, C shown,
            // hiding A moves B to A's slot and C to B's; the list becomes B, C, C, and the last
            // entry is removed.
            int powerupIndex = activePowerups.FindIndex(a => a == indicator);

            ActionSequence sequence = new ActionSequence();
            sequence.AddAction(new ActionScaleTo(activePowerups[powerupIndex].go, Vector3.one * 0.01f, duration));
            sequence.AddAction(new ActionSetActive(indicator.go, false));
            actions.Add(sequence);

            for (int i = powerupIndex + 1; i < activePowerups.Count; i++)
            {
                Vector3 pos = activePowerups[i].go.transform.localPosition;
                pos.z = activePowerups[i - 1].go.transform.localPosition.z + 0.1f;
                activePowerups[i].go.transform.localPosition = pos;

                actions.Add(new EaseSineOutAction(new ActionMoveTo(activePowerups[i].go, activePowerups[i - 1].go.transform.localPosition, 0.3f)));

                activePowerups[i - 1] = activePowerups[i];
            }

            activePowerups.RemoveAt(activePowerups.Count - 1);
        }
    }

    public void HidePowerupIndicator(PowerupType type)
    {
        PowerupIndicator indicator = FindIndicator(type);

        if (indicator == null)
        {
            Debug.LogError("Gameobject not found for: " + type);
            return;
        }

        HidePowerupIndicator(indicator);
    }

    private bool IsPowerupActive(PowerupType type)
    {
        PowerupIndicator indicator = FindIndicator(type);

        if (indicator == null)
        {
            Debug.LogError("Gameobject not found for: " + type);
            return false;
        }

        return indicator.active;
    }

    public void HideAllPowerupIndicators()
    {
        // Queues every indicator to shrink and deactivate, including ones already hidden.
        foreach (var item in powerupIndicators)
        {
            ActionSequence sequence = new ActionSequence();
            sequence.AddAction(new ActionScaleTo(item.go, Vector3.one * 0.01f, 0.5f));
            sequence.AddAction(new ActionSetActive(item.go, false));
            actions.Add(sequence);

            item.active = false;
        }

        activePowerups.Clear();
    }
    void Start()
    {
        if (this.powerupIndicators.Count == 0)
        {
            // Children are matched to types by lower-cased name; a child with an unrecognised name
            // is still hidden but gets no indicator.
            for (int i = 0; i < this.PowerupAnchor.transform.childCount; i++)
            {
                Transform indicator = this.PowerupAnchor.transform.GetChild(i);
                if (indicator.name.ToLower() == "doublejump")
                {
                    this.powerupIndicators.Add(new PowerupIndicator(PowerupType.DOUBLEJUMP, indicator.gameObject));
                }
                else if (indicator.name.ToLower() == "speed")
                {
                    this.powerupIndicators.Add(new PowerupIndicator(PowerupType.SPEED, indicator.gameObject));
                }
                else if (indicator.name.ToLower() == "xray")
                {
                    this.powerupIndicators.Add(new PowerupIndicator(PowerupType.XRAY, indicator.gameObject));
                }
                else if (indicator.name.ToLower() == "godmode")
                {
                    this.powerupIndicators.Add(new PowerupIndicator(PowerupType.INVINCIBILITY, indicator.gameObject));
                }

                if (i == 0)
                {
                    this.indicatorMaxScale = indicator.localScale.x;
                }
                indicator.gameObject.SetActive(false);
            }

            // Slots in the order they fill: with the default offset (1.2, 1.3) they are (0, 0),
            // (-1.2, 0), (0, -1.3) and (-1.2, -1.3).
            Vector3 firstIndicatorPosition = Vector3.zero;
            this.powerupIndicatorPositions.Add(firstIndicatorPosition);
            this.powerupIndicatorPositions.Add(firstIndicatorPosition + new Vector3(-this.powerupIndicatorOffset.x, 0));
            this.powerupIndicatorPositions.Add(firstIndicatorPosition + new Vector3(0, -this.powerupIndicatorOffset.y));
            this.powerupIndicatorPositions.Add(firstIndicatorPosition + new Vector3(-this.powerupIndicatorOffset.x, -this.powerupIndicatorOffset.y));
        }
        shared = this;
        Icecream.UpdateIcecreamLabel += UpdateIcecreams;

        cameraSize = new Vector3(GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect, GetComponent<Camera>().orthographicSize, 0f);

        float time = 0.3f;
        screenFade.gameObject.SetActive(true);
        // Fades in from black over 0.3 s with no delay.
        screenFade.StartFade(Color.black, new Color(0, 0, 0, 0f), 0f, time);
    }

    public void UpdateIcecreams(int icecreams)
    {
        collectedIcecreams.text = icecreams.ToString();
    }

    void OnDestroy()
    {
        if (HUDManager.shared == this)
        {
            HUDManager.shared = null;
        }

        Icecream.UpdateIcecreamLabel -= UpdateIcecreams;
    }

    void TogglePowerup(PowerupType type)
    {
        if (this.IsPowerupActive(type))
        {
            this.HidePowerupIndicator(type);
        }
        else
        {
            this.ActivatePowerupIndicator(type);
        }
    }

    // Update is called once per frame
    void Update()
    {
        BaseAction.UpdateActions(actions);

        // Number keys 1 to 4 each toggle one indicator and key 5 hides them all; the else-if chain
        // handles at most one key per frame.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            this.TogglePowerup(PowerupType.DOUBLEJUMP);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            this.TogglePowerup(PowerupType.INVINCIBILITY);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            this.TogglePowerup(PowerupType.SPEED);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            this.TogglePowerup(PowerupType.XRAY);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            this.HideAllPowerupIndicators();
        }
    }

    public void OpenLifeDecrease(int lifeCount)
    {
        float delay = 1.35f;
        float time = 0.3f;
        screenFade.gameObject.SetActive(true);
        // The fade to black starts after 1.35 s and lasts 0.3 s.
        screenFade.StartFade(new Color(0, 0, 0, 0f), Color.black, delay, time);

        lifePenguin = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/LifePenguin"), Vector3.zero, Quaternion.identity);
        lifePenguin.transform.parent = transform;

        // Starts 1.5 half-heights below the HUD centre, which is below the bottom edge of the
        // view, with z 1. With a half-height of 5 that is y -7.5.
        lifePenguin.transform.localPosition = new Vector3(0f, -cameraSize.y * 1.5f, 1f);
        lifePenguin.GetComponent<LifePenguin>().StartAnimation(lifeCount);
    }

    public void CloseLifeDecrease()
    {
        // A missing reference is only logged; the method still runs on.
        if (lifePenguin == null)
        {
            Debug.LogError("lifePenguin is null @ CloseLifeDecrease");
        }

        if (screenFade == null)
        {
            Debug.LogError("screenFade is null @ CloseLifeDecrease");
        }

        if (player == null)
        {
            Debug.LogError("player is null @ CloseLifeDecrease");
        }

        if (cam == null)
        {
            Debug.LogError("cam is null @ CloseLifeDecrease");
        }

        if (lifePenguin != null)
        {
            Destroy(lifePenguin);
            lifePenguin = null;
        }

        Debug.Log("close life decrease");

        float time = 0.3f;
        screenFade.gameObject.SetActive(true);
        screenFade.StartFade(Color.black, new Color(0, 0, 0, 0f), 0f, time);

        // Player and camera are restored before OnReset fires, so listeners run against the
        // checkpoint state.
        player.RestoreToCheckpoint();
        cam.MoveToPlayer();

        if (OnReset != null)
        {
            OnReset();
        }
    }

    public void OpenFailedMenu()
    {
        GA.API.Design.NewEvent("PlayerProgress:LevelFailed:Level" + LevelManager.currentLevel);
        HideHUD();

        float delay = 1.35f;

        // Tints towards a half-transparent dark blue over 1.35 s, and the popup is created after
        // the same delay. Invoke finds CreateFailedMenu by its name string, so renaming the method
        // breaks the call.
        screenFade.StartFade(new Color(1, 1, 1, 0f), new Color(0.03f, 0f, 0.27f, 0.5f), 0f, delay);

        Invoke("CreateFailedMenu", delay);
    }

    public void Reset()
    {
        ShowHUD();
        screenFade.gameObject.SetActive(false);
    }

    public void CreateFailedMenu()
    {
        // The camera is published through HUDCamera.shared before the popup prefab is
        // instantiated; the instance is not kept.
        HUDCamera.shared = GetComponent<Camera>();
        GameObject failedPopup = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Popups/FailedPopup"), Vector3.zero, Quaternion.identity);
    }

    public void FadeToCompletion(float delay)
    {
        // The complete flag lets only the first call fade and load.
        if (!complete)
        {
            complete = true;
            // Level 40 fades to black and loads the boss outro; every other level fades to white
            // and loads the score menu. Example: a delay of 1 starts the 1 s fade at 1.8 s.
            // StartLoad, also invoked by name, runs at 1.8 s and holds activation for 1 s, so the
            // scene switches as the fade ends.
            if (LevelManager.currentLevel != 40)
                screenFade.StartFade(new Color(1, 1, 1, 0f), Color.white, delay + 0.8f, 1f);
            else
                screenFade.StartFade(new Color(0, 0, 0, 0f), Color.black, delay + 0.8f, 1f);

            Invoke("StartLoad", delay + 0.8f);
        }
    }

    /// <summary>
    /// The coroutines are started by name string, so they must keep these names.
    /// </summary>
    void StartLoad()
    {
        if (LevelManager.currentLevel != 40)
            StartCoroutine("LoadScoreMenu");
        else
        {
            ScoreMenu.OnLevelFinish();
            StartCoroutine("LoadBossOutro");
        }
    }

    IEnumerator LoadScoreMenu()
    {
        AsyncOperation async = Application.LoadLevelAsync("scoremenu");
        // With activation off, the scene loads in the background but does not replace the current
        // one until the 1 s wait ends.
        async.allowSceneActivation = false;
        yield return new WaitForSeconds(1f);
        async.allowSceneActivation = true;
        yield return async;
    }

    IEnumerator LoadBossOutro()
    {
        Credits.GameFinished = true;
        AsyncOperation async = Application.LoadLevelAsync("boss_outro");
        async.allowSceneActivation = false;
        yield return new WaitForSeconds(1f);
        async.allowSceneActivation = true;
        yield return async;
    }
}
