using UnityEngine;
using CarriedAway.Sandbox;

namespace CarriedAway.Builder
{
    /// <summary>
    /// Keeps what the build costs: every placed part of the graph, apart from the level's fixed
    /// foundations, and every map item placed in build mode. MoneySpent is raised whenever the
    /// total changes.
    /// </summary>
    public class BudgetController : MonoBehaviour
    {
        public static int spent { get; private set; }

        void OnEnable()
        {
            EventManager.StartListening(GameEvent.EditedGraph, countSpending);
            EventManager.StartListening(GameEvent.MapEditorSettingsUpdated, countSpending);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.EditedGraph, countSpending);
            EventManager.StopListening(GameEvent.MapEditorSettingsUpdated, countSpending);
        }

        void countSpending()
        {
            int total = 0;

            foreach (Link link in Graph.links)
            {
                total += link.cost;
            }

            foreach (Entity entity in Graph.entities)
            {
                total += entity.cost;
            }

            foreach (Node node in Graph.nodes)
            {
                if (node is Foundation && node.isFixed) { continue; }
                total += node.cost;
            }

            foreach (MapItem item in InGameMapItemEditor.MapItems)
            {
                total += item.cost;
            }

            if (total == spent) { return; }

            spent = total;
            EventManager.TriggerEvent(GameEvent.MoneySpent);
        }
    }
}
