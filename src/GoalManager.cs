/*
 * Owns every Goal, plus the completion counters and the daily-streak state they are measured
 * against. The constructor builds ListGoals, leaving some goals out on non-tablets and the
 * custom-photo goal out on web or without custom photos, so those fields can stay null.
 * SetCompletedPuzzle is called after a puzzle is finished. It updates the counters, directly
 * completes the SPECIAL goals whose conditions it checks itself, and handles the daily streak and
 * its reminder notification. It then runs CheckGoals, which compares each counter-based goal with
 * its threshold. Save and Load persist the counters and each goal's Obtained flag, so they must be
 * called around these updates to keep progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GoalManager
{
    /// <summary>
    /// Order of creation is the order CheckGoals visits goals, so it is also the order popups are
    /// raised when several goals are reached at once.
    /// </summary>
    public List<Goal> ListGoals = new List<Goal>();

    //collect-goals
    public Goal GoalCompletePuzzles1;
    public Goal GoalCompletePuzzles2;
    public Goal GoalCompletePuzzles3;
    public Goal GoalCompletePuzzles4;
    public Goal GoalCompletePuzzles5;
    public Goal GoalCompletePuzzles6;
    public Goal GoalCompletePuzzles7;
    public Goal GoalCompletePuzzles8;

    public Goal GoalDailyExclusive1;
    public Goal GoalDailyExclusiveInRow1;
    public Goal GoalDailyExclusiveInRow2;

    public Goal GoalCompleteSize2x2;
    public Goal GoalCompleteSize3x3;
    public Goal GoalCompleteSize4x4;
    public Goal GoalCompleteSize5x5;
    public Goal GoalCompleteSize6x6;
    public Goal GoalCompleteSize8x8;
    public Goal GoalCompleteSize10x10;
    public Goal GoalCompleteSize13x13;
    public Goal GoalCompleteSize16x16;
    public Goal GoalCompleteSize20x20;

    public Goal GoalStars1;//star-man
    public Goal GoalStars2;
    public Goal GoalStars3;
    public Goal GoalStars4;
    public Goal GoalStars5;

    //atchievements time
    public Goal GoalTimePuzzle1;
    public Goal GoalTimePuzzle2;
    public Goal GoalTimePuzzle3;
    public Goal GoalTimePuzzle4;


    //the rotate achievements
    public Goal GoalRotatePuzzle1;
    public Goal GoalRotatePuzzle2;
    public Goal GoalRotatePuzzle3;


    public Goal GoalCustomPhoto;




    /// <summary>
    /// Total of every non-null completion, counted before the width-specific counters.
    /// </summary>
    public int NumCompletedPuzzles = 0;
    public int NumCompletedPuzzles2x2 = 0;
    public int NumCompletedPuzzles3x3 = 0;
    public int NumCompletedPuzzles4x4 = 0;
    public int NumCompletedPuzzles5x5 = 0;
    public int NumCompletedPuzzles6x6 = 0;
    public int NumCompletedPuzzles8x8 = 0;
    public int NumCompletedPuzzles10x10 = 0;
    public int NumCompletedPuzzles13x13 = 0;
    public int NumCompletedPuzzles16x16 = 0;
    public int NumCompletedPuzzles20x20 = 0;
    public int NumDailyExclusiveCompletedPuzzles = 0;

    /// <summary>
    /// Current streak of consecutive daily puzzles. It is compared against the dailyexclusiveinrow
    /// goals (3 and 7).
    /// </summary>
    public int NumCompletedDailyExclusivesInRow = 0;

    /// <summary>
    /// ID of the last daily puzzle counted toward the streak. Empty means no streak has started.
    /// </summary>
    public string PreviousCompletedDailyExclusive = string.Empty;

    public GoalManager()
    {
        //new achievemetns//
        GoalCompleteSize2x2 = new Goal("completesize2x2", "completesize", "xxx", 1, false, 1, 4, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
        ListGoals.Add(GoalCompleteSize2x2);

        GoalCompleteSize3x3 = new Goal("completesize3x3", "completesize", "xxx", 2, false, 1, 9, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
        ListGoals.Add(GoalCompleteSize3x3);

        GoalCompleteSize4x4 = new Goal("completesize4x4", "completesize", "xxx", 3, false, 1, 16, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
        ListGoals.Add(GoalCompleteSize4x4);

        GoalCompleteSize5x5 = new Goal("completesize5x5", "completesize", "xxx", 4, false, 1, 25, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
        ListGoals.Add(GoalCompleteSize5x5);

        GoalCompleteSize6x6 = new Goal("completesize6x6", "completesize", "xxx", 5, false, 1, 36, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
        ListGoals.Add(GoalCompleteSize6x6);

        GoalCompleteSize8x8 = new Goal("completesize8x8", "completesize", "xxx", 6, false, 1, 64, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
        ListGoals.Add(GoalCompleteSize8x8);

        GoalCompleteSize10x10 = new Goal("completesize10x10", "completesize", "xxx", 7, false, 1, 100, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
        ListGoals.Add(GoalCompleteSize10x10);

        // These goals exist only on tablets. On other devices the fields stay null, which is why
        // SetCompletedPuzzle null-checks every special goal.
        if (Globals.IsTablet())
        {
            GoalCompleteSize13x13 = new Goal("completesize13x13", "completesize", "xxx", 8, false, 1, 169, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
            ListGoals.Add(GoalCompleteSize13x13);

            GoalCompleteSize16x16 = new Goal("completesize16x16", "completesize", "xxx", 9, false, 1, 256, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
            ListGoals.Add(GoalCompleteSize16x16);

            GoalCompleteSize20x20 = new Goal("completesize20x20", "completesize", "xxx", 10, false, 1, 400, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE);
            ListGoals.Add(GoalCompleteSize20x20);
        } 


        //time puzzle
        GoalTimePuzzle1 = new Goal("timepuzzle1", "timepuzzlesecs", "xxx", 1, false, 30, 16, Goal.GOAL_PROGRESS.SPECIAL);
        ListGoals.Add(GoalTimePuzzle1);

        GoalTimePuzzle2 = new Goal("timepuzzle2", "timepuzzlemins", "xxx", 2, false, 5, 64, Goal.GOAL_PROGRESS.SPECIAL);
        ListGoals.Add(GoalTimePuzzle2);

        GoalTimePuzzle3 = new Goal("timepuzzle3", "timepuzzlemins", "xxx", 3, false, 15, 100, Goal.GOAL_PROGRESS.SPECIAL);
        ListGoals.Add(GoalTimePuzzle3);

        if (Globals.IsTablet())
        {
            GoalTimePuzzle4 = new Goal("timepuzzle4", "timepuzzlemins", "xxx", 5, false, 75, 400, Goal.GOAL_PROGRESS.SPECIAL);
            ListGoals.Add(GoalTimePuzzle4);
        }


        //rotate
        GoalRotatePuzzle1 = new Goal("rotatepuzzle1", "rotatepuzzle", "xxx", 3, false, -1, 36, Goal.GOAL_PROGRESS.SPECIAL);
        ListGoals.Add(GoalRotatePuzzle1);

        GoalRotatePuzzle2 = new Goal("rotatepuzzle2", "rotatepuzzle", "xxx", 5, false, -1, 100, Goal.GOAL_PROGRESS.SPECIAL);
        ListGoals.Add(GoalRotatePuzzle2);

        if (Globals.IsTablet())
        {
            GoalRotatePuzzle3 = new Goal("rotatepuzzle3", "rotatepuzzle", "xxx", 10, false, -1, 400, Goal.GOAL_PROGRESS.SPECIAL);
            ListGoals.Add(GoalRotatePuzzle3);
        }


        //when using custom photo
        if (!Globals.IsWeb() && !Globals.HasNotCustomPhoto())
        {
            GoalCustomPhoto = new Goal("customphoto", "customphoto", "xxx", 1, false, -1, -1, Goal.GOAL_PROGRESS.SPECIAL);
            ListGoals.Add(GoalCustomPhoto);
        }



        //daily goals
        GoalDailyExclusive1 = new Goal("dailyexclusive1", "dailyexclusive", "xxx", 1, true, 1, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_PUZZLES);
        ListGoals.Add(GoalDailyExclusive1);

        GoalDailyExclusiveInRow1 = new Goal("dailyexclusiveinrow1", "dailyexclusiveinrow", "xxx", 2, true, 3, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_PUZZLES_ROW);
        ListGoals.Add(GoalDailyExclusiveInRow1);

        GoalDailyExclusiveInRow2 = new Goal("dailyexclusiveinrow2", "dailyexclusiveinrow", "xxx", 3, true, 7, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_PUZZLES_ROW);
        ListGoals.Add(GoalDailyExclusiveInRow2);



        //puzzles goals
        GoalCompletePuzzles1 = new Goal("completepuzzles1", "completepuzzles", "xxx", 1, true, 5, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES);
        ListGoals.Add(GoalCompletePuzzles1);

        GoalCompletePuzzles2 = new Goal("completepuzzles2", "completepuzzles", "xxx", 2, true, 25, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES);
        ListGoals.Add(GoalCompletePuzzles2);

        GoalCompletePuzzles3 = new Goal("completepuzzles3", "completepuzzles", "xxx", 3, true, 50, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES);
        ListGoals.Add(GoalCompletePuzzles3);

        GoalCompletePuzzles4 = new Goal("completepuzzles4", "completepuzzles", "xxx", 4, true, 100, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES);
        ListGoals.Add(GoalCompletePuzzles4);

        GoalCompletePuzzles5 = new Goal("completepuzzles5", "completepuzzles", "xxx", 6, true, 250, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES);
        ListGoals.Add(GoalCompletePuzzles5);

        GoalCompletePuzzles6 = new Goal("completepuzzles6", "completepuzzles", "xxx", 10, true, 500, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES);
        ListGoals.Add(GoalCompletePuzzles6);

        GoalCompletePuzzles7 = new Goal("completepuzzles7", "completepuzzles", "xxx", 15, true, 1000, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES);
        ListGoals.Add(GoalCompletePuzzles7);

        GoalCompletePuzzles8 = new Goal("completepuzzles8", "completepuzzles", "xxx", 20, true, 2000, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES);
        ListGoals.Add(GoalCompletePuzzles8);



        //stars goals
        GoalStars1 = new Goal("starman1", "starman", "xxx", 3, true, 100, -1, Goal.GOAL_PROGRESS.NUM_STARS);
        ListGoals.Add(GoalStars1);

        GoalStars2 = new Goal("starman2", "starman", "xxx", 4, true, 250, -1, Goal.GOAL_PROGRESS.NUM_STARS);
        ListGoals.Add(GoalStars2);

        GoalStars3 = new Goal("starman3", "starman", "xxx", 5, true, 500, -1, Goal.GOAL_PROGRESS.NUM_STARS);
        ListGoals.Add(GoalStars3);

        GoalStars4 = new Goal("starman4", "starman", "xxx", 10, true, 1000, -1, Goal.GOAL_PROGRESS.NUM_STARS);
        ListGoals.Add(GoalStars4);

        GoalStars5 = new Goal("starman5", "starman", "xxx", 20, true, 2000, -1, Goal.GOAL_PROGRESS.NUM_STARS);
        ListGoals.Add(GoalStars5);
    }

    public void Save()
    {
        // The 13x13 to 20x20 counters are saved and loaded on every device, even where their goals
        // are not created.
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles", NumCompletedPuzzles, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles2x2", NumCompletedPuzzles2x2, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles3x3", NumCompletedPuzzles3x3, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles4x4", NumCompletedPuzzles4x4, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles5x5", NumCompletedPuzzles5x5, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles6x6", NumCompletedPuzzles6x6, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles8x8", NumCompletedPuzzles8x8, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles10x10", NumCompletedPuzzles10x10, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles13x13", NumCompletedPuzzles13x13, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles16x16", NumCompletedPuzzles16x16, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedPuzzles20x20", NumCompletedPuzzles20x20, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumCompletedDailyExclusivesInRow", NumCompletedDailyExclusivesInRow, true);
        Globals.TheSavegame.save.SetInt("s.stats.NumDailyExclusiveCompletedPuzzles", NumDailyExclusiveCompletedPuzzles, true);
        Globals.TheSavegame.save.SetString("s.stats.PreviousCompletedDailyExclusive", PreviousCompletedDailyExclusive, true);

        // Each goal writes its own Obtained flag under "s.g." plus its ID.
        for (int i = 0; i < ListGoals.Count; i++)
        {
            ListGoals[i].Save();
        }
    }

    public void Load(bool checkIcloud)
    {
        // Missing keys default to 0 or empty, so a fresh save starts all counters and the streak
        // from nothing.
        NumCompletedPuzzles = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles", 0, checkIcloud, true, false);
        NumCompletedPuzzles2x2 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles2x2", 0, checkIcloud, true, false);
        NumCompletedPuzzles3x3 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles3x3", 0, checkIcloud, true, false);
        NumCompletedPuzzles4x4 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles4x4", 0, checkIcloud, true, false);
        NumCompletedPuzzles5x5 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles5x5", 0, checkIcloud, true, false);
        NumCompletedPuzzles6x6 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles6x6", 0, checkIcloud, true, false);
        NumCompletedPuzzles8x8 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles8x8", 0, checkIcloud, true, false);
        NumCompletedPuzzles10x10 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles10x10", 0, checkIcloud, true, false);
        NumCompletedPuzzles13x13 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles13x13", 0, checkIcloud, true, false);
        NumCompletedPuzzles16x16 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles16x16", 0, checkIcloud, true, false);
        NumCompletedPuzzles20x20 = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedPuzzles20x20", 0, checkIcloud, true, false);
        NumCompletedDailyExclusivesInRow = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedDailyExclusivesInRow", 0, checkIcloud, true, false);
        NumDailyExclusiveCompletedPuzzles = Globals.TheSavegame.save.GetInt("s.stats.NumDailyExclusiveCompletedPuzzles", 0, checkIcloud, true, false);
        PreviousCompletedDailyExclusive = Globals.TheSavegame.save.GetString("s.stats.PreviousCompletedDailyExclusive", string.Empty, checkIcloud, true, false);

        for (int i = 0; i < ListGoals.Count; i++)
        {
            ListGoals[i].Load(checkIcloud);
        }
    }

    //return true of a new goal is reached
    public bool CheckGoals()
    {
        bool anyNewGoalsReached = false;

        // Visits every goal in ListGoals, including those already obtained, so those pass through
        // the re-report branch of ObtainedGoal.
        for (int i = 0; i < ListGoals.Count; i++)
        {
            Goal g = ListGoals[i];
            if (CheckReachedGoal(g))
            {
                // Counts as new only if not obtained before this call. The result is true even
                // when ObtainedGoal then leaves Obtained false because SceneMain is not loaded.
                if (!g.Obtained)
                {
                    anyNewGoalsReached = true;
                }

                g.ObtainedGoal();

            }
        }

        return anyNewGoalsReached;
    }

    private bool CheckReachedGoal(Goal g)
    {
        // SPECIAL goals have no counter, and GetGoalProgress would return -1 for them.
        if (g.GoalProgress == Goal.GOAL_PROGRESS.SPECIAL)
        {
            return false;
        }

        // For example, starman2 has GoalValue 250, so a StarsCount of 250 or more reaches it.
        return (g.GetGoalProgress() >= g.GoalValue);
    }


    //define completed custom/dailychallenge etc
    public void SetCompletedPuzzle(PackDataItem pdi, int completedTime)
    {
        // With no pack item, no counter changes and only the existing goals are re-checked.
        if (pdi == null)
        {
            CheckGoals();
            return;
        }

        // A non-null pdi requires SceneMain.Instance, its puzzle and its packs to exist, since
        // they are used without checks below.
        NumCompletedPuzzles++;

        // Only the listed widths have a counter. A width such as 7 adds only to
        // NumCompletedPuzzles.
        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 2)
        {
            NumCompletedPuzzles2x2++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 3)
        {
            NumCompletedPuzzles3x3++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 4)
        {
            NumCompletedPuzzles4x4++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 5)
        {
            NumCompletedPuzzles5x5++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 6)
        {
            NumCompletedPuzzles6x6++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 8)
        {
            NumCompletedPuzzles8x8++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 10)
        {
            NumCompletedPuzzles10x10++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 13)
        {
            NumCompletedPuzzles13x13++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 16)
        {
            NumCompletedPuzzles16x16++;
        }

        if (SceneMain.Instance.ThePuzzle.puzzleWidth == 20)
        {
            NumCompletedPuzzles20x20++;
        }

        // Counts every completion of the current daily item, including repeats of the same one.
        // The streak below ignores repeats.
        if (pdi == SceneMain.Instance.ThePacksBehaviour.DailyPackDataItem)
        {
            NumDailyExclusiveCompletedPuzzles++;
        }

        if (GoalCustomPhoto != null && !GoalCustomPhoto.Obtained)
        {
            // Completed directly because SPECIAL goals are skipped by CheckGoals.
            if (pdi.ID == "custom")
            {
                GoalCustomPhoto.ObtainedGoal();
            }
        }

        //special goals

        if (GoalTimePuzzle1 != null && !GoalTimePuzzle1.Obtained)
        {
            // Any puzzle with at least GoalValue2 cells qualifies. For example, width 8 gives 64,
            // which is at least 16, so it can earn timepuzzle1. This goal compares completedTime
            // itself with GoalValue 30.
            if (SceneMain.Instance.ThePuzzle.puzzleWidth*SceneMain.Instance.ThePuzzle.puzzleWidth >= GoalTimePuzzle1.GoalValue2)
            {
                if (completedTime <= GoalTimePuzzle1.GoalValue)
                {
                    GoalTimePuzzle1.ObtainedGoal();
                }
            }
        }

        if (GoalTimePuzzle2 != null && !GoalTimePuzzle2.Obtained)
        {
            if (SceneMain.Instance.ThePuzzle.puzzleWidth*SceneMain.Instance.ThePuzzle.puzzleWidth >= GoalTimePuzzle2.GoalValue2)
            {
                // Integer division truncates, so a completedTime of 359 gives 5, which passes
                // GoalValue 5.
                if (completedTime/60 <= GoalTimePuzzle2.GoalValue)
                {
                    GoalTimePuzzle2.ObtainedGoal();
                }
            }   
        }

        if (GoalTimePuzzle3 != null && !GoalTimePuzzle3.Obtained)
        {
            if (SceneMain.Instance.ThePuzzle.puzzleWidth*SceneMain.Instance.ThePuzzle.puzzleWidth >= GoalTimePuzzle3.GoalValue2)
            {
                if (completedTime/60 <= GoalTimePuzzle3.GoalValue)
                {
                    GoalTimePuzzle3.ObtainedGoal();
                }
            }   
        }

        if (GoalTimePuzzle4 != null && !GoalTimePuzzle4.Obtained)
        {
            if (SceneMain.Instance.ThePuzzle.puzzleWidth*SceneMain.Instance.ThePuzzle.puzzleWidth >= GoalTimePuzzle4.GoalValue2)
            {
                if (completedTime/60 <= GoalTimePuzzle4.GoalValue)
                {
                    GoalTimePuzzle4.ObtainedGoal();
                }
            }   
        }


        
        if (GoalRotatePuzzle1 != null && !GoalRotatePuzzle1.Obtained)
        {
            if (SceneMain.Instance.ThePuzzle.puzzleWidth*SceneMain.Instance.ThePuzzle.puzzleWidth >= GoalRotatePuzzle1.GoalValue2)
            {
                // Needs both enough cells (width 6 gives 36, enough for rotatepuzzle1) and
                // rotation turned on for this puzzle.
                if (SceneMain.Instance.ThePuzzle.rotationEnabled)
                {
                    GoalRotatePuzzle1.ObtainedGoal();
                }
            }   
        }

        if (GoalRotatePuzzle2 != null && !GoalRotatePuzzle2.Obtained)
        {
            if (SceneMain.Instance.ThePuzzle.puzzleWidth*SceneMain.Instance.ThePuzzle.puzzleWidth >= GoalRotatePuzzle2.GoalValue2)
            {
                if (SceneMain.Instance.ThePuzzle.rotationEnabled)
                {
                    GoalRotatePuzzle2.ObtainedGoal();
                }
            }   
        }

        if (GoalRotatePuzzle3 != null && !GoalRotatePuzzle3.Obtained)
        {
            if (SceneMain.Instance.ThePuzzle.puzzleWidth*SceneMain.Instance.ThePuzzle.puzzleWidth >= GoalRotatePuzzle3.GoalValue2)
            {
                if (SceneMain.Instance.ThePuzzle.rotationEnabled)
                {
                    GoalRotatePuzzle3.ObtainedGoal();
                }
            }   
        }




        if (pdi == SceneMain.Instance.ThePacksBehaviour.DailyPackDataItem)
        {
            // The first daily completion starts a streak of 1.
            if (PreviousCompletedDailyExclusive == string.Empty)
            {
                PreviousCompletedDailyExclusive = pdi.ID;
                NumCompletedDailyExclusivesInRow = 1;
            }
            else
            {
                // Finishing the same daily item again leaves the streak and the stored ID
                // untouched.
                if (PreviousCompletedDailyExclusive != pdi.ID)
                {
                    // Removes every "daily-" so only the number part is left to parse. An ID with
                    // nothing left, or text that does not parse to a number, ends up resetting the
                    // streak to 1.
                    string previousNum = PreviousCompletedDailyExclusive.Replace("daily-", string.Empty);
                    string currentNum = pdi.ID.Replace("daily-", string.Empty);

                    bool previousWasYesterdayDailyChallenge = false;

                    if (!string.IsNullOrEmpty(previousNum) && !string.IsNullOrEmpty(currentNum))
                    {
                        int previousNumInt = Globals.TryParseInt(previousNum, -1);
                        int currentNumInt = Globals.TryParseInt(currentNum, -1);

                        if (previousNumInt != -1 && currentNumInt != -1)
                        {
                            // The day after the previous one wraps back to 1 when it reaches
                            // PacksBehaviour.NUM_DAILY. For example, previous 4 becomes 5, and a
                            // current 5 extends the streak.
                            previousNumInt++;
                            if (previousNumInt >= PacksBehaviour.NUM_DAILY)
                            {
                                previousNumInt = 1;
                            }

                            if (previousNumInt == currentNumInt)
                            {
                                previousWasYesterdayDailyChallenge = true;
                            }
                        }
                    }


                    if (previousWasYesterdayDailyChallenge)
                    {
                        PreviousCompletedDailyExclusive = pdi.ID;
                        NumCompletedDailyExclusivesInRow++;
                    }
                    else
                    {
                        // Any gap or unreadable number starts a new streak from this puzzle.
                        PreviousCompletedDailyExclusive = pdi.ID;
                        NumCompletedDailyExclusivesInRow = 1;
                    }
                }
            }
            

            System.DateTime dateNow = DateTime.Now;
            System.DateTime dtAtLeast11 = dateNow;
            // Hours 0 to 9 and 23 are moved to 11:00 of the same day. Hour 22 still counts as
            // acceptable.
            if (dtAtLeast11.Hour < 10 || dtAtLeast11.Hour > 22) // keep it reasonable for user
            {
                dtAtLeast11 = new DateTime(dateNow.Year, dateNow.Month, dateNow.Day, 11, 0, 0, dateNow.Kind);
            }

            // At 15:00 the delay is 48 hours. At 23:30 it is 11:00 today plus 48 hours, a delay of
            // 35.5 hours. At 02:00 it is 57 hours.
            System.DateTime nowPlus48Hours = dtAtLeast11.AddHours(48);

            // The delay from now, so a reminder from a night or early-morning finish comes at 11:00.
            // Only the delay is passed to the scheduler.
            TimeSpan notificationDelay = nowPlus48Hours.Subtract(dateNow);

            // Cancels any earlier scheduled reminder first, so each daily completion leaves at
            // most one pending. The stored ID is only replaced when a new reminder is scheduled.
            if (Globals.TheOptions.AndroidDailyNotificationId != -1)
            {
                Prime31.EtceteraAndroid.cancelNotification(Globals.TheOptions.AndroidDailyNotificationId);
            }

            if (Globals.TheOptions.Notifications)
            {
                string txtNotification = Globals.TextManager.GetText("notification daily", string.Empty);
                // Delay is passed as whole seconds. The cast drops any fractional part.
                Prime31.AndroidNotificationConfiguration config = new Prime31.AndroidNotificationConfiguration((long)notificationDelay.TotalSeconds, Globals.GAMENAME,
                   txtNotification, txtNotification);
                config.extraData = "notification daily";
                config.sound = false;
                config.vibrate = false;

                // The returned ID is kept in options so the next daily completion can cancel this
                // reminder.
                Globals.TheOptions.AndroidDailyNotificationId = Prime31.EtceteraAndroid.scheduleNotification(config);
            }
        }

        // Runs after all counters are updated so the counter-based goals see this completion.
        // Nothing here saves, so the caller must call Save to keep the new counts.
        CheckGoals();
    }
}
