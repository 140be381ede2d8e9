/*
 * A buildable segment joining two graph nodes. Setting either end detaches the link from the old
 * node and attaches it to the new one. NodeMoved then stretches, rotates and centres the transform
 * between the two node positions and stores the length in mSize, which drives cost and outlines.
 * Init creates a fresh Bolt node as the second end and returns it for the caller to keep dragging.
 * Validity, copying, saving, loading, tutorial gating in FinishMove and impact sounds all read
 * both ends, so most of them expect both to be set.
 */
using UnityEngine;
using System.Collections.Generic;
using CarriedAway.Sandbox;

namespace CarriedAway.Builder
{
    public class Link : GraphItem
    {
        public float SFXForceHitThreshold = 2000;

        public bool isPartOfMulti;

        #region Nodes Getter/Setter
        protected Node mNode1;
        public Node node1
        {
            get { return mNode1; }
            // The equality check avoids a needless Disconnect/Connect on the same node. The old
            // node is disconnected before reassignment so it stops referencing this link.
            set
            {
                if (mNode1 == value) { return; }

                if (mNode1 != null) { mNode1.Disconnect(this); }
                mNode1 = value;
                if (mNode1 != null) { mNode1.Connect(this); }
            }
        }

        protected Node mNode2;
        public Node node2
        {
            get { return mNode2; }
            set
            {
                if (mNode2 == value) { return; }

                if (mNode2 != null) { mNode2.Disconnect(this); }
                mNode2 = value;
                if (mNode2 != null) { mNode2.Connect(this); }
            }
        }

        public Vector2 position { get { return transform.position; } }
        #endregion

        #region Cost
        public override int cost
        {
            get
            {
                // The cast truncates toward zero. For example, baseCost 100, additionalCostPerUnit
                // 20 and mSize 2.57 give 151.4, which becomes 151.
                return (int)(properties.baseCost + (mSize * properties.additionalCostPerUnit));
            }
        }

        public override string costString
        {
            get { return string.Format("{0}/{1}", properties.additionalCostPerUnit, SingletonA<Graph>.instance.unitString.Get()); }
        }
        #endregion

        #region Initialize
        public override Node Init(Node node)
        {
            node1 = node;
            // The new Bolt is initialised from node1 and flagged as editing, so it becomes the end
            // the player drags. It is returned so the caller keeps moving it.
            node2 = ResourceManager.GetResource<Node>(GraphItemType.Bolt, graphType).Init(node1);

            node2.isEditing = true;

            // Both ends are assigned before base.Init runs.
            base.Init(node);
            return node2;
        }
        #endregion

        #region Position Updater
        public override void NodeMoved()
        {
            base.NodeMoved();

            if (node1 == null || node2 == null) { return; }
            Vector2 pos1 = node1.position;
            Vector2 pos2 = node2.position;
            Vector2 diff = pos2 - pos1;

            float length = diff.magnitude;
            // Local Y carries the length because the +90° rotation turns the local Y axis onto the
            // segment. For example, ends (0,0) and (3,4) give length 5, centre (1.5,2) and
            // rotation 53.13+90 = 143.13°.
            Vector3 scale = new Vector3(properties.width, length, transform.localScale.z);
            Vector3 pos = (pos1 + pos2) / 2;

            float rotation = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 90;
            transform.rotation = Quaternion.Euler(0, 0, rotation);
            transform.localScale = scale;
            transform.position = pos;

            mSize = length;
        }
        #endregion

        #region Delete
        public override void Delete()
        {
            // The deletion is recorded while both end positions are still reachable, before the
            // ends are cleared below.
            if (node1 != null && node2 != null) { // Tutorials
                Tutorials.TutorialManager.RecordAction(Tutorials.TutorialAction.Delete, graphItemType, node1.position, node2.position);
            }

            base.Delete();
            // Clearing through the setters disconnects this link from both nodes.
            node1 = null;
            node2 = null;
        }
        #endregion

        #region Nodes
        public Node GetOtherNode(Node node)
        {
            // Any node that is not node1, including null or a node not on this link, returns
            // node1.
            return (node == node1 ? node2 : node1);
        }

        public override void ReplaceNode(Node existingNode, Node newNode)
        {
            if (node1 == existingNode) {
                // Rather than joining a node to itself, the end is cleared, which makes Valid
                // fail.
                if (newNode == node2) { node1 = null; }
                else { node1 = newNode; }
            }
            else if (node2 == existingNode) {
                if (newNode == node1) { node2 = null; }
                else { node2 = newNode; }
            }
        }
        #endregion

