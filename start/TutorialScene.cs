// The tutorials' part of the first scene: the TutorialManager's templates (text box, arrows, rope ghost, the dimming
// image), the UI anchors its arrows point at, and the menu's tutorial button. The tutorial level is JSON under
// src/Resources/Levels/, its timeline one JSON per step under src/Resources/Tutorials/Tutorial1/, joined here as the
// level asset's references would be.
using System.Linq;
using CarriedAway.Core;
using CarriedAway.Sandbox;
using CarriedAway.Tutorials;
using UnityEngine;
using UnityEngine.UI;
using static MainScene;

public static class TutorialScene
{
    public static void Build(TutorialManager tutorials, MapEditor mapEditor, Transform homeScreenButtons)
    {
        var tutorial = RuntimeReferenceManager.GetRRSO<Tutorial>("Tutorial1");
        tutorial.actions[0].actionList.AddRange(Resources.LoadAll<CarriedAway.Tutorials.Action>("Tutorials/Tutorial1"));
        var level = RuntimeReferenceManager.GetRRSO<MapSave>("Tutorial1");
        level.tutorial = tutorial;

        tutorials.textboxTemplate = EngineHost.Prefab("TutorialText", prefab =>
        {
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<Image>().raycastTarget = false;
            Add<Text>(prefab.transform, "Text").raycastTarget = false;
        }).GetComponent<RectTransform>();
        tutorials.arrowPointTemplate = Arrow("TutorialArrow");
        tutorials.arrowStaticTemplate = Arrow("TutorialStaticArrow");
        tutorials.ropeGhostTemplate = EngineHost.Prefab("RopeGhost", prefab => prefab.AddComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Standard"))).GetComponent<LineRenderer>();
        tutorials.fadeImage = Add<Image>(tutorials.upperTutorialCanvas.transform, "Fade");
        tutorials.fadeImage.raycastTarget = false;
        tutorials.fadeImage.enabled = false;
        tutorials.lockRange = 0.5f;
        tutorials.ghostColour = new Color(1, 1, 1, 0.5f);

        // The keys the tutorial's arrows look for: the part button and the mode buttons.
        foreach (var (button, key) in new[] { ("PlankTool", "PlankTool"), ("PlayButton", "StartButton"), ("StopButton", "StopButton") })
            Resources.FindObjectsOfTypeAll<Selectable>().First(s => s.name == button).gameObject.AddComponent<UIAnchor>().key = key;

        // The scene's inspector wiring: the menu opens the tutorial level in the builder, locked against editing.
        Button(homeScreenButtons, "TutorialButton", "Tutorial", () => mapEditor.Load(level, GameModeType.Builder, true));
    }

    static RectTransform Arrow(string name)
    {
        return EngineHost.Prefab(name, prefab =>
        {
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<Image>().raycastTarget = false;
        }).GetComponent<RectTransform>();
    }
}
