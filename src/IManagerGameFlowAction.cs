/*
 * Defines the shared shape of one game-flow step. Each step reports a status text, a progress text
 * and its kind. update is called repeatedly to move the step forward, and the step sets
 * mHasFinished once its work is done. onFinish then runs the follow-up, which in the download step
 * queues the login step, so steps chain one after another.
 */
using UnityEngine;

public abstract class IManagerGameFlowAction
{
    /// <summary>
    /// Lists every kind of step, and each subclass returns one of these through Type.
    /// </summary>
    public enum eActionType
    {
        E_DOWNLOAD_ASSET_BUNDLES,
        E_LOGIN,
        E_PING,
        E_UNIVERSE,
        E_CHANGE_LANGUAGE,
        E_LOCATION,
        E_AVATAR_CHANGE_NAME,
        E_AVATAR_SET,
        E_AVATAR_SET_HOUSE,
        E_AVATAR_BUY_SPELL,
        E_AVATAR_REMOVE_LAST_SPELL,
        E_AVATAR_LEVEL_UP,
        E_CREATURE_FAVORITE,
        E_CREATURE_ADD_RUNE,
        E_CREATURE_REMOVE_RUNE,
        E_CREATURE_RANK_UP,
        E_CREATURE_EVOLVE,
        E_CREATURE_SKILL_UP,
        E_CREATURE_POTION_CONSUME,
        E_CURRENCY_REFILL_HC,
        E_CURRENCY_REFILL_SC,
        E_RUNE_POWER_UP,
        E_RUNE_DESTROY,
        E_RUNE_SELL,
        E_PLAY_LEVEL,
        E_CHEAT_RESET,
        E_CHEAT_CURRENCY,
        E_CHEAT_ADD_CREATURES,
        E_CHEAT_ADD_RUNES,
        E_CHEAT_ADD_ITEMS,
        E_CHEAT_DUNGEONS,
        E_CHEAT_PURCHASE,
        E_LOTTERY_START,
        E_LOTTERY_END,
        E_DUNGEON_START,
        E_DUNGEON_END,
        E_DUNGEON_INSTANT,
        E_DUNGEON_SPECIAL_START,
        E_DUNGEON_SPECIAL_END,
        E_GATCHA_STONE,
        E_GATCHA_CHEST,
        E_TUTORIAL_MODULE,
        E_TRANSACTION,
        E_VALUES_GET_TRACKING,
        E_VALUES_SET_TRACKING,
        E_SHOP_PURCHASE,
        E_ACHIEVEMENT_GRANT,
        E_DAILY_GRANT,
        E_DAILY_RELOAD,
        E_INBOX_GET_ALL,
        E_INBOX_COLLECT,
        E_PVP_INFO,
        E_PVP_DEFENDERS,
        E_PVP_BATTLE_START,
        E_PVP_BATTLE_END,
        E_PVP_MATCHMAKING_NEW_CANDIDATES,
        E_PVP_MATCHMAKING_GET_NEXT_IDLE
    }

    /// <summary>
    /// Starts false, only subclasses set it, and Finished exposes it read-only.
    /// </summary>
    protected bool mHasFinished;

    public bool Finished
    {
        get { return mHasFinished; }
    }

    public abstract string Status { get; }
    public abstract string Progress { get; }
    public abstract eActionType Type { get; }
    /// <summary>
    /// Defaults to false; a subclass has to override it to report true.
    /// </summary>
    public virtual bool IsActionGame { get { return false; } }

    /// <summary>
    /// In the shown subclasses, update polls outside state and sets mHasFinished once that state is
    /// ready.
    /// </summary>
    public abstract void update();
    public abstract void onFinish();
}
