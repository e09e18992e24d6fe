/*
 * Defines a wave asset: an ordered list of entries that ArenaManager plays one after another per
 * spawn point.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "WaveData", menuName = "Arena/Wave Data")]
public class WaveData : ScriptableObject
{
    [Tooltip("Общий таймер волны (в секундах)")]
    public List<WaveEntry> entries = new List<WaveEntry>();
}

[System.Serializable]
public class WaveEntry
{
    /// <summary>
    /// For the first entry the delay is counted from the start of the arena.
    /// </summary>
    [Tooltip("Задержка от предыдущей записи")]
    public float delay;

    /// <summary>
    /// An empty array spawns nothing for this entry, though the spawn cue still plays.
    /// </summary>
    [Tooltip("Префаб врага (из списка выбирается случайно, если несколько)")]
    public GameObject[] enemyPrefabs;

    [Tooltip("Количество призываемых врагов")]
    public int count = 1;

    [Tooltip("Интервал между появлением каждого врага")]
    public float spawnInterval = 0.5f;
}
