// The pointer's part of the first scene: the box drawn around the object under the mouse (UISelection), the
// full-screen action blocker (hidden at start), and the focus keeper on the scene's text fields (InputFieldFocus), so
// that typing into them does not reach the game's controls.
using System;
using CarriedAway.UI;
using UnityEngine;
using UnityEngine.UI;
using static MainScene;

public static class CameraScene
{
    public static void Build(Func<string, GameObject> root)
    {
        var canvas = root("SelectionCanvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        var selection = Node("UISelection", canvas);
        // The box image is a child (UISelection hides it) and lets the pointer through to the object it frames.
        Node("SelectionBoxImage", selection.transform).AddComponent<Image>().raycastTarget = false;
        selection.AddComponent<UISelection>();

        var blocker = Node("ActionBlocker", canvas).AddComponent<Image>().rectTransform;
        blocker.anchorMin = Vector2.zero;
        blocker.anchorMax = Vector2.one;
        blocker.sizeDelta = Vector2.zero;
        blocker.gameObject.AddComponent<Button>();
        blocker.gameObject.AddComponent<ActionBlocker>();

        foreach (var field in Resources.FindObjectsOfTypeAll<InputField>())
            field.gameObject.AddComponent<InputFieldFocus>();
    }
}
