/*
 * Controls the shop popup. On open it hides both HUD sides, stops any running recording, and shows
 * the recording toggle, set from the saved EVERYPLAY_ENABLED value, if recording is supported.
 * Escape does nothing while a loading popup is open; otherwise it closes the info panel, then an
 * open purchase popup, and then the shop, in that order. OnClose restores the HUD, resumes the
 * player's run, starts recording if the toggle is on, and saves the toggle. ShowInfo swaps the
 * item list for a localized description and icon, and OnInfoBack reverses this.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemShop : MonoBehaviour
{
    public GameObject leftHUD;
    public GameObject rightHUD;

    public GameObject everyPlay;

    public GameObject info;
    public TMPro.TextMeshPro infoText;
    public tk2dSprite infoSprite;

    public ToggleSlider everyPlayToggle;

    public List<GameObject> items = new List<GameObject>();

    void Start()
    {
        leftHUD.SetActive(false);
        rightHUD.SetActive(false);

        if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported())
        {
            everyPlay.SetActive(true);
            if (Everyplay.IsRecording())
                Everyplay.StopRecording();

            // Without an assigned toggle, one is searched for under the recording object. If none
            // is found, the setting is neither shown nor saved.
            if (everyPlayToggle == null)
                everyPlayToggle = everyPlay.GetComponentInChildren<ToggleSlider>();

            if (everyPlayToggle != null)
            {
                everyPlayToggle.active = CloudPlayerPrefs.Ptr().GetInt("EVERYPLAY_ENABLED", 0) == 1;
                everyPlayToggle.UpdateSlider();
            }
        }
        else
        {
            everyPlay.SetActive(false);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(LoadingPopup.IsOpen())
				return;

            if(info.activeInHierarchy)
            {
                OnInfoBack();
            }
            else if(PurchasePopup.IsOpen())
            {
                PurchasePopup.ClosePopup();
            }
            else
            {
                gameObject.GetComponent<Popup>().ForceClose();
            }
        }
    }

    public void OnClose()
    {
        leftHUD.SetActive(true);
        rightHUD.SetActive(true);

        Popup popup = gameObject.GetComponent<Popup>();
        // The run resumes through the camera's follow target, so the popup's cam must carry a
        // CameraFollow that has a player.
        popup.cam.GetComponent<CameraFollow>().player.StartRun();

        if (everyPlayToggle != null)
        {
            if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported() && everyPlayToggle.active)
            {
                Everyplay.StartRecording();
                Debug.Log("Started recording");
            }

            // This is saved whenever a toggle exists, whether or not recording is supported.
            CloudPlayerPrefs.Ptr().SetInt("EVERYPLAY_ENABLED", everyPlayToggle.active ? 1 : 0);
        }
    }

    public void OnInfoBack()
    {
        if (info.activeInHierarchy)
        {
            info.SetActive(false);

            for (int i = 0; i < items.Count; i++)
            {
                items[i].SetActive(true);
            }
        }
    }

    public void ShowInfo1()
    {
        ShowInfo("STAR_INFO", "starPowupIcon");
    }

    public void ShowInfo2()
    {
        ShowInfo("DOUBLE_JUMP_INFO", "doublejump");
    }

    public void ShowInfo3()
    {
        ShowInfo("XRAY_INFO", "xray");
    }

    private void ShowInfo(string textID, string spriteName)
    {
        infoText.text = Localization.GetLocalizedString(textID);
        infoSprite.SetSprite(spriteName);
        // The items are hidden so only the info panel shows, and OnInfoBack enables all of them
        // again.
        info.SetActive(true);

        for (int i = 0; i < items.Count; i++)
            items[i].SetActive(false);
    }
}
