/*
 * Manages the hourly refill of roulette spins from server time, keeping its state on
 * app.model.RouletteModel. A nextWaveCompletionDate in year 1970 means no wave is running.
 * CalculateWavesPassed grants spins for each elapsed hour up to rouletteMaxSpins, moves or clears
 * that date and reports the grant to the server, while CalculateSecondsPassed only refreshes the
 * countdown. GetWavesToComplete and SetSpinsNotification turn the missing spins into a local
 * notification time. The static app field must be set before any method here is called.
 */
using UnityEngine;
using System;

public static class RouletteUtils
{
    public static MVCApplication app;

    public static void LastWaveOfSpinsDateTime()
    {
    }

    public static void SetLastWaveOfSpinsDateTime()
    {
    }

    public static void SetNextWaveCompletionDate()
    {
        // The next wave ends one hour after the current server time.
        app.model.RouletteModel.nextWaveCompletionDate = app.serverTime.AddHours(1);
    }

    public static int CalculateWavesPassed(bool showFX)
    {
        bool wavesPassed = false;
        // A running wave with spins already at the cap is dropped, which also zeroes the elapsed
        // time below.
        if (app.model.RouletteModel.nextWaveCompletionDate.Year != 1970 &&
            app.model.RouletteModel.SpinsLeft >= app.model.RouletteModel.rouletteMaxSpins)
        {
            app.model.RouletteModel.nextWaveCompletionDate = new DateTime(1970, 1, 1, 0, 0, 0);
            wavesPassed = true;
        }
        // Positive once the due date has passed, negative while the wave is still running.
        var numberTotalOfSeconds = (app.serverTime - app.model.RouletteModel.nextWaveCompletionDate).TotalSeconds;

        if (app.model.RouletteModel.nextWaveCompletionDate.Year == 1970)
            numberTotalOfSeconds = 0;

        int secondsInOneWave = 1 * 60 * 60;
        int wavesNumberToComplete = 0;
        int wavesNumberPassed = 0;

        if (numberTotalOfSeconds >= 0)
        {
            if (numberTotalOfSeconds > 0)
            {
                wavesPassed = true;
                // Counts the wave that just ended plus each full hour after it: a due date 5400
                // seconds ago gives floor(1.5)+1 = 2 waves, and with spinsPerWave 2 and no VIP, 4
                // spins.
                wavesNumberToComplete = Mathf.FloorToInt((float)(numberTotalOfSeconds / secondsInOneWave)) + 1;
                wavesNumberPassed = wavesNumberToComplete * app.model.RouletteModel.spinsPerWave * (app.controller.subscriptionController.IsVIP ? 2 : 1);
            }
            // Caps the grant at the free room: with 3 spins left and a cap of 5, a grant of 4
            // becomes 2, and the timer stops because the cap is reached.
            if (app.model.RouletteModel.SpinsLeft + wavesNumberPassed >= app.model.RouletteModel.rouletteMaxSpins && app.model.RouletteModel.SpinsLeft <= app.model.RouletteModel.rouletteMaxSpins)
            {
                wavesNumberPassed = app.model.RouletteModel.rouletteMaxSpins - app.model.RouletteModel.SpinsLeft;

                if (app.model.RouletteModel.nextWaveCompletionDate.Year != 1970)
                    wavesPassed = true;

                app.model.RouletteModel.nextWaveCompletionDate = new DateTime(1970, 1, 1, 0, 0, 0);
            }
            else if (app.model.RouletteModel.SpinsLeft >= app.model.RouletteModel.rouletteMaxSpins)
            {
                wavesNumberPassed = 0;

                if (app.model.RouletteModel.nextWaveCompletionDate.Year != 1970)
                    wavesPassed = true;

                app.model.RouletteModel.nextWaveCompletionDate = new DateTime(1970, 1, 1, 0, 0, 0);
            }
            else
            {
                // Below the cap with no running wave, a new one-hour wave starts.
                if (app.model.RouletteModel.nextWaveCompletionDate.Year == 1970)
                {
                    wavesPassed = true;
                    app.model.RouletteModel.nextWaveCompletionDate = app.serverTime.AddHours(1);
                }

                // Moves the due date forward by the waves just counted: due 5400 seconds ago plus
                // 2 hours leaves 1800 seconds, stored in secondsPassed as the countdown.
                app.model.RouletteModel.nextWaveCompletionDate = app.model.RouletteModel.nextWaveCompletionDate.AddHours(wavesNumberToComplete);

                TimeSpan timeSpan = app.model.RouletteModel.nextWaveCompletionDate - app.serverTime;
                app.model.RouletteModel.secondsPassed = timeSpan.TotalSeconds;
            }

            if (wavesNumberPassed > 0)
            {
                wavesPassed = true;
                app.model.RouletteModel.SpinsLeft += wavesNumberPassed;
            }
        }
        else
        {
            // The wave is still running, so the remaining seconds become the countdown.
            app.model.RouletteModel.secondsPassed = numberTotalOfSeconds * -1;
        }

        // The server gets the grant and the showFX flag, and the grant can be 0 when only the
        // timer changed.
        if (wavesPassed)
            app.InGamePlayNotify("send.spins.to.server", null, new object[] { wavesNumberPassed, showFX });
        return wavesNumberPassed;
    }

