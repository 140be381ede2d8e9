using System.Collections.Generic;
using UnityEngine;
using CarriedAway.Selection;
using CarriedAway.Environment;
using CarriedAway.Builder;
using CarriedAway.Core;
using CarriedAway.CameraControls;
using CarriedAway.Highlighting;
using CarriedAway.Lang;
using CarriedAway.Lifts;

namespace CarriedAway.Sandbox
{
    /// <summary>
    /// A placeable level item. Awake starts every item as scenery, and each successful SetPosition
    /// recomputes that from the block zone and reparents the item.
    /// </summary>
    public class MapItem : MonoBehaviour
    {
        public MapItemType type;
        public MapItemCategory category;
        public Sprite icon;
        public StringSet.LanguageKey languageKey;
        public string uiAnchorKey;
        public bool hideInSidePanel;
        public bool canRotateX = true;
        public bool canRotateY = true;
        public bool canRotateZ = true;
        public bool canFlipX = true;
        public bool canFlipY = true;
        public bool canFlipZ = true;
        public bool canScale = true;

        public bool isFloating;
        public bool limitedResource;
        public int cost;

        public GameEvent onBeingPlacedEvent;

        public Vector3 targetPosition;
        public bool lockToGrid;
        public bool lockZZero;
        public bool autoPlaceRotate;
        public bool usedByCameraForCentring;

        //Randomized local rotation
        [Header("Placement Random Rotation")]
        public float XPlacementMin;
        [Header("Placement Random Rotation")]
        public float XPlacementMax;
        public float YPlacementMin;
        public float YPlacementMax;
        public float ZPlacementMin;
        public float ZPlacementMax;

        [Header("Placement Random Scale")]
        public float placementScaleVariationMin;
        public float placementScaleVariationMax;

        //Snow Layer
        public MeshRenderer snowLayer;

        public bool isScenery;
        [HideInInspector] public bool isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor;
        
        private bool mNeedsPositionUpdate;

        [HideInInspector] public ObjectInteraction objectInteraction;

        protected List<MeshRenderer> mAllRenderers;
        protected List<Collider2D> mAllColliders;
        protected List<Rigidbody2D> mAllRBs;
        protected List<bool> mRBsKinematic;

        ////////////////////////////////////////////////////////////////////////////////

        public string label { get { return languageKey.Get(); } }

        /// <summary>
        /// When we cannot rotate in a specific axis, we cam still rotate when its scenery
        /// Its only when in the world when we dont want complex rotation
        /// </summary>
        /// <value><c>true</c> if this instance can rotate x; otherwise, <c>false</c>.</value>
        public bool canIRotateX { get { return canRotateX && isScenery; } }

        /// <summary>
        /// X and Y rotation and Z flipping are allowed only for scenery. Z rotation and X/Y
        /// flipping depend only on the per-item flags.
        /// </summary>
        public bool canIRotateY { get { return canRotateY && isScenery; } }

        public bool canIRotateZ { get { return canRotateZ; } }

        public bool canIFlipX { get { return canFlipX; } }

        public bool canIFlipY { get { return canFlipY; } }

        public bool canIFlipZ { get { return canFlipZ && isScenery; } }

        public virtual Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// Every read draws a new random value, so reading twice gives two different angles.
        /// </summary>
        public float XPlacementRot { get { return Random.Range(XPlacementMin, XPlacementMax); } }

        public float YPlacementRot { get { return Random.Range(YPlacementMin, YPlacementMax); } }

        public float ZPlacementRot { get { return Random.Range(ZPlacementMin, ZPlacementMax); } }

        /// <summary>
        /// One random factor is used for all three axes so proportions are kept. With min 0.9 and
        /// max 1.1, a draw of 1.03 gives (1.03, 1.03, 1.03).
        /// </summary>
        public Vector3 placementScaleAdjustment { get { float p = Random.Range(placementScaleVariationMin, placementScaleVariationMax); return new Vector3(p, p, p); } }

        public Quaternion placementRot
        {
            // Each call draws three fresh random angles.
            get { return Quaternion.Euler(XPlacementRot, YPlacementRot, ZPlacementRot); }
        }

        /// <summary>
        /// These lists are filled on first access and then cached, so children added afterwards are
        /// not included.
        /// </summary>
        protected List<MeshRenderer> allRenderers { get { return mAllRenderers == null ? mAllRenderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>()) : mAllRenderers; } }

        protected List<Collider2D> allColliders { get { return mAllColliders == null ? mAllColliders = new List<Collider2D>(GetComponentsInChildren<Collider2D>()) : mAllColliders; } }

