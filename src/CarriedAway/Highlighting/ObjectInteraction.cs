/*
 * Drives the hover and selection look of a scene object by rewriting the colour, emission and
 * blend mode of every child renderer's materials, then restoring them. Init records the original
 * values into parallel lists in a fixed renderer-then-material order. ResetColours and
 * SetTransparency walk that same order with running counters to read the values back, so renderers
 * and materials must not change between Init and a restore. Mouse events tint on hover, restore on
 * exit and pass the object to SelectionBox on click, but only while it is selectable in the
 * current game mode. On and Off toggle an optional UI canvas and subscribe to global events that
 * move renderers onto a highlight layer and back.
 */
using CarriedAway.Builder;
using CarriedAway.InputControls;
using CarriedAway.Sandbox;
using CarriedAway.Selection;
using CarriedAway.Core;
using UnityEngine;
using System.Collections.Generic;

namespace CarriedAway.Highlighting
{
    public class ObjectInteraction : MonoBehaviour
    {
        public bool canBeSelected = true;

        public ItemType type;

        

        public Color selectionColour;

        List<Renderer> mRenderers;
        /// <summary>
        /// Built once on first access from all child renderers, inactive ones included, with
        /// LineRenderers removed. Later calls return the same cached list.
        /// </summary>
        List<Renderer> getRenderers   // Because dynamic objects have their sprites added asynchronously, it's better to always
        {                           // ask for them instead of getting in the beginning.
            get
            {
                if (mRenderers == null)
                {
                    mRenderers = new List<Renderer>();
                    GetComponentsInChildren<Renderer>(true, mRenderers);
                    mRenderers.RemoveAll(e => e is LineRenderer);
                }

                return mRenderers;
            }
        }

        List<Color> originalColours;

        List<Color> originalEmissionColours;

        List<bool> originalEmissions;

        List<StandardShaderUtils.BlendMode> originalBlendModes;

        List<GameObject> highlightObjects;

        List<int> originalLayers;

        int highlightLayer;        

        Bounds mBounds;

        [HideInInspector]
        public GameModeType creationType;

        public GameObject canvas;

        public bool selectable
        {
            get
            {
                // creationType is taken from the mode active in Awake, so an object made in one
                // mode can be selected only while that mode is current.
                return canBeSelected && creationType == GameModeManager.CurrentGameModeType;
            }
        }

        /// <summary>
        /// Static, so it applies to every instance. While it is true, Init records nothing and the
        /// colour methods return at once.
        /// </summary>
        static bool disabled = false;

        void Awake()
        {
            creationType = GameModeManager.CurrentGameModeType;
            Init();
        }

        void OnEnable()
        {
            // Every mode exit restores the saved colours, so a hover tint still on the object is
            // cleared when the mode ends.
            EventManager.StartListening(GameEvent.SimulationModeExiting, ResetColours);
            EventManager.StartListening(GameEvent.BuildModeExiting, ResetColours);
            EventManager.StartListening(GameEvent.MapEditorExiting, ResetColours);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeExiting, ResetColours);
            EventManager.StopListening(GameEvent.BuildModeExiting, ResetColours);
            EventManager.StopListening(GameEvent.MapEditorExiting, ResetColours);
        }

        /// <summary>
        /// Gets all the original shader colors we'll mess with
        /// </summary>
        public void Init()
        {
            // The lists are recreated before the disabled check, so a disabled Init leaves them
            // empty rather than null.
            originalLayers = new List<int>();
            highlightObjects = new List<GameObject>();
            originalEmissionColours = new List<Color>();
            originalColours = new List<Color>();
            originalEmissions = new List<bool>();
            originalBlendModes = new List<StandardShaderUtils.BlendMode>();

            if (disabled) return;

            foreach (Renderer r in getRenderers)
            {                

                highlightObjects.Add(r.gameObject);

                originalLayers.Add(r.gameObject.layer);

                foreach (var m in r.materials)
                {

                    // Entries are added only for materials that have the property, so each list's
                    // length matches how many materials carry it, not the total material count.
                    if (m.HasProperty("_Color"))
                        originalColours.Add(m.GetColor("_Color"));

                    if (m.HasProperty("_EmissionColor"))
                        originalEmissionColours.Add(m.GetColor("_EmissionColor"));

                    if (m.HasProperty("_Mode"))
                    {
                        originalBlendModes.Add(StandardShaderUtils.GetBlendMode(m.GetFloat("_Mode")));
                    }

                    // Unlike the other lists, this one stores a flag for every material, so
                    // ResetColours reads it with a counter that advances on each material.
                    originalEmissions.Add(m.IsKeywordEnabled("_EMISSION"));

                }
            }

            highlightLayer = LayerMask.NameToLayer("highlight");
        }