    /// <summary>
    /// Refreshes only the countdown, without granting spins or moving the due date. At or above the
    /// cap, secondsPassed is left unchanged.
    /// </summary>
    public static void CalculateSecondsPassed(DateTime nowDateTime)
    {
        double numberTotalOfSeconds = (nowDateTime - app.model.RouletteModel.nextWaveCompletionDate).TotalSeconds;

        if (app.model.RouletteModel.nextWaveCompletionDate.Year == 1970)
            numberTotalOfSeconds = 0;

        if (numberTotalOfSeconds >= 0)
        {
            if (app.model.RouletteModel.SpinsLeft < app.model.RouletteModel.rouletteMaxSpins)
            {
                // If the due date has passed or no wave is running, the countdown shows a full
                // hour.
                TimeSpan timeSpan = new TimeSpan(1, 0, 0);
                if (nowDateTime < app.model.RouletteModel.nextWaveCompletionDate)
                    timeSpan = app.model.RouletteModel.nextWaveCompletionDate - nowDateTime;

                app.model.RouletteModel.secondsPassed = timeSpan.TotalSeconds;
            }
        }
        else
        {
            app.model.RouletteModel.secondsPassed = numberTotalOfSeconds * -1;
        }
    }

    public static void SetLocalNotification()
    {
        // Relies on GameStatus ordering: states before GAMEPLAY_DEFAULT schedule nothing.
        if (app.gameStatus < GameStatus.GAMEPLAY_DEFAULT)
            return;

        SetSpinsNotification();
    }

    public static int GetWavesToComplete()
    {
        // Missing spins divided by spins per wave (doubled for VIP), rounded up: cap 10, 5 left
        // and 2 per wave give 2.5, so 3 waves.
        float spinsLeft = app.model.RouletteModel.rouletteMaxSpins - app.model.RouletteModel.spinsLeft;
        if (spinsLeft > 0)
        {
            float wavesLeft = spinsLeft / (app.model.RouletteModel.spinsPerWave * (app.controller.subscriptionController.IsVIP ? 2 : 1));
            return Mathf.CeilToInt(wavesLeft);
        }
        return 0;
    }

    public static void SetSpinsNotification()
    {
        int waves = GetWavesToComplete();
        string title = Localization.Instance.GetText("SpinsTitleNotification");
        string message = Localization.Instance.GetText("SpinsTextNotification");

        // The decision is made in the resource callback, using the waves count computed before the
        // query.
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Spins, (spins) =>
        {
            if (spins >= app.model.RouletteModel.rouletteMaxSpins)
            {
                LocalNotificationPlugin.CancelNotification(NotificationTypes.Spins, message);
                return;
            }

            // The running wave is timed by its due date below, so only the waves after it add
            // whole hours.
            waves = waves - 1;

            double secondsToCompleteLastWave = (app.model.RouletteModel.nextWaveCompletionDate - System.DateTime.UtcNow).TotalSeconds;
            double secondsForRestOfSpins = waves * Constants.TimeValues.secondsInHour;

            // Example: 3 waves with the current wave due in 1200 seconds gives 1200 plus two times
            // secondsInHour.
            double secondsToSetNotification = secondsToCompleteLastWave + secondsForRestOfSpins;

            // A past due date with no later waves gives zero or less, and nothing is scheduled.
            if (secondsToSetNotification > 0)
            {
                LocalNotificationPlugin.SetupNotification(NotificationTypes.Spins, (int)secondsToSetNotification, title, message);
            }
        });
    }
}