        protected List<Rigidbody2D> allRBs { get { return mAllRBs == null ? mAllRBs = new List<Rigidbody2D>(GetComponentsInChildren<Rigidbody2D>()) : mAllRBs; } }

        /// <summary>
        /// Half of the z-extent of the interaction bounds. Needs objectInteraction, which Awake
        /// finds among the children.
        /// </summary>
        public float halfDepth
        {
            get
            {
                var bounds = objectInteraction.GetBounds();
                return bounds.extents.z;
            }
        }

        ////////////////////////////////////////////////////////////////////////////////

        protected virtual void Awake()
        {
            objectInteraction = GetComponentInChildren<ObjectInteraction>();
            // This is captured from the game mode at creation. Load overwrites it with the saved
            // value.
            isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor = GameModeManager.CurrentGameModeType == GameModeType.Builder;
            EventManager.StartListening(GameEvent.Camera2D, onCam2D);
            EventManager.StartListening(GameEvent.Camera3D, onCam3D);
            EventManager.StartListening(GameEvent.EnvironmentStateChanged, environmentStateChanged);
            EventManager.StartListening(GameEvent.BuildModeEntering, enteringBuildMode);
            EventManager.StartListening(GameEvent.MapEditorEntering, enteringMapEditor);

            // These are important to know in the Load()
            isScenery = true;
            // The bodies' own kinematic states, which a game item keeps.
            mRBsKinematic = allRBs.ConvertAll((Rigidbody2D e) => e.isKinematic);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            // These mirror the subscriptions made in Awake. Any listener added there needs a
            // matching StopListening here.
            EventManager.StopListening(GameEvent.Camera2D, onCam2D);
            EventManager.StopListening(GameEvent.Camera3D, onCam3D);
            EventManager.StopListening(GameEvent.EnvironmentStateChanged, environmentStateChanged);
            EventManager.StopListening(GameEvent.BuildModeEntering, enteringBuildMode);
            EventManager.StopListening(GameEvent.MapEditorEntering, enteringMapEditor);

            // Any exception from deselection is swallowed so that destruction still finishes.
            try
            {
                SelectionBox.Deselect(gameObject);
            }
            catch
            {
            }
        }

        public virtual void Delete()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Lock position if nessessary, to grid or to ZZero
        /// </summary>
        /// <returns>The position.</returns>
        /// <param name="position">Position.</param>
        public Vector3 LockPosition(Vector3 position)
        {
            // Z is zeroed after grid snapping, so lockZZero wins over whatever z the grid gives.
            Vector3 finalPosition = position;
            if (lockToGrid)
                finalPosition = lockToGrid ? Builder.Grid.PointToGrid(position, true, false, false) : position;

            if (lockZZero)
                finalPosition.z = 0f;

            return finalPosition;
        }

        ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Sets the rotation respecting the rotation axii we are respecting for this item
        /// </summary>
        /// <param name="rot">Rot.</param>
        public void SetRotation(Quaternion rot)
        {
            SetRotation(rot.eulerAngles);
        }

        public void SetRotation(Vector3 eulerRot)
        {
            // Disallowed axes are set to 0, not kept from the current rotation.
            eulerRot.x = canIRotateX ? eulerRot.x : 0;
            eulerRot.y = canIRotateY ? eulerRot.y : 0;
            eulerRot.z = canIRotateZ ? eulerRot.z : 0;
            rotation = Quaternion.Euler(eulerRot);
        }

        public virtual void SetScale(Vector3 scale)
        {
            // With scaling disabled, only the sign of each axis of scale is used and the current
            // magnitude is kept. Example: localScale (2,2,2) with scale (-0.5,1,1) and X flipping
            // allowed gives (-2,2,2). Mathf.Sign(0) is 1, so a zero component never flips.
            if (!canScale)
            {
                Vector3 tempLocalScale = transform.localScale;

                if (canIFlipX)
                    tempLocalScale.x = transform.localScale.x * Mathf.Sign(scale.x);
                if (canIFlipY)
                    tempLocalScale.y = transform.localScale.y * Mathf.Sign(scale.y);
                if (canIFlipZ)
                    tempLocalScale.z = transform.localScale.z * Mathf.Sign(scale.z);
                
                transform.localScale = tempLocalScale;
                return;
            }
            transform.localScale = scale;
        }

        /// <summary>
        /// Updates the position for the current sim mode. Set this and rotation on awake
        /// to have a safe way to update the map item position after comletion of the
        /// current physics frame.
        /// </summary>
        public bool UpdatePosition()
        {
            // Re-runs placement at the current position, using the mode that matches the current
            // scenery state.
            ItemPlaceMode currentPlaceMode = isScenery ? ItemPlaceMode.Scenery : ItemPlaceMode.GameItem;
            return SetPosition(position, currentPlaceMode);
        }

