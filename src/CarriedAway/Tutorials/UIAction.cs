/*
 * A tutorial step that can dim the screen with the shared fade image while it runs, and lets the
 * tutorial proceed as soon as it starts, without waiting for input.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace CarriedAway.Tutorials
{
    public class UIAction : Action
    {
        [Header("Dim Screen")]
        public bool dimScreen;
        public Color blockColour;

        public override void StartAction()
        {
            base.StartAction();

            if (dimScreen)
            {
                // The fade image is shared, so the last action to start or end with dimScreen set
                // decides whether it shows.
                Image fadeImage = TutorialManager.fade;
                fadeImage.color = blockColour;
                fadeImage.enabled = true;
            }

            //We don't need to wait for anything else, go straight to calling Action Passed
            clearToProceed();
        }
        public override void EndAction()
        {
            base.EndAction();

            if (dimScreen)
                TutorialManager.fade.enabled = false;
        }
    }
}
