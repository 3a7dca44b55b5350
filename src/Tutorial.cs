/*
 * Runs a scripted two-step tutorial on a Board through one shared instance. activate saves the
 * player's difficulty and forces level 1, and startTutorial shows the intro and lays out step 1.
 * Each overlay button press goes through overlayButtonAction, whose choice is set by buttonAction:
 * start step 1, spawn a block, or finish and restore settings. During a step, instructions shows
 * the task and pauses the board, check resumes it once the right column is touched, and nextStep
 * moves on to the next layout and message.
 */
using UnityEngine;
using SmartLocalization;

public class Tutorial : Singleton<Tutorial>
{
    public bool on = false;
    /// <summary>
    /// True while the board waits for the player's touch on the right column.
    /// </summary>
    public bool hold = false;

    private int lastDifficultyLevel = 0;

    private Board board;
    /// <summary>
    /// 0 is the intro, 1 and 2 are the touch tasks, and 3 is the closing screen.
    /// </summary>
    private int step = 0;

    /// <summary>
    /// Selects what the overlay button does: 0 starts step 1, 1 spawns a block, and 2 finishes the
    /// tutorial.
    /// </summary>
    private int buttonAction = 0;

    public void activate(Board board)
    {
        lastDifficultyLevel = Singleton<User>.Instance.difficultyLevel;
        Singleton<User>.Instance.difficultyLevel = 1;

        this.board = board;
        Singleton<GameData>.Instance.updatePaceWithLevel(-1);
        on = true;
        step = 0;
        buttonAction = 0;

        board.overlay.buttonLabel.text = LanguageManager.Instance.GetTextValue("Tutorial_button");
    }

    public void startTutorial()
    {
        board.overlay.gameObject.SetActive(true);
        // step is still 0 from activate, so this shows the intro; prepareStep(1) then lays out the
        // step 1 blocks.
        message();
        board.showIndicator(false);

        // prepare step
        prepareStep(1);
    }

    public void showTutorial()
    {
        buttonAction = 1;
        // Step 1 reuses the blocks laid out by startTutorial, and buttonAction 1 makes later
        // button presses spawn a block instead.
        step = 1;

        board.spawnBlock();
    }

    public void nextStep()
    {
        step++;

        board.overlay.active(true);

        // When step reaches 3, prepareStep only clears the board, and message shows the closing
        // screen.
        prepareStep(step);
        message();
    }

    // Final step: ready to play
    private void finishTutorial()
    {
		Singleton<User>.Instance.difficultyLevel = lastDifficultyLevel;

        board.hideIndicator(false);

        Singleton<GameData>.Instance.updatePaceWithLevel();

        board.overlay.active(false);

        // Set before the save call below so that call can include it.
        Singleton<User>.Instance.doneTutorial = true;

        // Display play button
        board.hud.playAgain();
        board.hud.pauseIconButton.gameObject.SetActive(true);

        // save
        Singleton<User>.Instance.save();
        
        // desactivate tutorial
        board.overlay.gameObject.SetActive(false);
        on = false;
    }

    private void prepareStep(int stepNumber)
    {
        // tutorial = step
        // 0: none
        board.removeAllBlocks();

        // 1: step 1  touch column 3   VERTICAL BLOCK
        if (stepNumber == 1)
        {
            board.addBlock(0, 0, 0);
            board.addBlock(0, 1, 0);
            board.addBlock(0, 2, 0);
        }
        // 2: step 2  touch column 0   HORIZONTAL BLOCK
        else if (stepNumber == 2)
        {
            board.addBlock(0, 0, 0);
            board.addBlock(0, 1, 1);
            board.addBlock(0, 2, 1);
            board.addBlock(0, 3, 1);
        }
    }

    public void message()
    {
        if (on)
        {
            bool ok = true;

            // Step 1 has no case here, so message shows nothing while step 1 runs.
            if (step == 0)
            {
                board.overlay.title.text = LanguageManager.Instance.GetTextValue("Tutorial_step1_title");
                board.overlay.task.text = LanguageManager.Instance.GetTextValue("Tutorial_step1_text");
                board.overlay.textColor(Color.black);
            }
            else if (step == 2)
            {
                board.overlay.title.text = LanguageManager.Instance.GetTextValue("Tutorial_step2_title");
                board.overlay.task.text = LanguageManager.Instance.GetTextValue("Tutorial_step2_text");
                board.overlay.textColor(Color.black); 
            }
            else if (step == 3)
            {
                buttonAction = 2;

                board.overlay.title.text = LanguageManager.Instance.GetTextValue("Tutorial_end_title");
                board.overlay.task.text = LanguageManager.Instance.GetTextValue("Tutorial_end_text");
                board.overlay.buttonLabel.text = LanguageManager.Instance.GetTextValue("Tutorial_done");
                board.overlay.textColor(Color.black);
            } else  {
                ok = false;
            }

            if (ok)
            {
                board.overlay.showMessage(true);
                board.overlay.button.gameObject.SetActive(true);
            }
        }
    }

    public void instructions()
    {
        if (on)
        {
            bool ok = true;

            if (step == 1)
            {
                board.overlay.title.text = LanguageManager.Instance.GetTextValue("Tutorial_step1_task");
                board.overlay.task.text = string.Empty;
                board.overlay.textColor(Color.white);
                board.overlay.animateTouchPoint(true, 3);
            }
            else if (step == 2)
            {
                board.overlay.title.text = LanguageManager.Instance.GetTextValue("Tutorial_step2_task"); 
                board.overlay.task.text = string.Empty;
                board.overlay.textColor(Color.white);
                board.overlay.animateTouchPoint(true, 0);
            } else {
                ok = false;
            }

            if (ok)
            {
                hold = true;
                board.gesturesEnabled = true;
                board.pauseTutorial();
            }

            // These run for any step while on, so outside steps 1 and 2 the message shows without
            // a button and the board is not paused.
            board.overlay.showMessage(true);
            board.overlay.button.gameObject.SetActive(false);
        }
    }

    public void check(int columnNumber)
    {
        if (on)
        {
            // Any other pair of step and column is ignored and changes nothing.
            if ((step == 1 && columnNumber == 3) || (step == 2 && columnNumber == 0))
            {
                // Undoes what instructions set up, then resumes play.
                board.overlay.animateTouchPoint(false, 0);
                board.data.currentBlock.isBeingDragged = false;
                board.showHighlight(false, 0);
                board.gesturesEnabled = false;
                board.overlay.showMessage(false);
                hold = false;
                board.resumeTutorial();
            }
        }
    }

    public void success()
    {
        // Unlike the other methods, this runs whether or not the tutorial is on.
        board.overlay.animateTouchPoint(false, 0);
        board.overlay.showMessage(true);

        board.overlay.title.text = string.Empty;
        board.overlay.task.text = LanguageManager.Instance.GetTextValue("Tutorial_success");
        board.overlay.textColor(Color.white);
    }

    public void overlayButtonAction()
    {
        board.overlay.showMessage(false);

        if (buttonAction == 2)
        {
            finishTutorial();
        }
        else
        {
            board.overlay.active(false);

            switch (buttonAction)
            {
                case 1:
                    // buttonAction stays 1, so each press before the closing screen spawns one
                    // more block.
                    hold = false;
                    board.spawnBlock();
                    break;
                // Value 0, and any value other than 1 or 2, starts the tutorial's first step.
                default:
                    showTutorial();
                    break;
            }
        }
    }
}
