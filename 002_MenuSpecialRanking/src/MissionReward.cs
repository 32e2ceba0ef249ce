/*
 * Describes one mission reward. isDiver is true only when category is card, so none, godness and
 * every other category count as non-diver rewards.
 */
using System;

[Serializable]
public class MissionReward
{
    public enum CATEGORY
    {
        none = 0,
        gem,
        coin,
        gachapoint,
        card,
        item,
        godness = 99,
    }

    public CATEGORY category;
    public int itemIcon;
    public int itemId;
    public int itemLevel;
    public int itemAmount;

    public bool isDiver
    {
        get
        {
            return category == CATEGORY.card;
        }
    }
}
