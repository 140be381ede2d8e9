/*
 * Shows TimeManager.speed as text such as "2x" on this object's Text component, refreshing on each
 * SimulationSpeedChanged event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SimulationSpeedUpdater : MonoBehaviour
{
    private Text text;

    private void Awake()
    {
        // Awake runs before OnEnable, so text is set before the first updateSpeed call.
        text = GetComponent<Text>();
    }

    private void OnEnable()
    {
        // start listening to SimulationSpeedChanged events + trigger an initial update
        EventManager.StartListening(GameEvent.SimulationSpeedChanged, updateSpeed);
        updateSpeed();
    }

    private void updateSpeed()
    {
        text.text = string.Format("{0}x", TimeManager.speed);
    }
}
