/*
 * Scales the bar's width by a normalised health value; enabling it resets it to full size.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public float initWidth;
    public float initHeight;


    void OnEnable()
    {
        transform.localScale = new Vector3(initWidth, initHeight, 1);
    }

    public void SetHealth(float healthNormalised)
    {
        // For example, initWidth 2 and health 0.25 give width 0.5.
        transform.localScale = new Vector3(initWidth * healthNormalised, initHeight, 1);
    }
}
