/*
 * Shows or hides the single blocker object; in Simulation mode, requests to show it are ignored,
 * but hiding still works.
 */
using UnityEngine;
using CarriedAway.Core;

namespace CarriedAway.UI
{
  public class OrthoBlocker : SingletonA<OrthoBlocker>
  {
    public static void SetState( bool enabled )
    {
        if( GameModeManager.CurrentGameModeType == GameModeType.Simulation && enabled ) { return; }
        instance.gameObject.SetActive( enabled );
    }
  }
}
