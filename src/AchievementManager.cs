/*
 * Keeps one count per AchievementKeys key. GetData returns this game's temporary value when there
 * is one, otherwise the saved PlayerPrefs int, 0 when missing. Every write calls
 * CheckAchievements. For that key, it unlocks in InventoryManager, and announces in UIManager,
 * each achievement whose ball is still locked and whose objective has been reached.
 * InventoryManager.instance and UIManager.instance must exist before the first write.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts what the player does under AchievementKeys and unlocks each achievement's ball once its
/// objective is reached.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    public static AchievementManager instance = null;

    [Serializable]
    public class EditorReferences
    {
        public Achievement[] achievements = default;
    }

    [SerializeField] public EditorReferences references = new EditorReferences();

    /// <summary>
    /// Values for this game only, never saved.
    /// </summary>
    private Dictionary<AchievementKeys, int> temporaryData = new Dictionary<AchievementKeys, int>();

    private void Awake()
    {
        instance = this;
    }

    public int GetData(AchievementKeys key)
    {
        int value;
        // Once a key has a temporary value, it hides the saved one, and IncrementPersistentData
        // builds on it too. For example, with 4 saved and 1 temporary, adding 1 saves 2.
        if (temporaryData.TryGetValue(key, out value))
            return value;
        return PlayerPrefs.GetInt(key.ToString(), 0);
    }

    public void SetPersistentData(AchievementKeys key, int value)
    {
        PlayerPrefs.SetInt(key.ToString(), value);
        CheckAchievements(key);
    }

    public void IncrementPersistentData(AchievementKeys key, int amount)
    {
        SetPersistentData(key, GetData(key) + amount);
    }

    public void SetTemporaryData(AchievementKeys key, int value)
    {
        temporaryData[key] = value;
        CheckAchievements(key);
    }

    public Achievement GetAchievementForSkin(string id)
    {
        foreach (Achievement achievement in references.achievements)
        {
            if (achievement.skinId == id)
                return achievement;
        }
        // Null when no achievement unlocks that ball.
        return null;
    }

    private void CheckAchievements(AchievementKeys key)
    {
        foreach (Achievement achievement in references.achievements)
        {
            // Checking the lock first makes each unlock happen once, even as the count keeps
            // rising.
            if (achievement.key == key && !InventoryManager.instance.IsSkinUnlocked(achievement.skinId)
                && GetData(key) >= achievement.Objective)
            {
                InventoryManager.instance.UnlockSkin(achievement.skinId);
                UIManager.instance.UnlockSkin(achievement.skinId);
            }
        }
    }
}