        /// <summary>
        /// Turns highlighting on
        /// </summary>
        public void On()
        {
            if (!selectable) return;

            UIOn();

            // SetHighlightLayer and ResetLayer then run whenever the highlight start and finish
            // events are raised.
            EventManager.StartListening(GameEvent.HighlightObjectsStart, SetHighlightLayer);
            EventManager.StartListening(GameEvent.HighlightObjectsFinish, ResetLayer);
        }

        /// <summary>
        /// Turns hightlighting off
        /// </summary>
        public void Off()
        {
            // Unsubscribed whatever the game mode, which may have changed since On.
            EventManager.StopListening(GameEvent.HighlightObjectsStart, SetHighlightLayer);
            EventManager.StopListening(GameEvent.HighlightObjectsFinish, ResetLayer);

            if (!selectable) return;

            UIOff();
            
        }

        /// <summary>
        /// Puts all highlighted objects back on the game layer
        /// </summary>
        public void ResetLayer()
        {
            // highlightObjects and originalLayers were filled together in Init, so index i in one
            // matches index i in the other. Destroyed children are skipped.
            int c = highlightObjects.Count;
            for(int i = 0;i < c;i++)
            {
                if(highlightObjects[i] != null)
                    highlightObjects[i].layer = originalLayers[i];
            }
        }

        /// <summary>
        /// Puts all highlighted objects into the highlighting layer
        /// </summary>
        public void SetHighlightLayer()
        {
            foreach (var highlightObject in highlightObjects)
            {
                if (highlightObject != null)
                    highlightObject.layer = highlightLayer;
            }
        }

        /// <summary>
        /// Sets the transparency of the object to the 'transparency' parameter
        /// </summary>
        public void SetTransparency(float transparency)
        {
            if (disabled)
                return;

            int originalBlendCounter = 0;

            foreach (Renderer r in getRenderers)
            {                

                foreach (var m in r.materials)
                {

                    if (m.HasProperty("_Mode"))
                    {
                        // A value of exactly 1 restores the blend mode saved in Init, and any
                        // other value switches to Transparent; alpha is set either way. With two
                        // _Mode materials, the counter reads originalBlendModes[0] and then [1].
                        if (transparency == 1)
                            StandardShaderUtils.ChangeRenderMode(m, originalBlendModes[originalBlendCounter]);

                        else
                            StandardShaderUtils.ChangeRenderMode(m, StandardShaderUtils.BlendMode.Transparent);

                        // m.color is the material's main colour, written back through _Color with
                        // only its alpha changed.
                        var color = m.color;
                        color.a = transparency;

                        m.SetColor("_Color", color);
                        originalBlendCounter++;
                    }

                }
            }   
        }

        /// <summary>
        /// Makes the object invisible but keeps the colliders on etc
        /// </summary>
        public void Hide()
        {
            // Only the renderers are switched off; colliders and GameObjects stay active.
            foreach (Renderer r in getRenderers)
            {
                r.enabled = false;
            }
        }

        /// <summary>
        /// Brings the object back into view
        /// </summary>
        public void Show()
        {
            foreach (Renderer r in getRenderers)
            {
                r.enabled = true;
            }
        }

