/*
 * UI button handlers that pause, speed up or slow down the shared TimeManager and, when a label is
 * assigned, show the resulting speed value on it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonTimeManagement : MonoBehaviour
{
    public Text label;

    public void TogglePause()
    {
        TimeManager.TogglePause();
        // Label is optional; without one only the text update is skipped.
        if (label)
        {
            label.text = TimeManager.speed.ToString();
        }
    }

    public void IncreaseSpeed()
    {
        TimeManager.IncreaseSpeed();
        if (label)
        {
            label.text = TimeManager.speed.ToString();
        }
    }

    public void DecreaseSpeed()
    {
        TimeManager.DecreaseSpeed();
        if (label)
        {
            label.text = TimeManager.speed.ToString();
        }
    }
}
