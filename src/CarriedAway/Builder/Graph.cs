/*
 * Keeps the shared registry of the builder's nodes, links and entities in static lists that Init
 * creates, while a scene singleton holds the display settings and a flag for the first breakage.
 * Load clears the graph, re-registers the fixed Foundations found in the scene, rebuilds links and
 * wheels from a GraphSave, and prunes nodes left without connections. It then raises edit events
 * and applies the current graph type's view. Save writes the lists back out and leaves fixed
 * Foundations to the scene. AddGraphItem rejects duplicate links and entities, and the lookup
 * helpers combine Physics2D casts with list membership to find items at a point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CarriedAway.Utilities;
using UnityEngine.Events;
using CarriedAway.Lang;
using CarriedAway.Sandbox;
using CarriedAway.UI;
using UnityEngine.SceneManagement;
using CarriedAway.Selection;
using CarriedAway.InputControls;
using CarriedAway.Simulation;
using CarriedAway.Core;

namespace CarriedAway.Builder
{
    public class Graph : SingletonA<Graph>
    {
        /// <summary>
        /// These static lists are shared by every caller and stay null until Init runs, so any
        /// lookup before the singleton's Awake throws.
        /// </summary>
        public static List<Node> nodes;
        public static List<Link> links;
        public static List<Entity> entities;
        /// <summary>
        /// The last-added fields are set only by AddGraphItem and are never cleared on removal, so
        /// they can still point at deleted items.
        /// </summary>
        public static GraphItemType lastType;
        public static Node lastNode;
        public static Link lastLink;
        public static Entity lastEntity;
        public Gradient forceGrad;
        public StringSet.LanguageKey costString;
        public StringSet.LanguageKey unitString;

        /// <summary>
        /// True from entering build mode or loading until the first ReportSomethingBroken call, so
        /// FirstGraphItemBroken is raised once per such period.
        /// </summary>
        private bool mNothingBroken;
        private bool mForceIndicationVisible = true;
        [Range(0.001f, 0.3f)]
        public float colourSpeedChange = 0.1f;

        public static bool forceIndication
        {
            get
            {
                return instance.mForceIndicationVisible;
            }
        }

        public static Gradient forceGradient
        {
            get
            {
                return instance.forceGrad;
            }
        }

        public static float ColourSpeedChange
        {
            get
            {
                return instance.colourSpeedChange;
            }
        }

        /// <summary>
        /// Init runs here, so the lists are rebuilt each time the singleton wakes, together with
        /// the saved force-indication setting.
        /// </summary>
        private void Awake()
        {
            Init();
        }

        private void OnEnable()
        {
            EventManager.StartListening(GameEvent.BuildModeEntering, buildModeEntering);
            // Both handlers are registered only while this object is enabled; OnDisable removes
            // them with the same pairs.
            EventManager.StartListening(GameEvent.FoundationCreated, addPlacedFoundations);
        }

        private void OnDisable()
        {
            EventManager.StopListening(GameEvent.BuildModeEntering, buildModeEntering);
            EventManager.StopListening(GameEvent.FoundationCreated, addPlacedFoundations);
        }

        // A foundation map item placed in build mode (its placing event) joins the graph at once, as the anchors
        // found on a load do.
        void addPlacedFoundations()
        {
            foreach (MapItem item in InGameMapItemEditor.MapItems)
            {
                Foundation foundation = item.GetComponentInChildren<Foundation>();
                // The Contains check stops a second registration when the event fires again, and
                // passing false keeps the foundation under its map item instead of moving it under
                // the graph.
                if (foundation != null && foundation.isFixed && !nodes.Contains(foundation))
                    AddGraphItem(foundation, false);
            }
        }

        void buildModeEntering()
        {
            mNothingBroken = true;
        }

        public void ForceIndicatorToggle()
        {
            instance.mForceIndicationVisible = !instance.mForceIndicationVisible;

            //i think this may be deprecated
            PlayerPrefs.SetInt("forceIndication", forceIndication ? 0 : 1);

            // Links and entities repaint at once, so the toggle shows without waiting for their
            // next colour update.
            foreach (var link in links)
                link.InstantSimulationEmissionColour();

            foreach (var entity in entities)
                entity.InstantSimulationEmissionColour();
        }

        public static void Init()
        {
            // The flag is stored on the instance, so the singleton must exist before this static
            // call.
            instance.mForceIndicationVisible = PlayerPrefs.GetInt("forceIndication") == 0;

            // Fresh lists replace the old ones, so items registered earlier are dropped without
            // Delete being called on them.
            nodes = new List<Node>();
            links = new List<Link>();
            entities = new List<Entity>();
        }

        public static void Clear()
        {
            // Each loop runs backwards so it stays valid if Delete removes the item from its list.
            // Entities go first, then links, then nodes, so attached items are gone before the
            // nodes they sit on.
            for (int i = entities.Count - 1; i >= 0; i--)
                entities[i].Delete();

            for (int i = links.Count - 1; i >= 0; i--)
                links[i].Delete();

            for (int i = nodes.Count - 1; i >= 0; i--)
                nodes[i].Delete();
        }

        public static void Load(MapSave mapSave)
        {
            Load(mapSave.levelSave.graphSave);
        }

        //load a graph of items from file
        public static void Load(GraphSave load = null)
        {
            // Grid.LoadGridState is called at the end of both return paths, after this call.
            Grid.TemporaryDisable();
            instance.mNothingBroken = true;

            Clear();
            // Clear leaves fixed foundations out of the result, so they are registered again here
            // from the scene before any saved item arrives.
            FindFoundationNodes();

            if (load == null)
            {
                Grid.LoadGridState();
                return;
            }

            foreach (var linkLoad in load.links)
            {
                // Each link gets its own try, so one bad entry is logged and the remaining links
                // still load; when FromLoad returns false, the link is not registered.
                var newLink = ResourceManager.GetResource<Link>(linkLoad.graphItemType, linkLoad.graphType);

                try
                {
                    if (newLink.FromLoad(linkLoad))
                        AddGraphItem(newLink, true);
                }
                catch (Exception e)
                {
                    Debug.LogFormat("something went wrong when loading links {0}", e);
                }
            }

            foreach (var wheelLoad in load.wheels)
            {
                var newWheel = ResourceManager.GetResource<Entity>(wheelLoad.graphItemType, wheelLoad.graphType);

                try
                {
                    // Wheels follow links because each wheel save refers to a node, which the
                    // links registered before it may have created.
                    if (newWheel.FromLoad(wheelLoad))
                        AddGraphItem(newWheel, true);
                }
                catch (Exception)
                {
                    Debug.Log("something went wrong when loading wheels");
                }
            }

            // Nodes with nothing attached after loading are removed, walking backwards for the
            // same reason as in Clear.
            for (int i = nodes.Count - 1; i >= 0; i--)
                nodes[i].DeleteIfNothingConnected();

            //wasn't initially triggered because it's loading from file, 
            EventManager.TriggerEvent(GameEvent.EditedGraph);
            // BuildModeDirty follows EditedGraph, so the loaded graph counts as an unsaved change.
            EventManager.TriggerEvent(GameEvent.BuildModeDirty);

            Grid.LoadGridState();
            // ChangeToMode also deselects everything and dims items of other graph types.
            ChangeToMode(ResourceManager.currentGraphType);
        }

        /// <summary>
        /// Applies only what differs between two saves, matching nodes by position within 0.01 on
        /// each axis pair as Approx decides, rather than by identity.
        /// </summary>
        public static void LoadDifferences(GraphSave currentState, GraphSave nextState)
        {
            //i think checking against pos is fine
            foreach (var nodeSave in nextState.nodes)
            {
                var alreadyExists = currentState.nodes.Find(e => e.position.Approx(nodeSave.position, 0.01f));

                // A node counts as new when no current node sits at its position; every link or
                // wheel touching that position in nextState is then built. A link between two new
                // nodes is built twice, and AddGraphItem deletes the second copy as a duplicate.
                if (alreadyExists == null)
                {
                    //find items in preview state attached to newly created node
                    foreach (var next in nextState.links)
                    {
                        //if link is attatched to node
                        if (next.node1.position.Approx(nodeSave.position, 0.01f) ||
                            next.node2.position.Approx(nodeSave.position, 0.01f))
                        {
                            var newLink = ResourceManager.GetResource<Link>(next.graphItemType, next.graphType);
                            if (newLink.FromLoad(next))
                                AddGraphItem(newLink, true);
                        }
                    }

                    foreach (var next in nextState.wheels)
                    {
                        //if link is attatched to node
                        if (next.node.position.Approx(nodeSave.position, 0.01f))
                        {
                            var newWheel = ResourceManager.GetResource<Entity>(next.graphItemType, next.graphType);
                            if (newWheel.FromLoad(next))
                                AddGraphItem(newWheel, true);
                        }
                    }
                }
            }

            //find nodes to delete with all attatched items from preview state
            foreach (var nodeSave in currentState.nodes)
            {
                var currentlyExists = nextState.nodes.Find(e => e.position.Approx(nodeSave.position, 0.01f));

                if (currentlyExists == null)
                {
                    // The wider 0.05 radius finds the live node near the saved position; null for
                    // the exclusion list means no node is skipped.
                    var node = GetGraphItemAtArea<Node>(nodeSave.position, 0.05f, null, nodeSave.graphType);

                    if (node != null)
                    {
                        // Attached items go first, so the following DeleteIfNothingConnected finds
                        // the node bare and removes it.
                        node.DeleteEverythingAttached();
                        node.DeleteIfNothingConnected();
                    }
                }
            }
        }

        public static GraphSave Save(bool saveToDisk = true)
        {
            GraphSave save = new GraphSave();

            //i don't know if it's worth cancelling temp things/editing nodes to save
            foreach (var node in nodes)
            {
                // Fixed foundations are left out because Load gets them back from the scene
                // through FindFoundationNodes.
                if(node is Foundation foundation)
                {
                    if (foundation.isFixed) continue;
                }
                var nodeSave = node.ToSave() as NodeSave;

                save.nodes.Add(nodeSave);
            }

            foreach (var link in links)
            {
                var linkSave = link.ToSave() as LinkSave;
                save.links.Add(linkSave);
            }

            // The foreach casts each entity to Wheel, so any other Entity type in the list throws
            // InvalidCastException here.
            foreach (Wheel wheel in entities)
            {
                var wheelSave = wheel.ToSave() as WheelSave;
                save.wheels.Add(wheelSave);
            }

            return save;
        }

        //like a monitor, keeps track for statistics -- can move wheels if necessary
        //note -- probably a bad way to keep track of pieces that were just added
        //for testing that they're connected -- what about moving with things attatched
        //to a node?

        #region ##### Add graph items #####

        void addNode(Node node)
        {
            nodes.Add(node);
            lastNode = node;
        }

        void addLink(Link link)
        {
            links.Add(link);
            lastLink = link;
        }

        void addEntity(Entity entity)
        {
            entities.Add(entity);
            lastEntity = entity;
        }

        /// <summary>
        /// A link or entity equal, by SameAsOtherItem, to one already registered is deleted instead
        /// of added; nodes always pass, because GraphItemExists returns false for them.
        /// </summary>
        public static void AddGraphItem(GraphItem item, bool changeParent = true)
        {
            if (GraphItemExists(item))
            {
                Debug.Log("deleting item because it already exists");
                item.Delete();
                return;
            }

            lastType = item.graphItemType;
            // GraphItem.GetType maps the item's specific type to its category, which decides the
            // list it joins.
            switch (GraphItem.GetType(item.graphItemType))
            {
                case GraphItemType.Node:
                    instance.addNode(item as Node);
                    break;
                case GraphItemType.Link:
                    instance.addLink(item as Link);
                    break;
                case GraphItemType.Entity:
                    instance.addEntity(item as Entity);
                    break;
            }

            // Reparenting puts the item under the graph object; passing false, as the foundation
            // paths do, leaves both its parent and its rotation as they are.
            if (changeParent)
            {
                //move item to graph
                instance.setParent(item);
                item.ResetRotation();
            }
        }

        #endregion

        #region ##### Remove graph items #####

        static void removeNode(Node node)
        {
            nodes.Remove(node);
        }

        static void removeLink(Link link)
        {
            links.Remove(link);
        }

        static void removeEntity(Entity entity)
        {
            entities.Remove(entity);
        }

        /// <summary>
        /// Only takes the item out of its list; the item's object is not deleted here.
        /// </summary>
        public static void RemoveGraphItem(GraphItem item)
        {
            switch (GraphItem.GetType(item.graphItemType))
            {
                case GraphItemType.Node:
                    removeNode(item as Node);
                    break;
                case GraphItemType.Link:
                    removeLink(item as Link);
                    break;
                case GraphItemType.Entity:
                    removeEntity(item as Entity);
                    break;
            }
        }

        #endregion

        #region ##### Graph item exists? #####

        /// <summary>
        /// The search goes by SameAsOtherItem rather than by reference, so an equal but distinct
        /// node also counts as existing.
        /// </summary>
        static bool nodeExists(Node node)
        {
            foreach (var loopNode in nodes)
            {
                if (loopNode.SameAsOtherItem(node))
                    return true;
            }
            return false;
        }

        static bool linkExists(Link link)
        {
            foreach (var loopLink in links)
            {
                if(loopLink.SameAsOtherItem(link))
                    return true;
            }
            return false;
        }

        static bool entityExists(Entity entity)
        {
            foreach (var loopEntity in entities)
            {
                if (loopEntity.SameAsOtherItem(entity))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only links and entities are compared; nodes and any other category report false.
        /// </summary>
        public static bool GraphItemExists(GraphItem item)
        {
            switch (GraphItem.GetType(item.graphItemType))
            {
                case GraphItemType.Link:
                    return linkExists(item as Link);
                case GraphItemType.Entity:
                    return entityExists(item as Entity);
                default:
                    return false;
            }
        }

        #endregion

        #region ##### Get items at position #####

        //can't find type as child it just makes it slow
        static T GetGraphItemAt<T>(Vector2 position, List<T> itemsToExclude, GraphType graphType) where T : GraphItem
        {
            // A cast with a zero direction tests only the shapes that hold the point itself.
            RaycastHit2D[] hit = Physics2D.RaycastAll(position, Vector2.zero);
            T returnItem = default(T);
            // Among the hits that pass the filters, the one whose transform is nearest the point
            // wins, compared by squared distance. For example, at 1 and 2 units away the squared
            // values are 1 and 4, so the first wins.
            float closest = float.PositiveInfinity;

            foreach (var loopHit in hit)
            {
                // Unlike GetGraphItemAtArea, this does not check that the item is registered in
                // the graph, so a hit object outside the lists can be returned.
                var hitGameItem = loopHit.collider.GetComponent<GraphItem>() as T;
                if (hitGameItem == null)
                    continue;

                if (hitGameItem.nonSelectable)
                    continue;

                if (hitGameItem.graphType != graphType)
                    continue;

                if (itemsToExclude != null && itemsToExclude.Contains(hitGameItem))
                    continue;

                var distance = (position - (Vector2)hitGameItem.gameObject.transform.position).sqrMagnitude;
                if (distance < closest)
                {
                    closest = distance;
                    returnItem = hitGameItem;
                }
            }
            return returnItem;
        }

        public static T GetGraphItemAtArea<T>(Vector2 position, float radius, List<T> itemsToExclude, GraphType graphType) where T : GraphItem
        {
            RaycastHit2D[] hit = Physics2D.CircleCastAll(position, radius, Vector2.zero);
            T returnItem = default(T);
            float closest = float.PositiveInfinity;

            foreach (var loopHit in hit)
            {
                var hitGameItem = loopHit.collider.GetComponent<GraphItem>() as T;
                if (hitGameItem == null)
                    continue;

                // Hit colliders whose item is not in the graph lists are skipped, which leaves out
                // items not yet added and items already removed.
                if (!instance.existsInGraph(hitGameItem))
                    continue;

                if (hitGameItem.nonSelectable)
                    continue;

                if (hitGameItem.graphType != graphType)
                    continue;

                if (itemsToExclude != null && itemsToExclude.Contains(hitGameItem))
                    continue;

                var distance = (position - (Vector2)hitGameItem.gameObject.transform.position).sqrMagnitude;
                if (distance < closest)
                {
                    closest = distance;
                    returnItem = hitGameItem;
                }
            }
            return returnItem;
        }

        public static Node GetNodeAt(Vector2 position, GraphType graphType)
        {
            // The cast to List<Node> makes the call resolve to the list overload rather than the
            // single-node one.
            return GetNodeAt(position, graphType, null as List<Node>);
        }

        public static Node GetNodeAt(Vector2 position, GraphType graphType, Node excludeNode = null)
        {
            // With excludeNode null, the list holds a single null entry, and no hit matches it.
            return GetNodeAt(position, graphType, new List<Node>() { excludeNode });
        }

        public static Node GetNodeAt(Vector2 position, GraphType graphType, List<Node> excludeNodes = null)
        {
            return GetGraphItemAt<Node>(position, excludeNodes, graphType);
        }

        public static Node GetNodeAtArea(Vector2 position, float radius, GraphType graphType, Node excludeNode = null)
        {
            return GetNodeAtArea(position, radius, graphType, new List<Node>() { excludeNode });
        }

        /// <summary>
        /// Unlike GetGraphItemAtArea, this overload checks only the nodes list and does not skip
        /// nonSelectable nodes.
        /// </summary>
        public static Node GetNodeAtArea(Vector2 position, float radius, GraphType graphType, List<Node> excludeNodes = null)
        {
            RaycastHit2D[] hit = Physics2D.CircleCastAll(position, radius, Vector2.zero);
            Node returnNode = null;
            float closest = float.PositiveInfinity;

            foreach (var loopHit in hit)
            {
                var node = loopHit.collider.GetComponent<GraphItem>() as Node;
                if (node == null)
                    continue;

                if (!nodes.Contains(node))
                    continue;

                if (node.graphType != graphType)
                    continue;

                if (excludeNodes != null && excludeNodes.Contains(node))
                    continue;

                var distance = (position - (Vector2)node.gameObject.transform.position).sqrMagnitude;
                if (distance < closest)
                {
                    closest = distance;
                    returnNode = node;
                }
            }
            return returnNode;
        }

        /// <summary>
        /// Returns the first link that shows up in both nodes' connectedItems, in node1's order, or
        /// null when the nodes share none.
        /// </summary>
        public static Link GetLinkBetween(Node node1, Node node2)
        {
            foreach (var link in node1.connectedItems)
            {
                if (!(link is Link))
                    continue;

                if (node2.connectedItems.Contains(link))
                    return link as Link;
            }
            return null;
        }

        public static Link GetLinkAt(Vector2 position, GraphType graphType)
        {
            return GetGraphItemAt<Link>(position, null, graphType);
        }

        public static Entity GetEntityOn(Node node)
        {
            // Returns the first entity attached to the node, or null when none is attached.
            return node.connectedItems.Find(e => e is Entity) as Entity;
        }

        public static Entity GetEntityAt(Vector2 position, GraphType graphType, float radius = 1f)
        {
            return GetGraphItemAtArea<Entity>(position, radius, null, graphType);
        }

        #endregion

        #region ##### Get items inside selection -- read SelectionBox for more #####

        //this is pretty awful, but before you go try the following combinations (Area || Box || Rect)
        //(TempOverlap|| Raycast ||CircleCasts)

        //====================================================================================
        /// <summary>
        /// Check if item is existing within graph
        /// </summary>
        /// <returns><c>true</c>, if the item is in the graph, <c>false</c> otherwise.</returns>
        /// <param name="item">Item.</param>
        public bool existsInGraph(GraphItem item)
        {
            // The type tests pick the list; an item of none of the three types is reported as
            // absent.
            if (item is Node)
                return nodes.Contains(item as Node);

            else if (item is Entity)
                return entities.Contains(item as Entity);

            else if (item is Link)
                return links.Contains(item as Link);

            else
                return false;
        }
        //====================================================================================

        #endregion

        public static void FindFoundationNodes()
        {
            // The nodes list is emptied first, so any non-foundation node drops out of it without
            // being deleted; Load runs Clear beforehand.
            nodes.Clear();
            // FindObjectsOfType returns only active objects, so an inactive fixed foundation is
            // not registered.
            var foundationNodes = FindObjectsOfType<Foundation>();

            foreach (var loopNode in foundationNodes)
            {
                if (!loopNode.isFixed)
                    continue;

                if (nodeExists(loopNode))
                    continue;

                AddGraphItem(loopNode, false);
            }
        }

        /// <summary>
        /// Counts items whose exact graphItemType equals type across all three lists, not whole
        /// categories.
        /// </summary>
        public static int CountType(GraphItemType type)
        {
            int count = 0;
            count += links.FindAll(e => e.graphItemType == type).Count;
            count += entities.FindAll(e => e.graphItemType == type).Count;
            count += nodes.FindAll(e => e.graphItemType == type).Count;

            return count;
        }

        void setParent(GraphItem item)
        {
            item.transform.SetParent(transform);
        }

        public static void HighlightInRangeBuildPoints(Node currentNode)
        {
            // The range comes from the item type currently chosen for building, not from the
            // node's own links.
            var currentProperties = ResourceManager.GetResourceProperties(ResourceManager.currentItemType);
            var region = new Circle(currentProperties.maxLength, currentNode.position);
            var allNodes = nodes.FindAll(e => e.graphType == currentNode.graphType);
            // currentNode is removed from the candidates so it never highlights itself.
            allNodes.Remove(currentNode);

            //this could probably be easier
            foreach (var node in allNodes)
            {
                // The test uses the node's transform position, while the skip below uses its
                // position property.
                if (MathUtility.IsPointInsideCircle(region.position, region.radius, node.transform.position))
                {
                    // A node sitting at currentNode's position within 0.01 is neither highlighted
                    // nor reset, so it keeps its current colour.
                    if (node.position.Approx(currentNode.position, 0.01f))
                        continue;

                    node.SetBoltColour(new Color(0.752f, 0.788f, 0.207f));
                }
                else
                {
                    //don't like this
                    node.ResetColour();
                }
            }
        }

        public static void ResetNodeColour(GraphType type)
        {
            var allNodes = nodes.FindAll(e => e.graphType == type);

            foreach (var node in allNodes)
                node.ResetColour();
        }

        public static void ChangeToMode(GraphType graphType)
        {
            // Everything is deselected before the view changes, so no selection survives into the
            // other graph type.
            SelectionBox.Deselect(true);
            //this is really really bad
            foreach (var link in links)
            {
                if (link.graphType == graphType)
                {
                    link.SetTransparency(1f);
                    link.HighlightSetActive(true);
                }
                else
                {
                    link.SetTransparency(0.3f);
                    link.HighlightSetActive(false);
                }
            }

            foreach (var entity in entities)
            {
                if (entity.graphType == graphType)
                {
                    entity.SetTransparency(1f);
                    entity.HighlightSetActive(true);
                }
                else
                {
                    entity.SetTransparency(0.3f);
                    entity.HighlightSetActive(false);
                }
            }

            foreach (var node in nodes)
            {
                // In the GraphType.None view fixed foundations show fully and stay highlighted; in
                // any other view they go through the same graph-type test as other nodes.
                if (node is Foundation && (node as Foundation).isFixed && graphType == GraphType.None)
                {
                    node.SetTransparency(1f);
                    node.HighlightSetActive(true);
                    continue;
                }

                if (node.graphType == graphType)
                {
                    node.SetTransparency(1f);
                    node.HighlightSetActive(true);
                }
                else
                {
                    // Nodes dim to 0.2 transparency, while links and entities of other types dim
                    // to 0.3.
                    node.SetTransparency(0.2f);
                    node.HighlightSetActive(false);
                }
            }
        }

        public static void HideItems()
        {
            foreach (var link in links)
                link.objectInteraction.Hide();

            foreach (var entity in entities)
                entity.objectInteraction.Hide();

            foreach (var node in nodes)
                //don't like this
                if(node.objectInteraction.creationType == GameModeType.Builder)
                    node.objectInteraction.Hide();
        }

        public static void ShowItems()
        {
            foreach (var link in links)
                link.objectInteraction.Show();

            foreach (var entity in entities)
                entity.objectInteraction.Show();

            foreach (var node in nodes)
                node.objectInteraction.Show();
        }

        /// <summary>
        /// Wheels stay fully visible while links and nodes dim, and highlights are switched off for
        /// every item, wheels included.
        /// </summary>
        public static void HighlightWheels()
        {
            foreach (var link in links)
            {
                link.SetTransparency(0.3f);
                link.HighlightSetActive(false);
            }

            foreach (var entity in entities)
            {
                entity.SetTransparency(1f);
                entity.HighlightSetActive(false);
            }

            foreach (var node in nodes)
            {
                node.SetTransparency(0.2f);
                node.HighlightSetActive(false);
            }
        }

        public static bool GraphItemUnderMouse(GraphItem gi)
        {
            // The cursor counts as over an item when a circle of InputManager.mouseRadius around
            // its world position overlaps the item's collider.
            RaycastHit2D[] hits = Physics2D.CircleCastAll(InputManager.worldPosition, InputManager.mouseRadius, Vector2.zero);
            foreach (var hit in hits)
            {
                var hitObject = hit.collider.GetComponent<GraphItem>();

                if (hitObject == gi)
                    return true;
            }
            return false;
        }

        public static void ReportSomethingBroken()
        {
            // The event fires only on the first report after build mode was entered or a graph was
            // loaded; later reports only keep the flag false.
            if(instance.mNothingBroken)
                EventManager.TriggerEvent(GameEvent.FirstGraphItemBroken);

            instance.mNothingBroken = false;
        }
    }
}
