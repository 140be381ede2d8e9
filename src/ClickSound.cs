/*
 * Posts the "Play_Menu_Click" Wwise event on this GameObject from OnClick.
 */
using UnityEngine;

public class ClickSound : MonoBehaviour
{
    public void OnClick()
    {
        AkSoundEngine.PostEvent("Play_Menu_Click", gameObject);
    }
}
