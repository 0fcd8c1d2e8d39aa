/*
 * Formats a time given in seconds as whole minutes and two-digit seconds, through a singleton set
 * in Awake.
 */
using UnityEngine;

public class CommonFunctions : MonoBehaviour {
    public static CommonFunctions instance;

    float timer;
    float minutes;
    float seconds;
    void Awake()
    {
        instance = this;
    }
    public string ConvertTimeToMinutesAndSeconds(float timeLeft)
    {
        // Rounding up first means 59.2 shows as 1:00 and 0.5 shows as 0:01.
        timer = Mathf.CeilToInt(timeLeft);

        minutes = Mathf.FloorToInt(timer / 60);
        seconds = Mathf.FloorToInt(timer - minutes * 60);

        return string.Format("{0:0}:{1:00}", minutes, seconds);
    }

   


}
