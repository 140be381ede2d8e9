using UnityEngine;
using UnityEngine.UI;
using CarriedAway.Sandbox;
using CarriedAway.Lifts;

namespace CarriedAway.Builder
{
    public class SnapshotGO : MonoBehaviour
    {

        public Text labelText;
        public Button loadButton;
        public Button deleteButton;

        /// <summary>
        /// Listeners are removed first because this UI item may be set up again, and old closures
        /// would otherwise load or delete the previous snapshot.
        /// </summary>
        public void Init(UCCSave snapshot)
        {
            this.labelText.text = snapshot.label;
            this.loadButton.onClick.RemoveAllListeners();
            this.loadButton.onClick.AddListener(() => {
                // The map items (the anchors placed in build mode among them) come first, so the graph's links find
                // their joints, as on entering the builder and in an undo.
                InGameMapItemEditor.Load(snapshot.inGameMapItemSave);
                Graph.Load(snapshot.graphSave);
                var huts = LiftManager.GetStartHuts();
                // The same rope saves are passed to the manual rope of every start hut.
                huts.ForEach(e => {
                    e.lift.manualRope.Load(snapshot.ropeSaves);
                });
            });
            this.deleteButton.onClick.RemoveAllListeners();
            this.deleteButton.onClick.AddListener(() => {
                InGameEditor.instance.RemoveSnapshot(snapshot);
            });
        }
    }
}