        /// <summary>
        /// Tasks UpdatePosition in the next fixed update frame
        /// </summary>
        public void UpdatePositionNextFixedUpdate()
        {
            // The update waits for FixedUpdate. Several requests before then collapse into one
            // UpdatePosition.
            mNeedsPositionUpdate = true;
        }

        private void FixedUpdate()
        {
            if (mNeedsPositionUpdate)
            {
                mNeedsPositionUpdate = false;
                UpdatePosition();
            }
        }


        public bool SetPosition(Vector3 surfacePosition)
        {
            return SetPosition(surfacePosition, surfacePosition);
        }

        public bool SetPosition(Vector3 surfacePosition, ItemPlaceMode placeMode)
        {
            return SetPosition(surfacePosition, surfacePosition, placeMode);
        }

        public bool SetPosition(Vector3 surfacePosition, Vector3 worldPosition)
        {
            ItemPlaceMode placeMode;

            // The camera mode picks the place mode. Any mode other than 2D or 3D is treated as
            // Load.
            if (CameraController.GetMode() == CameraController.CameraMode.ThreeD)
            {
                placeMode = ItemPlaceMode.Scenery;
            }
            else if (CameraController.GetMode() == CameraController.CameraMode.TwoD)
            {
                placeMode = ItemPlaceMode.GameItem;
            }
            else
            {
                placeMode = ItemPlaceMode.Load;
            }

            return SetPosition(surfacePosition, worldPosition, placeMode);
        }