        #region Valid
        public override bool SameAsOtherItem(GraphItem item)
        {
            Link link = item as Link;
            if (link == null) { return false; }
            // A link is never its own duplicate, and the comparison ignores direction, so A–B
            // matches B–A.
            if (link == this) { return false; }

            if ((link.node1 == node1 && link.node2 == node2) ||
                (link.node1 == node2 && link.node2 == node1)) {
                return true;
            }

            return false;
        }

        public override bool Valid()
        {
            if (node1 == null || node2 == null) { return false; }

            // The 0.001 margin lets a link of exactly maxLength pass despite float error.
            // localScale.y is the length set by NodeMoved.
            if (properties.maxLength + 0.001f < transform.localScale.y) { return false; }

            return base.Valid();
        }
        #endregion

        #region Copy
        public override void AddMissingNodesToList(List<GraphItem> items)
        {
            // The Contains checks stop a node shared by several links from being added twice.
            if (!items.Contains(node1)) { items.Add (node1); }
            if (!items.Contains(node2)) { items.Add (node2); }
        }

        public override GraphItem Copy(Dictionary<Node, Node> lookup)
        {
            // The ends are copied through the lookup first, so the new link attaches to the copied
            // nodes, not the originals.
            var node1 = this.node1.Copy(lookup) as Node;
            var node2 = this.node2.Copy(lookup) as Node;

            var link = ResourceManager.GetResource<Link>(graphItemType, graphType);

            link.node1 = node1;
            link.node2 = node2;
            // The copy starts at the same 0.3 transparency that copyUpdate uses when the copy is
            // placeable.
            link.SetTransparency(0.3f);
            link.objectInteraction.Init();
            return link;
        }
        #endregion

        #region Save & Load
        public override GraphItemSave ToSave()
        {
            return new LinkSave
            {
                graphItemType = graphItemType,
                graphType = graphType,
                node1 = node1.ToSave() as NodeSave,
                node2 = node2.ToSave() as NodeSave
            };
        }

        public override bool FromLoad(GraphItemSave save)
        {
            LinkSave linkSave = save as LinkSave;
            try
            {
                // Saved ends are matched to existing nodes within 0.25 units, so links loaded with
                // a shared endpoint reuse one node.
                Node node1 = Graph.GetNodeAtArea(linkSave.node1.position, 0.25f, linkSave.graphType, new List<Node>());
                Node node2 = Graph.GetNodeAtArea(linkSave.node2.position, 0.25f, linkSave.graphType, new List<Node>());

                if (node1 == null) {
                    // A missing end is created as a Bolt at the saved position and registered with
                    // the graph before being attached.
                    node1 = ResourceManager.GetResource<Node>(GraphItemType.Bolt, linkSave.graphType);
                    node1.position = linkSave.node1.position;
                    Graph.AddGraphItem(node1, true);
                    node1.FinishMove();
                }

                if (node2 == null) {
                    node2 = ResourceManager.GetResource<Node>(GraphItemType.Bolt, linkSave.graphType);
                    node2.position = linkSave.node2.position;
                    Graph.AddGraphItem(node2, true);
                    node2.FinishMove();
                }

                // If either end is not in Graph.nodes, the link removes itself and reports failure
                // without attaching.
                if (!Graph.nodes.Contains(node1) || !Graph.nodes.Contains(node2))
                {
                    Delete();
                    return false;
                }

                this.node1 = node1;
                this.node2 = node2;
                return true;
            }
            catch (System.Exception) {
                Delete();
                throw new System.Exception("Link node(s) not found");
            }
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            return string.Format("Link connecting {0} and {1}", node1, node2);
        }
        #endregion

        #region MapCollision
        public override bool IsCollidingWithMap()
        {
            // The box is centred on the link, sized width by length, rotated by the transform's z
            // angle and tested against the tower collider layer. Any overlap counts as a
            // collision.
            Collider2D collider = Physics2D.OverlapBox(
                position, new Vector2(properties.width, transform.localScale.y), transform.localEulerAngles.z, MapEditor.towerCollidersLayer);
            return (collider == null ? false : true);
        }
        #endregion

        #region Highlight positions
        public override List<Vector3> HighlightPositions()
        {
            return OutlinePositions();
        }

