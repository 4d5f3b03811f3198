/*
 * Holds one achievement-style goal: its save identity, reward, threshold values, and whether it
 * has been obtained. GetGoalProgress reads the matching counter from Globals.TheGoalManager or
 * Globals.TheOptions, and GoalManager compares that counter with GoalValue. When a goal is
 * reached, ObtainedGoal shows the in-game popup, reports the goal through KxGameSocial and marks
 * it obtained. Only the Obtained flag is written to and read from the savegame, under a key built
 * from ID.
 */
using UnityEngine;

public class Goal
{
    /// <summary>
    /// Only the NUM_* values have a counter in GetGoalProgress. NONE, ALL and SPECIAL give -1
    /// there, and SPECIAL goals are completed only by direct ObtainedGoal calls.
    /// </summary>
    public enum GOAL_PROGRESS
    {
        NONE,
        ALL,
        SPECIAL,
        NUM_COMPLETED_PUZZLES,
        NUM_COMPLETED_DAILY_PUZZLES,
        NUM_COMPLETED_DAILY_PUZZLES_ROW,
        NUM_COMPLETED_SIZE,
        NUM_STARS,
    };

    public string ID = string.Empty;
    public string TextID = string.Empty;
    public string GameservicesID = string.Empty;
    public string Description = string.Empty;
    public bool Obtained = false;
    public int StarReward = 0;
    
    public bool ShowProgress = false;
    /// <summary>
    /// GoalValue is the threshold that progress must reach and replaces "#" in the description.
    /// GoalValue2 replaces "%" and, for NUM_COMPLETED_SIZE, selects the counter by cell count.
    /// </summary>
    public int GoalValue = 0;
    public int GoalValue2 = 0;
    public GOAL_PROGRESS GoalProgress = GOAL_PROGRESS.NONE;
    
    /// <summary>
    /// Not saved, so a goal loaded as obtained is reported again once per Goal instance.
    /// </summary>
    bool TempReported = false;

    public GoalItem GoalItem;

    public Goal(string theID, string theTextID, string theGameservicesID, int theStarReward, bool theShowProgress, int theGoalValue, int theGoalValue2, GOAL_PROGRESS theGoalProgress)
    {
        ID = theID;
        TextID = theTextID;
        GameservicesID = theGameservicesID;
        StarReward = theStarReward;
        ShowProgress = theShowProgress;
        GoalValue = theGoalValue;
        GoalValue2 = theGoalValue2;
        GoalProgress = theGoalProgress;
    }

    public void ObtainedGoal()
    {
        // An already obtained goal is only reported, with no popup. CheckGoals calls this for
        // every reached goal on every check, so TempReported limits it to one report.
        if (Obtained)
        {
            if (!TempReported)
            {
                KxGameSocial.Instance.ReportAchievement(this, 100);
                TempReported = true;
            }
            return;
        }

        // Outside SceneMain nothing changes and Obtained stays false, so the next CheckGoals call
        // tries again.
        if (Application.loadedLevelName == "SceneMain" && SceneMain.Instance != null)
        {
            
            SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("goal completed", string.Empty) + " " + GetDescription(),
                "star-list-on", false, false, this, 3.0f);
            
            KxGameSocial.Instance.ReportAchievement(this, 100);
            
            Obtained = true;
        }
    }

    public int GetGoalProgress()
    {
        // Stays -1 for NONE, ALL and SPECIAL, and for a size goal whose GoalValue2 matches no
        // branch.
        int retVal = -1;

        if (GoalProgress == GOAL_PROGRESS.NUM_COMPLETED_PUZZLES)
        {
            retVal = Globals.TheGoalManager.NumCompletedPuzzles;
        }
        if (GoalProgress == GOAL_PROGRESS.NUM_COMPLETED_DAILY_PUZZLES)
        {
            retVal = Globals.TheGoalManager.NumDailyExclusiveCompletedPuzzles;
        }
        if (GoalProgress == GOAL_PROGRESS.NUM_COMPLETED_DAILY_PUZZLES_ROW)
        {
            retVal = Globals.TheGoalManager.NumCompletedDailyExclusivesInRow;
        }
        if (GoalProgress == GOAL_PROGRESS.NUM_STARS)
        {
            retVal = Globals.TheOptions.StarsCount;
        }

        //new goals

        if (GoalProgress == GOAL_PROGRESS.NUM_COMPLETED_SIZE)
        {
            // GoalValue2 is the cell count, width squared. For example, 16 selects the 4x4
            // counter.
            if (GoalValue2 == 4)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles2x2;
            }
            if (GoalValue2 == 9)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles3x3;
            }
            if (GoalValue2 == 16)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles4x4;
            }
            if (GoalValue2 == 25)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles5x5;
            }
            if (GoalValue2 == 36)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles6x6;
            }
            if (GoalValue2 == 64)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles8x8;
            }
            if (GoalValue2 == 100)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles10x10;
            }
            if (GoalValue2 == 169)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles13x13;
            }
            if (GoalValue2 == 256)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles16x16;
            }
            if (GoalValue2 == 400)
            {
                retVal = Globals.TheGoalManager.NumCompletedPuzzles20x20;
            }
        }

        return retVal;
    }

    public string GetDescription()
    {
        // For completesize3x3 (GoalValue 1, GoalValue2 9), "#" becomes "1" and "%" becomes "9".
        string retVal = Globals.TextManager.GetText("goal description " + TextID, string.Empty).Replace("#", GoalValue.ToString());
        retVal = retVal.Replace("%", GoalValue2.ToString());

        return retVal;
    }





    public void Save()
    {
        Globals.TheSavegame.save.SetBool("s.g." + ID, Obtained, true);
    }
    
    public void Load(bool checkIcloud)
    {
        // A missing key loads as false.
        Obtained = Globals.TheSavegame.save.GetBool("s.g." + ID, false, checkIcloud, true, false);
    }
}