        /// <summary>
        /// Sets position and also lockings to the grid and somma
        /// </summary>
        /// <returns><c>true</c>, if placed, <c>false</c> otherwise.</returns>
        /// <param name="surfacePosition">The position we want to place on the surface (obtained by a mouse design hit), later used in the calculations when hitting the ground</param>
        /// <param name="worldPosition">World position for when we dont find a surface to hit and just place the thing in space (floating)</param>
        public virtual bool SetPosition(Vector3 surfacePosition, Vector3 worldPosition, ItemPlaceMode placeMode)
        {
            // The surface point is snapped before raycasting, so the terrain hit is taken under
            // the snapped point.
            surfacePosition = LockPosition(surfacePosition);

            // WE CAN MOVE FLOATING ITEMS
            if (isFloating)
            {
                // Floating items skip the terrain search and use the locked worldPosition.
                position = LockPosition(worldPosition);
            }
            // WE CANNOT FLOAT, HELL NO!!!!! BUT WE DO WANT TO ROTATE THE ITEM IF ITS ON SOME TERRAIN OR SOME OTHER THING
            else
            {
                // HitTest for the terrain
                RaycastHit[] upHits = new RaycastHit[3];
                RaycastHit[] downHits = new RaycastHit[3];

                // Both rays start 0.005 above the point, so the downward ray still finds terrain
                // lying exactly at the point.
                float depthEnough = 0.005f;

                Ray upRay = new Ray(surfacePosition + Vector3.up * depthEnough, Vector3.up);
                Ray downRay = new Ray(surfacePosition + Vector3.up * depthEnough, Vector3.down);
                int layerMask = 1 << LayerMask.NameToLayer("map");

                // At most three hits per direction are examined. Their order is not guaranteed, so
                // the nearest one is searched for. Hits on any MapItem are skipped, so items only
                // land on map terrain.
                int upHitCount = Physics.RaycastNonAlloc(upRay, upHits, Mathf.Infinity, layerMask);
                int downHitCount = Physics.RaycastNonAlloc(downRay, downHits, Mathf.Infinity, layerMask);

                bool upHitValid = false;
                bool downHitValid = false;
                RaycastHit closestUp = new RaycastHit();
                RaycastHit closestDown = new RaycastHit();

                int hitCountToCheck;
                float lowestFoundDistance;

                hitCountToCheck = Mathf.Min(3, upHitCount);
                lowestFoundDistance = Mathf.Infinity;
                for (int i = 0; i < hitCountToCheck; i++)
                {
                    var mapItem = upHits[i].collider.gameObject.GetComponentInParent<MapItem>();
                    if (mapItem != null) { continue; }

                    var hitDistance = upHits[i].distance;
                    if (hitDistance < lowestFoundDistance)
                    {
                        lowestFoundDistance = hitDistance;
                        closestUp = upHits[i];
                        upHitValid = true;
                    }
                }

                hitCountToCheck = Mathf.Min(3, downHitCount);
                lowestFoundDistance = Mathf.Infinity;
                for (int i = 0; i < hitCountToCheck; i++)
                {
                    var mapItem = downHits[i].collider.gameObject.GetComponentInParent<MapItem>();
                    if (mapItem != null) { continue; }

                    var hitDistance = downHits[i].distance;
                    if (hitDistance < lowestFoundDistance)
                    {
                        lowestFoundDistance = hitDistance;
                        closestDown = downHits[i];
                        downHitValid = true;
                    }
                }

                Vector3 worldPos = Vector3.zero;
                Quaternion worldRot = Quaternion.identity;
                bool usingUpward = false;
                bool usingDownward = false;
                // The nearer hit wins. When both distances are equal, the downward hit is used.
                if (upHitValid && !downHitValid)
                {
                    usingUpward = true;
                }
                else if (!upHitValid && downHitValid)
                {
                    usingDownward = true;
                }
                else if (upHitValid && downHitValid)
                {
                    if (closestUp.distance < closestDown.distance)
                    {
                        usingUpward = true;
                    }
                    else
                    {
                        usingDownward = true;
                    }
                }
                else
                {
                }

                if (usingUpward)
                {
                    worldPos = closestUp.point;
                    worldRot = Quaternion.FromToRotation(Vector3.up, closestUp.normal);
                }
                else if (usingDownward)
                {
                    worldPos = closestDown.point;
                    worldRot = Quaternion.FromToRotation(Vector3.up, closestDown.normal);
                }
                else
                {
                    // With no terrain above or below, nothing is moved, and isScenery and the
                    // parent stay unchanged.
                    return false;
                }

                // FLOAT ITEM ABOVE HIT
                position = worldPos;
                // The item's up axis is turned to the surface normal only when autoPlaceRotate is
                // set.
                if (autoPlaceRotate)
                {
                    rotation = worldRot;
                }
            }

            // GAME/SCENERY PLACED?
            if (placeMode == ItemPlaceMode.Scenery)
            {
                // Scenery is kept out of the band of ±(padding + halfDepth) around z = 0. Inside
                // the band, ma and mi have opposite signs, and the item moves 0.1 past the nearer
                // edge. Example: padding 1 and halfDepth 0.5 give ±1.5. At z 0.4, ma is 1.1 and mi
                // is -1.9, so z becomes 1.6.
                float zMin = BuildEditMode.instance.paddingAroundZZero;
                float zMax = halfDepth + zMin;
                float miz = -zMax;
                float ma = zMax - position.z;
                float mi = miz - position.z;
                if (Mathf.Sign(ma) != Mathf.Sign(mi))
                {
                    Vector3 temp = position;
                    if (Mathf.Abs(ma) < Mathf.Abs(mi))
                    {
                        temp.z = zMax + 0.1f;
                    }
                    else
                    {
                        temp.z = miz - 0.1f;
                    }
                    position = temp;
                }

            }

            // This runs in every mode, Load included, so the scenery state and the parent always
            // follow the final position.
            isScenery = !BuildEditMode.IsInBlockZone(position, halfDepth);

            transform.SetParent(isScenery ? BuildEditMode.instance.sceneryItemParent : BuildEditMode.instance.gameItemParent);

            return true;
        }

        /// <summary>
        /// This can be used/checked to indicate we cant unplace an object, requirement going forth
        /// </summary>
        /// <returns><c>true</c>, if be unplaced, <c>false</c> otherwise.</returns>
        public virtual bool CanUnPlace()
        {
            return true;
        }

        ////////////////////////////////////////////////////////////////////////////////

        public virtual MapItemOnDisk Save()
        {
            return new MapItemOnDisk(this);
        }

        public virtual void Save(MapItemsSave save)
        {
            save.mapItemsOnDisk.Add(new MapItemOnDisk(this));
        }

        public virtual void Load(MapItemOnDisk save)
        {
            // Scale is applied first so placement sees the loaded size. Rotation comes after
            // SetPosition because the axis filter reads the isScenery value that SetPosition has
            // just set. It also replaces any surface alignment from that placement.
            SetScale(save.scale);
            SetPosition(save.position, ItemPlaceMode.Load);
            UpdatePositionNextFixedUpdate();
            SetRotation(save.rotation);
            isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor = save.isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor;
            objectInteraction.creationType = isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor ? GameModeType.Builder : GameModeType.MapEditor;
            OnBeingPlaced(loaded: true);
            // A loaded lift hut takes its motor direction from its restored scale.
            Hut hut = GetComponent<Hut>();
            if (hut != null)
            {
                hut.Init();
            }
        }

