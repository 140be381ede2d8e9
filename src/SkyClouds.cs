/*
 * Scene-wide singleton that drifts cloud prefabs from startLine along X. A coroutine, started only
 * when settings is set, moves every cloud each frame and removes those past startLine.x plus
 * xWidth. It spawns a new cloud every spawnRate seconds, up to maxCloudCount. An optional prewarm
 * first runs the same steps in a loop to fill the sky at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class SkyClouds : SingletonB<SkyClouds>
{
    public Vector3 startLine;

    public int maxCloudCount;

    public bool preSpawn = false;
    public float preSpawnTime;

    [HideInInspector]
    public CloudSettings settings;

    private List<Cloud> mSpawnedClouds = new List<Cloud>();

    void Awake()
    {
        startClouds();
    }

    private void startClouds()
    {
        if (settings == null)
        {
            return;
        }

        StartCoroutine(generateClouds());
    }

    private void stopClouds()
    {
        StopAllCoroutines();
        unspawnAllClouds();
    }

    private IEnumerator generateClouds()
    {
        float elapsedTime = 0;
        if (preSpawn) prewarm();
        while (true)
        {
            elapsedTime += Time.deltaTime;

            updateClouds();

            if (elapsedTime > settings.spawnRate && spawnCloud())
            {
                elapsedTime -= settings.spawnRate;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private void prewarm()
    {
        float eTime = 0;
        float sTime = 0;
        // Runs preSpawnTime / 0.01 steps within one frame, e.g. 500 for a preSpawnTime of 5; each
        // step moves clouds by their whole velocity, as a frame does.
        while (preSpawnTime > eTime)
        {
            eTime += 0.01f;
            sTime += 0.01f;
            updateClouds();

            if (sTime > settings.spawnRate && spawnCloud())
            {
                sTime -= settings.spawnRate;
            }
        }
    }

    private void updateClouds()
    {
        List<Cloud> killList = new List<Cloud>();
        // Clouds to remove are collected and removed after the loop, since the list cannot change
        // while it is being enumerated; a cloud past the limit still moves once more first.
        foreach (var cloud in mSpawnedClouds)
        {
            if (cloud.transform.position.x > startLine.x + settings.xWidth)
            {
                killList.Add(cloud);
            }
            cloud.transform.position += cloud.velocity;
        }

        unspawnClouds(killList);
    }

    private bool spawnCloud()
    {
        if (mSpawnedClouds.Count >= maxCloudCount)
        {
            return false;
        }

        var rindex = Random.Range(0, settings.cloudPrefabs.Count);
        var cloud = Instantiate(settings.cloudPrefabs[rindex].gameObject, transform, false).GetComponent<Cloud>();
        // Velocity is added per update, not per second; with speed 2 and speedVariance 0.5, each
        // cloud gets an X speed between 1.5 and 2.5.
        cloud.velocity = new Vector3(settings.speed + Random.Range(-1f, 1f) * settings.speedVariance, 0, 0);
        Vector3 cloudPos = startLine;
        cloudPos.z += Random.Range(0f, 1f) * settings.zDepth;
        cloudPos.y += Random.Range(0f, 1f) * settings.yHeight;
        cloud.transform.position = cloudPos;
        mSpawnedClouds.Add(cloud);

        return true;
    }

    private void unspawnCloud(Cloud cloud)
    {
        mSpawnedClouds.Remove(cloud);
        Destroy(cloud.gameObject);
    }

    private void unspawnClouds(List<Cloud> clouds)
    {
        foreach (var c in clouds)
        {
            mSpawnedClouds.Remove(c);
            Destroy(c.gameObject);
        }
    }

    private void unspawnAllClouds()
    {
        foreach (var c in mSpawnedClouds)
        {
            Destroy(c.gameObject);
        }

        mSpawnedClouds.Clear();
    }
}