        public Bounds GetBounds()
        {
            var renderers = getRenderers;
            if (renderers.Count > 0)
            {
                // The first renderer seeds the bounds even if its GameObject is inactive, and
                // later renderers are added only when active. With no renderers, the last computed
                // bounds are returned, or the default Bounds if none were ever computed.
                mBounds = renderers[0].bounds;
                for (int i = 1; i < renderers.Count; i++)
                {
                    if (renderers[i].gameObject.activeSelf)
                        mBounds.Encapsulate(renderers[i].bounds);
                }
            }

            return mBounds;
        }

        void OnMouseOver()
        {
            if (InputManager.cursorOverUI || InputManager.ignoreInput)
                return;

            if (!selectable) return;

            //check for buildability
            if(type == ItemType.mapItem)
            {
                if (!BuildEditMode.CanHighlight)
                    return;
            }

            if (GameModeManager.CurrentGameModeType == GameModeType.Builder)
            {
                if (InGameEditor.ItemUnderMouse || InGameEditor.isEditing)
                    return;
            }
                

            // Passing false keeps the natural colour and only adds the selection glow, which
            // OnMouseExit removes through ResetColours.
            SetEmissionColour(selectionColour, false);

            return;

         

        }

        void OnMouseExit()
        {
            if (!selectable) return;
            ResetColours();
            return;
           
        }

        #region Element Colour Editing

        /// <summary>
        /// Sets the emission colour of the object, changing natural colour to black by default
        /// </summary>
        public void SetEmissionColour(Color col, bool changeNaturalColour = true)
        {
            if (disabled)
                return;

            foreach (Renderer r in getRenderers)
            {
                foreach (var m in r.materials)
                {
                    if (changeNaturalColour && m.HasProperty("_Color"))
                    {
                        m.SetColor("_Color", Color.black);
                    }

                    if (m.HasProperty("_EmissionColor"))         // Some objects don't have emission colour, thus need for check
                    {
                        // The keyword has to be on for the emission colour to show. ResetColours
                        // turns it back off where it was off originally.
                        m.EnableKeyword("_EMISSION");
                        m.SetColor("_EmissionColor", col);

                    }
                }
            }
        }

        public void ResetColours()
        {
            if (disabled)
                return;

            int emissionCounter = 0;
            int colorCounter = 0;
            int isEmissionCounter = 0;

            foreach (Renderer r in getRenderers)
            {                

                foreach (var m in r.materials)
                {
                    // Counters advance only on materials that hold the property, mirroring the
                    // order in which Init added the values.
                    if (m.HasProperty("_Color"))
                    {
                        m.SetColor("_Color", originalColours[colorCounter]);
                        colorCounter++;
                    }

                    if (m.HasProperty("_EmissionColor"))
                    {
                        m.SetColor("_EmissionColor", originalEmissionColours[emissionCounter]);
                        emissionCounter++;
                    }
                    
                    if (originalEmissions[isEmissionCounter])
                        m.EnableKeyword("_EMISSION");

                    else
                        m.DisableKeyword("_EMISSION");

                    isEmissionCounter++;

                }
            }

        }
        #endregion

        void OnMouseDown()
        {
            if (InputManager.cursorOverUI)
                return;

            if (!selectable) return;

            if (type == ItemType.mapItem)
            {
                if (!BuildEditMode.CanHighlight)
                    return;
            }

            if (GameModeManager.CurrentGameModeType == GameModeType.Builder)
            {
                if (InGameEditor.ItemUnderMouse)
                    return;

                if (InGameEditor.isEditing)
                    return;

                // In Builder mode, clicks are also ignored while an editor item is under the
                // mouse, while editing is in progress, or while SelectionBox refuses selection.
                if (!SelectionBox.ObjectsCanBeSelected)
                    return;
            }

           

            InputManager.UseControl(InputControl.DrawAndBuild);

            //deselect all others if shift not held
            if (!Input.GetKey(KeyCode.LeftShift))
                SelectionBox.Deselect(true);

            //select this object
            SelectionBox.Select(this);
        }

        #region UI
        void UIOn()
        {
            // Objects without a canvas assigned simply skip the UI part of highlighting.
            if (canvas == null)
                return;

            canvas.SetActive(true);
         

        }

        void UIOff()
        {
            if (canvas == null)
                return;

            canvas.SetActive(false);
  
        }

        #endregion
    }
}