        /// <summary>
        /// Light to indicate we have been placed, so we can reroute the behaviour if
        /// we are placed, this can be overriden by the class of the deliverer and
        /// continue calling the base when we need this piece of the spagetthi.
        /// </summary>
        public virtual void OnBeingPlaced(bool loaded = false)
        {
            // Both state updates read isScenery, so this must run after placement.
            SnowLayerState();
            physicsState();
            EventManager.TriggerEvent(onBeingPlacedEvent);
        }

        ////////////////////////////////////////////////////////////////////////////////

        public void ScaleBy(float amount, float min, float max)
        {
            // Goes through SetScale, so an item that cannot scale only picks up a sign change
            // here. Each axis keeps its sign and stays within min to max in size.
            Vector3 ls = transform.localScale * amount;
            ls.x = Mathf.Sign(ls.x) * Mathf.Clamp(Mathf.Abs(ls.x), min, max);
            ls.y = Mathf.Sign(ls.y) * Mathf.Clamp(Mathf.Abs(ls.y), min, max);
            ls.z = Mathf.Sign(ls.z) * Mathf.Clamp(Mathf.Abs(ls.z), min, max);
            SetScale(ls);
        }

        public void Move(Vector3 moveAmount)
        {
            // Moves directly, with no grid lock, z lock or terrain search.
            position = position + moveAmount;
        }

        public virtual void FlipX()
        {
            // Flips ignore canScale. Only the per-axis flip rules apply.
            if (!canIFlipX) { return; }
            Vector3 scale = transform.localScale;
            scale.x *= -1f;
            transform.localScale = scale;
            // A lift hut turns its motor and rope round with it.
            Hut hut = GetComponent<Hut>();
            if (hut != null)
            {
                hut.Flip();
            }
        }

        public virtual void FlipY()
        {
            if (!canIFlipY) { return; }
            Vector3 scale = transform.localScale;
            scale.y *= -1f;
            transform.localScale = scale;
        }

        public virtual void FlipZ()
        {
            if (!canIFlipZ) { return; }
            Vector3 scale = transform.localScale;
            scale.z *= -1f;
            transform.localScale = scale;
        }

        public virtual void Rotate(Vector3 rotationAmount)
        {
            Vector3 temp = rotationAmount;
            // The rotation is applied in local space. Disallowed axes add nothing.
            temp.x = canIRotateX ? temp.x : 0f;
            temp.y = canIRotateY ? temp.y : 0f;
            temp.z = canIRotateZ ? temp.z : 0f;
            rotation = rotation * Quaternion.Euler(temp);
        }

        public void SnowLayerState()
        {
            if (snowLayer == null) { return; }
            // Snow visibility follows the level setting on every environment change and every
            // placement.
            snowLayer.enabled = LevelSettingsEditorMode.snowLayer;
        }

        /// <summary>
        /// This may NOT work in 2D! (we are doing the allColliders->up check inside the ontriggerenter)
        /// </summary>
        protected virtual void physicsState()
        {
            // COLLIDERS GO OFF WHEN IN SCENERY, OR VICE VERSA
            allColliders.ForEach( (Collider2D e) => { e.enabled = !isScenery; });

            // Scenery gets no 2D collisions and kinematic bodies. A game item's bodies take back
            // their own states.
            if (isScenery)
            {
                allRBs.ForEach( (Rigidbody2D e) => { e.isKinematic = true; });
            }
            else
            {
                for (int i = 0; i < allRBs.Count; i++)
                {
                    allRBs[i].isKinematic = mRBsKinematic[i];
                }
            }
        }

        protected virtual void onCam2D()
        {
            // In 2D, scenery is shown faded and only game items can be selected. In 3D only
            // scenery can be selected.
            objectInteraction.SetTransparency(isScenery ? 0.3f : 1f);
            objectInteraction.canBeSelected = !isScenery;
        }

        protected virtual void onCam3D()
        {
            objectInteraction.SetTransparency(1f);
            objectInteraction.canBeSelected = isScenery;
        }

        protected virtual void environmentStateChanged()
        {
            SnowLayerState();
        }

        void enteringBuildMode()
        {
            // The transparency set here is then overwritten by onCam2D.
            objectInteraction.SetTransparency(1f);
            onCam2D();
        }

        void enteringMapEditor()
        {
            onCam2D();
            // Items made in the builder are shown faded in the map editor.
            if (isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor)
            {
                objectInteraction.SetTransparency(0.3f);
            }
        }
    }
}
