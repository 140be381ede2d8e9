using System.Collections.Generic;
using UnityEngine;
using CarriedAway.Tutorials;

namespace CarriedAway.Builder
{
    /// <summary>
    /// A part that sits on one joint, such as a wheel. It follows its joint and is finished as
    /// soon as it is placed.
    /// </summary>
    public abstract class Entity : GraphItem
    {
        protected Node mNode;
        public Node node
        {
            get { return mNode; }
            set
            {
                if (mNode == value) { return; }

                if (mNode != null) { mNode.Disconnect(this); }
                mNode = value;
                if (mNode != null) { mNode.Connect(this); }
            }
        }

        public override int cost
        {
            get { return properties.baseCost; }
        }

        public override string costString
        {
            get { return properties.baseCost.ToString(); }
        }

        /// <summary>
        /// Placed on the given joint and finished at once, since nothing is dragged; null is
        /// returned. A repeat of an existing entity is deleted by the graph and not finished.
        /// </summary>
        public override Node Init(Node node)
        {
            this.node = node;
            base.Init(node);

            if (Graph.instance.existsInGraph(this))
            {
                FinishMove();
            }
            return null;
        }

        public override Node FinishMove()
        {
            base.FinishMove();

            // Checked and credited by the tutorial at most once, as links are.
            if (node != null && Valid() && !tutorialApproved)
            {
                if (TutorialManager.BlockBuild(graphItemType, node.position))
                {
                    Delete();
                }
                else
                {
                    TutorialManager.ActionPassed();
                    TutorialManager.RecordAction(TutorialAction.Build, graphItemType, node.position);
                    tutorialApproved = true;
                }
            }
            return null;
        }

        public override void NodeMoved()
        {
            base.NodeMoved();

            if (node == null) { return; }
            transform.position = new Vector3(node.position.x, node.position.y, transform.position.z);
        }

        public override bool Valid()
        {
            if (node == null) { return false; }
            return base.Valid();
        }

        public override void Delete()
        {
            base.Delete();
            node = null;
        }

        public override void ReplaceNode(Node existingNode, Node newNode)
        {
            if (node == existingNode)
            {
                node = newNode;
            }
        }

        public override void AddMissingNodesToList(List<GraphItem> items)
        {
            if (!items.Contains(node)) { items.Add(node); }
        }

        /// <summary>
        /// Two entities on one joint repeat each other.
        /// </summary>
        public override bool SameAsOtherItem(GraphItem item)
        {
            Entity entity = item as Entity;
            if (entity == null || entity == this) { return false; }

            return entity.node != null && entity.node == node;
        }

        public override GraphItem Copy(Dictionary<Node, Node> lookup)
        {
            Node copiedNode = node.Copy(lookup) as Node;

            Entity entity = ResourceManager.GetResource<Entity>(graphItemType, graphType);
            entity.node = copiedNode;
            entity.SetTransparency(0.3f);
            entity.objectInteraction.Init();
            return entity;
        }

        /// <summary>
        /// The entity goes on the registered joint within 0.25 of the saved one; with none there
        /// it deletes itself and reports false.
        /// </summary>
        public override bool FromLoad(GraphItemSave save)
        {
            EntitySave entitySave = save as EntitySave;
            Node found = null;
            if (entitySave != null && entitySave.node != null)
            {
                found = Graph.GetNodeAtArea(entitySave.node.position, 0.25f, entitySave.graphType, new List<Node>());
            }

            if (found == null)
            {
                Delete();
                return false;
            }

            node = found;
            return true;
        }
    }
}
