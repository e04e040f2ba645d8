/*
 * Runs a sound-settings panel. On Start it queues an elastic slide of the panel to the main
 * camera's x and y, optionally behind a one-time delay, and Update advances the queued actions
 * every frame. The music and sound buttons toggle their slider between zero and a value backed up
 * in PlayerPrefs. Closing, by OK or Escape, happens once: it drops pending actions, saves
 * PlayerPrefs, slides the panel up and removes it, and calls closeFunction on closeTarget.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundMenu : MonoBehaviour {
    /// <summary>
    /// Read by the next Start and reset there, so the delay applies to one panel only.
    /// </summary>
    public static float delay = 0;
    public Slider musicSlider;
    public Slider soundSlider;
    /// <summary>
    /// Set by the first close so that a later OK click or Escape press does nothing.
    /// </summary>
    private bool closed;
    public GameObject closeTarget;
    public string closeFunction = string.Empty;
    List<BaseAction> m_actions = new List<BaseAction>();

    private Slider currentSlider;
    private Rect checkRect = new Rect();

    void Start() {
        Vector3 pos = Camera.main.transform.position;
        // Keeps the camera's x and y but places the panel 2 units nearer on z than its current
        // depth.
        pos.z = this.transform.position.z - 2;

        EaseElasticOutAction a = new EaseElasticOutAction(
              new ActionMoveTo(this.gameObject, pos, 1), 0.5f);

        // A delay of 0.05 s or less is ignored and is not cleared.
        if(delay > 0.05f){
            m_actions.Add(new DelayAction(a, delay));
            delay = 0;
        } else {
            m_actions.Add(a);
        }
    }

    void Update() {
        BaseAction.UpdateActionsPaused(m_actions);

        if(Input.GetKeyDown(KeyCode.Escape)){
            OkButtonClick();
        }
    }

    public void SoundButtonClick() {
        // Mute toggle: a positive value is backed up before zeroing. At zero the backup is
        // restored, or 0.5 if none was ever saved.
        if (soundSlider.GetValue() > 0) {
            PlayerPrefs.SetFloat("volume_sound_backup", soundSlider.GetValue());
            soundSlider.SetValue(0);
        } else {
            soundSlider.SetValue(PlayerPrefs.GetFloat("volume_sound_backup", 0.5f));
        }
    }

    public void MusicButtonClick() {
        if (musicSlider.GetValue() > 0) {
            PlayerPrefs.SetFloat("volume_music_backup", musicSlider.GetValue());
            musicSlider.SetValue(0);
        } else {
            musicSlider.SetValue(PlayerPrefs.GetFloat("volume_music_backup", 0.5f));
        }
    }

    public void OkButtonClick() {
        if(closed) return;
        // Clears the opening slide if it is still running, so it cannot fight the closing move.
        m_actions.Clear();
        closed = true;

        PlayerPrefs.Save();

        Vector3 pos = Camera.main.transform.position;
        pos.z = this.transform.position.z;

        Vector3 targetPos = pos;
        // The target is 10 units above the camera at the panel's own depth.
        targetPos.y += 10;

        var seq = new ActionSequence();
        seq.AddAction(new EaseSineInAction(new ActionMoveTo(this.gameObject, targetPos, 0.3f)));
        seq.AddAction(new ActionRemoveSelf(this.gameObject));
        m_actions.Add(seq);

        // The notification is sent at once, not after the slide finishes.
        closeTarget.SendMessage(closeFunction);
    }
}
