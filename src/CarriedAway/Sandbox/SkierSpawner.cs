/*
 * Map item that spawns rider prefabs at its position while simulation or the main menu is active.
 * Entering either one starts a per-frame coroutine that spawns a random rider every
 * timeBetweenSpawn seconds, up to maxSkierCount, each with a lifetime and medium-priority input.
 * Exiting either one, or disabling the item, ends the loop and destroys all riders. spawnSkier,
 * RemoveSkier and despawnRiders keep currentRiders and currentSkierCount in step.
 */
using CarriedAway.InputControls;
using CarriedAway.Riders;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CarriedAway.Sandbox
{
    public class SkierSpawner : MapItem
    {
        public float timeBetweenSpawn = 0f;
        public float skierLifeTime = 0f;
        public int maxSkierCount;
        public Vector2 spawnOffset = Vector2.zero;

        private bool simulating = false;

        private int currentSkierCount = 0;
        private List<RiderController> currentRiders = new List<RiderController>();
        private List<RiderController> allRidersPrefabs = new List<RiderController>();

        public SkierSpawner() : base() { }

        protected override void Awake()
        {
            base.Awake();

            // An empty path loads every RiderController in all Resources folders; a skier is
            // picked from this pool.
            allRidersPrefabs = new List<RiderController>(Resources.LoadAll<RiderController>(string.Empty));
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            EventManager.StartListening(GameEvent.SimulationModeExiting, onSimExit);
            EventManager.StartListening(GameEvent.SimulationModeEntering, onSimEnter);
            EventManager.StartListening(GameEvent.MainMenuEntering, onSimEnter);
            EventManager.StartListening(GameEvent.MainMenuExiting, onSimExit);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Done before unsubscribing so riders do not outlive a disabled spawner.
            onSimExit();
            EventManager.StopListening(GameEvent.SimulationModeExiting, onSimExit);
            EventManager.StopListening(GameEvent.SimulationModeEntering, onSimEnter);
            EventManager.StopListening(GameEvent.MainMenuEntering, onSimEnter);
            EventManager.StopListening(GameEvent.MainMenuExiting, onSimExit);
        }

        private void onSimEnter()
        {
            simulating = true;
            // Stops any running loop first, so a second enter event does not start a second
            // spawner.
            StopAllCoroutines();
            StartCoroutine(skierSpawner());
        }

        private void onSimExit()
        {
            simulating = false;
            despawnRiders();
        }

        private IEnumerator skierSpawner()
        {
            float time = 0f;
            while (simulating)
            {
                // Leftover time carries over: with timeBetweenSpawn 2 and time 2.1, a spawn leaves
                // 0.1. At the cap, time keeps growing, so a skier spawns on the first frame a slot
                // frees. With timeBetweenSpawn 0, a skier spawns every frame until the cap is
                // reached.
                if (time > timeBetweenSpawn && spawnSkier())
                {
                    time = time - timeBetweenSpawn;
                }

                time += Time.deltaTime;

                yield return null;
            }
        }

        private bool spawnSkier()
        {

            if (currentSkierCount >= maxSkierCount)
            {
                return false;
            }

                //Determine which skier to spawn
            if (allRidersPrefabs.Count > 0)
            {
                RiderController rc = Instantiate<RiderController>(allRidersPrefabs[Random.Range(0, allRidersPrefabs.Count)], MapEditor.instance.mapParent, false);
                rc.transform.position = position + (Vector3)spawnOffset;
                rc.SimulationRiderBegin();
                // A mirrored spawner (negative world X scale) sends its riders backward.
                if (transform.lossyScale.x < 0f)
                {
                    rc.SetDirection(RiderController.FacingDirection.Backward);
                }
                rc.ApplyLifeTime(skierLifeTime, this);
                InputManager.Subscribe(rc.InputEvents, ActionPriority.Medium);

                currentRiders.Add(rc);
                currentSkierCount += 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ends one rider early and keeps the list and the count in step.
        /// </summary>
        public void RemoveSkier(RiderController rc)
        {
            rc.SimulationRiderEnd();
            Destroy(rc.gameObject);
            currentRiders.Remove(rc);
            currentSkierCount -= 1;
        }

        private void despawnRiders()
        {
            foreach (var rc in currentRiders)
            {
                InputManager.UnSubscribe(rc.InputEvents, ActionPriority.Medium);
                Destroy(rc.gameObject);
            }

            currentRiders.Clear();

            currentSkierCount = 0;
        }
    }
} //namespace
