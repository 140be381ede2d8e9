using UnityEngine;

/// <summary>
/// Simulation speed and pause. Drives Time.timeScale and announces each change with
/// SimulationSpeedChanged, Paused and Resumed.
/// </summary>
public static class TimeManager
{
    public const float normalSpeed = 1f;
    private const float minSpeed = 0.5f;
    private const float maxSpeed = 4f;

    private static float mSpeed = normalSpeed;
    private static bool mPaused;

    /// <summary>
    /// The speed the simulation runs at now: 0 while paused.
    /// </summary>
    public static float speed
    {
        get { return mPaused ? 0f : mSpeed; }
    }

    /// <summary>
    /// Choosing a speed also ends a pause.
    /// </summary>
    public static void SetSpeed(float newSpeed)
    {
        mSpeed = Mathf.Clamp(newSpeed, minSpeed, maxSpeed);
        if (mPaused)
        {
            UnPause();
            return;
        }
        applySpeed();
    }

    public static void IncreaseSpeed()
    {
        SetSpeed(mSpeed * 2f);
    }

    public static void DecreaseSpeed()
    {
        SetSpeed(mSpeed / 2f);
    }

    public static void Pause()
    {
        if (mPaused)
        {
            return;
        }
        mPaused = true;
        applySpeed();
        EventManager.TriggerEvent(GameEvent.Paused);
    }

    public static void UnPause()
    {
        if (!mPaused)
        {
            return;
        }
        mPaused = false;
        applySpeed();
        EventManager.TriggerEvent(GameEvent.Resumed);
    }

    public static void TogglePause()
    {
        if (mPaused)
        {
            UnPause();
        }
        else
        {
            Pause();
        }
    }

    private static void applySpeed()
    {
        Time.timeScale = speed;
        EventManager.TriggerEvent(GameEvent.SimulationSpeedChanged);
    }
}