        List<Vector3> OutlinePositions()
        {
            // Corner offsets are in local space: half the width across and half of mSize along.
            // findCornerPosition rotates them about the link's centre.
            Vector3 topLeft = findCornerPosition( properties.width / 2,  mSize / 2);
            Vector3 topRight = findCornerPosition(-properties.width / 2,  mSize / 2);
            Vector3 bottomLeft = findCornerPosition( properties.width / 2, - mSize / 2);
            Vector3 bottomRight = findCornerPosition(-properties.width / 2, - mSize / 2);

            var positions = new List<Vector3>();

            // Five points with bottomLeft repeated trace a closed rectangle.
            positions.Add(bottomLeft);
            positions.Add(bottomRight);
            positions.Add(topRight);
            positions.Add(topLeft);
            positions.Add(bottomLeft);
            return positions;
        }

        Vector3 findCornerPosition(float width, float length)
        {

            float angle = gameObject.transform.rotation.eulerAngles.z * Mathf.PI / 180;

            // This is a 2D rotation of the offset (w, l): (w·cos − l·sin, w·sin + l·cos). At 90°
            // this gives (−l, w).
            float xPos = position.x + width * Mathf.Cos(angle) - (length * Mathf.Sin(angle));
            float yPos = position.y + width * Mathf.Sin(angle) + (length * Mathf.Cos(angle));

            return new Vector3(xPos, yPos, nearZPosition);
        }
        #endregion

        #region SFX
        void OnCollisionEnter2D( Collision2D collision )
        {
            // GetContacts fills at most these 10 slots. It reads every contact on the rigidbody,
            // not only this collision, and the loop keeps the largest normal impulse.
            ContactPoint2D[] con = new ContactPoint2D[10];

            int count = mRB.GetContacts(con);
            float force = 0;

            for (int i = 0; i < count; ++i) {
                force = (con[i].normalImpulse > force) ? con[i].normalImpulse : force;
            }

            // Below the threshold (2000 by default) no sound plays. The map layer plays a soft
            // impact, objects tagged "rocks" a hard one, and anything else plays nothing.
            if (force < SFXForceHitThreshold) {
                return;
            }

            if (collision.gameObject.layer == mapLayer) {
                AkSoundEngine.PostEvent("Play_Wood_Impact_Soft", gameObject);
            }
            else if (collision.gameObject.CompareTag("rocks"))
            {
                AkSoundEngine.PostEvent("Play_Wood_Impact_Hard", gameObject);
            }
        }
        #endregion

        #region Finish Move
        public override Node FinishMove()
        {
            base.FinishMove();

            // Once a build passes, tutorialApproved skips this check on later moves. A blocked
            // build deletes the link.
            if (Valid() && !tutorialApproved) {
                if (isPartOfMulti) {
                    // Multi-part builds use the multi-build check and record no Build action.
                    if (Tutorials.TutorialManager.BlockMultiBuild(ResourceManager.currentItemType, node1.position, node2.position)) {
                        Delete();
                    }
                    else {
                        Tutorials.TutorialManager.MultiActionPassed();
                        tutorialApproved = true;
                    }
                }
                else {
                    if (Tutorials.TutorialManager.BlockBuild(graphItemType, new Vector2[] { node1.position, node2.position })) {
                        Delete();
                    }
                    else {
                        Tutorials.TutorialManager.ActionPassed();
                        Tutorials.TutorialManager.RecordAction(Tutorials.TutorialAction.Build, graphItemType, node1.position, node2.position);
                        tutorialApproved = true;
                    }
                }
            }

            // Unlike Init, this returns no node to continue editing.
            return null;
        }
        #endregion

        #region Copy Update
        public override void copyUpdate()
        {
            // A copy shows red if it hits the map or either end is invalid. It also shows red if
            // the ends' temporary positions are farther apart than maxLength, with the same margin
            // Valid uses. Otherwise it shows normal colour at 0.3 transparency.
            if (MapCollision(false) || !node1.Valid() || !node2.Valid())
            {
                SetColour(Color.red);
            }
            else if (Vector2.Distance(node1.tempPosition, node2.tempPosition) > properties.maxLength + 0.001f) {
                SetColour(Color.red);
            }
            else
            {
                ResetColour();
                SetTransparency(0.3f);
            }
        }
        #endregion
    }
}
