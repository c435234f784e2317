/*
 * Runs one arena battle. The player's first entry into the trigger closes the gates through
 * ARENA_BEGIN and starts a coroutine that spawns enemy groups in order, cycling through child
 * spawners while capping the number of live enemies. Once every group is spent and no enemies
 * remain, a slow-motion win sequence broadcasts ARENA_WON. In the last arena it also unlocks the
 * next level and shows the result screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

[Serializable]
public class EnemyGroupData
{
    public List<WaveData> m_EnemyRDataList;
}

[Serializable]
public class WaveData
{
	public RData m_EnemyRData;
	public int m_SpawnCount;
}

public class ArenaScript : MonoBehaviour
{  
    public List<EnemyGroupData> m_EnemyGroups;

    public float m_SpawnCD = 0.5f;
    public int m_MinEnemyCount = 0;
    public int m_MaxEnemyCount = 0;
    public bool m_IsLastArena = false;

    /// <summary>
    /// Filled in Start from the direct children that carry an EnemySpawner. SpawnEnemies indexes
    /// it, so at least one such child must exist.
    /// </summary>
    private List<EnemySpawner> mSpawnerList;
    private int mCurrentSpawnerIdx = 0;

    void Start()
    {
        mSpawnerList = new List<EnemySpawner>();
        foreach (Transform tChild in transform)
        {
            EnemySpawner tSpawner = tChild.gameObject.GetComponent<EnemySpawner>();
            if (tSpawner != null)
            {
                mSpawnerList.Add(tSpawner);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (PlayerProfileManager.Instance.m_CurrentMapId == 1)
            {
                Messenger.Broadcast(EventConstants.TUTO_BASIC_ATTACK);
            }

            Messenger.Broadcast(EventConstants.ARENA_BEGIN);
            StartCoroutine(SpawnEnemies());
            MonoSingleton<CustomAudioManager>.Instance.PlaySFX("arena start");

            // The trigger collider is removed on the player's first contact, so the battle can
            // begin only once.
            Destroy(gameObject.GetComponent<BoxCollider>());
        }
    }

    /// <summary>
    /// Picks uniformly among the entries, whatever their spawn counts. A group with counts 5 and 1
    /// still yields each type about half the time.
    /// </summary>
    RData PickRandomEnemy(List<WaveData> aWaveDataList)
    {
        return aWaveDataList[UnityEngine.Random.Range(0, aWaveDataList.Count)].m_EnemyRData;
    }

    IEnumerator SpawnEnemies()
    {
        int currentEnemyCount;

        // Groups are removed from the front as they are taken, so the inspector list is empty
        // after the battle. A group whose counts sum to 0 is skipped without spawning anything.
        while (m_EnemyGroups.Count > 0)
        {
            currentEnemyCount = 0;
            m_EnemyGroups[0].m_EnemyRDataList.ForEach(x => currentEnemyCount += x.m_SpawnCount);

            List<WaveData> currentEnemyRDataList = m_EnemyGroups[0].m_EnemyRDataList;
            m_EnemyGroups.RemoveAt(0);

            while (currentEnemyCount != 0)
            {
                // While the live enemy count is at or above m_MaxEnemyCount, this pass spawns
                // nothing and just waits another m_SpawnCD before checking again.
                if (EnemyManager.EnemyCount() < m_MaxEnemyCount)
                {
                    RData enemyToSpawn = PickRandomEnemy(currentEnemyRDataList);
                    mSpawnerList[mCurrentSpawnerIdx].SpawnEnemy(enemyToSpawn);
                    mCurrentSpawnerIdx++;
                    // Round-robin through the spawners: with 3 spawners the index runs 0, 1, 2, 0,
                    // and so on.
                    mCurrentSpawnerIdx = mCurrentSpawnerIdx >= mSpawnerList.Count ? 0 : mCurrentSpawnerIdx;

                    // When the group's first entry has a count of -1, the counter is never
                    // decremented, so this group keeps spawning for as long as the coroutine runs.
                    if(currentEnemyRDataList[0].m_SpawnCount != -1)
                        currentEnemyCount--;
                }
                yield return new WaitForSeconds(m_SpawnCD);
            }
        }

        while (EnemyManager.EnemyCount() > 0)
        {
            yield return null;
        }

        yield return StartCoroutine(OnArenaBattleWon());

        if (m_IsLastArena)
        {
            MonoSingleton<CustomAudioManager>.Instance.PlaySFX("level_arena_lastComplete");
            float timeDone = 0;
            // Waits 1 second of unscaled time before unlocking the next level and showing the
            // results.
            while (timeDone < 1.0f)
            {
                timeDone += Time.unscaledDeltaTime;
                yield return null;
            }
            UnlockNextLevel();
            ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.RESULT_SCREEN.ToRData());
            Messenger.Broadcast(EventConstants.ARENA_LEVEL_COMPLETE);
        }
    }

    void UnlockNextLevel()
    {
        var currentElem = PlayerProfileManager.Instance.m_CurrentMapElement;
        var mapId = PlayerProfileManager.Instance.m_CurrentMapId;
        PlayerProfileManager.Instance.UnlockLevel(currentElem, mapId);
    }

    IEnumerator OnArenaBattleWon()
    {
        (Camera.main.GetComponent<GameCamera>()).GotoCloseUpView(0.5f);
        MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(0.1f, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);

        float manualWaitTime = 0;
        // Counts unscaled time, so the pause lasts 1.5 real seconds even though the time scale is
        // 0.1.
        while (manualWaitTime < 1.5f)
        {
            manualWaitTime += Time.unscaledDeltaTime;
            yield return null;
        }

        MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
        (Camera.main.GetComponent<GameCamera>()).GotoGameplayView(1.5f);

        MonoSingleton<CustomAudioManager>.Instance.PlaySFX("arena complete");
        Messenger.Broadcast(EventConstants.ARENA_WON);
    }
}
