/*
 * Exercises the daily bonus: checks at start and on a button press, records the given day and time
 * from the bonus event, and labels it with seconds elapsed.
 */
using UnityEngine;

public class dailybonustest : MonoBehaviour {

    int lastBonus;
    /// <summary>
    /// -1 marks no bonus; the label shows a day only when above zero.
    /// </summary>
    int bonusGiven = -1;

    // Use this for initialization
    void Start() {

        DailyBonus.OnBonusGiven += OnGiveBonus;

        DailyBonus.Check();
    
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI() {

        if (GUI.Button(new Rect(10, (Screen.height - 100) - 10, 200, 100), "Check bonus")) {

            // Clears the shown day so only a fresh bonus event brings it back.
            bonusGiven = -1;
            DailyBonus.Check();
        
        }

        if (bonusGiven > 0) {

            GUI.Label(new Rect(10, 10, 200, 200), "Daily bonus given for day: "+bonusGiven+", "+(CloudPlayerPrefs.TimeStamp()-lastBonus)+" seconds ago");
        
        } else {

            GUI.Label(new Rect(10, 10, 200, 200), "No bonus today");
        
        }
         
        
    
    }

    void OnGiveBonus(int day) {

        lastBonus = CloudPlayerPrefs.TimeStamp();
        bonusGiven = day;
    
    }

}
