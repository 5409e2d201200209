/*
 * Enforces daily play limits for players whose stored age is 5 to 17, using local time and
 * PlayerPrefs. StartTimer refuses play between 22:00 and 08:00, and restores or resets the saved
 * play time by day of year. It grants 3 hours on weekends and listed days and 1.5 hours otherwise,
 * then either shows the end-of-time window or starts a coroutine that ticks every second. That
 * coroutine saves the elapsed time on each tick and shows the window once the allowance is used
 * up. Stored ages of 18 or more go to the main menu instead.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public float timeElapsed = 0;           //time that has already elapsed in seconds
    public float playTime = 5400f;         //level time in seconds for the game level, the time that is allotted for the game
    public bool timerEnabled = false;       //timer activation status
    public bool  timeEnded = false;         //the state of the end of the level time

    /// <summary>
    /// Days of the year on which the longer allowance applies.
    /// </summary>
    [SerializeField] List<int> selebrates;

    int day =  -1;
    int age;
    #region singleton
    public static Timer Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    #endregion

    IEnumerator ExecuteAfterTime(float timeInSec)
    {
        // Each pass waits timeInSec and then adds it, so elapsed time is counted in whole ticks
        // and, with the default of 1, saved every second.
        while (timeElapsed < playTime)
        {
            yield return new WaitForSeconds(timeInSec);

            timeElapsed += timeInSec;

            PlayerPrefs.SetFloat("PlayedTime", timeElapsed);

            System.DateTime currentDate = System.DateTime.Now;
            // Crossing into night hours ends the loop quietly: timeEnded stays false and no window
            // is shown.
            if (currentDate.Hour >= 22 || currentDate.Hour < 8)
            {
                timeEnded = false;
                yield break;
            }
            Debug.LogError("Played Time = " + timeElapsed);
            float tme = playTime - timeElapsed;
            Debug.LogError("time will end in " + tme + " seconds");
        }

        timeEnded = true;
        UIController.ShowWindow(EUIType.ChinaEndTime);
    }


    public void StartTimer()
    {
        age = PlayerPrefs.GetInt("ID");
        day = PlayerPrefs.GetInt("Day");

        System.DateTime currentDate = System.DateTime.Now;

        Debug.LogError("currentDate.Hour= "+currentDate.Hour);

        Debug.LogError("currentDate.DayOfWeek= " + currentDate.DayOfWeek);

        Debug.LogError("currentDate.DayOfYear= " + currentDate.DayOfYear);

        System.DayOfWeek days = currentDate.DayOfWeek;

        // Only stored ages 5 to 17 are limited; 18 and over go to the main menu, and values below
        // 5, including the 0 returned for a missing key, match neither branch.
        if (age > 4 && age < 18) // youngeger then 18 years old
        {
            // Night play is refused without starting the coroutine or showing the end window.
            if (currentDate.Hour >= 22 || currentDate.Hour < 8)
            {
                timeEnded = false;
                return;
            }
            
            // A missing Day key reads as 0, so the first run takes today and keeps the current
            // timeElapsed; the same day resumes the saved time, and any other day starts from
            // zero.
            if (day < 1)
            {
                day = currentDate.DayOfYear;

            } else if( day == currentDate.DayOfYear)
            {
                timeElapsed = PlayerPrefs.GetFloat("PlayedTime");
            } else
            {
                timeElapsed = 0;
            }

            // Today is stored before the limit check, so the next start on the same day resumes
            // from PlayedTime.
            PlayerPrefs.SetInt("Day", currentDate.DayOfYear);

            // Weekends and days listed in selebrates get 10800 s (3 h); all other days get 5400 s
            // (1.5 h).
            if (days.ToString()=="Sunday" || days.ToString() == "Saturday")
            {
                Debug.LogError("HOLLIDAYS");
                playTime = 10800f;

            } else if (selebrates.Contains(currentDate.DayOfYear))
            {
                playTime = 10800f;
            }
            else {
                playTime = 5400f;
            }

            // Time already used up today ends play at once; for example, 5400 saved on a weekday.
            if (timeElapsed >= playTime)
            {
                timeEnded = true;
                UIController.ShowWindow(EUIType.ChinaEndTime);
                return;

            }

            timerEnabled = true;    //enable timer
            StartCoroutine(ExecuteAfterTime(1f));
            
        }
        else if (age >= 18) // >= 18
        {
            Debug.LogError("Age= " + age);
            StartCoroutine(MainMenuScreen());
        }
    }

    IEnumerator MainMenuScreen()
    {
        yield return new WaitForEndOfFrame();
        UIController.ShowWindow(EUIType.MainMenuScreen);
    }

    public void StopTimer()     
    {
        timerEnabled = false; 
    }
}
