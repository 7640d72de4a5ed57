/*
 * Declares enums shared by the game: difficulty, search direction, game state, cage type, booster
 * type and breaker effect. Unassigned fields take the first member; in BREAKER_EFFECT that is
 * NORMAL, not NONE.
 */
using UnityEngine;
public enum DIFFICULTY
{
    EASY,
    MEDIUM,
    HARD
}
public enum FIND_DIRECTION
{
	NONE,
    ROW,
    COLUMN
}
public enum GAME_STATE
{
    PREPARING_LEVEL,
    WAITING_USER_SWAP,
    PRE_WIN_AUTO_PLAYING,
    OPENING_POPUP,
    NO_MATCHES_REGENERATING,
    DESTROYING_ITEMS
}
public enum CAGE_TYPE
{
    NONE,
    CAGE_1
}
public enum BOOSTER_TYPE
{
    NONE,
    SINGLE_BREAKER,
    COLUMN_BREAKER,
    ROW_BREAKER,
    RAINBOW_BREAKER,
    OVEN_BREAKER,
    BEGIN_FIVE_MOVES,
    BEGIN_RAINBOW_BREAKER,
    BEGIN_BOMB_BREAKER
}
public enum BREAKER_EFFECT
{
    NORMAL,
    BIG_ROW_BREAKER,
    BIG_COLUMN_BREAKER,
    CROSS,
    CROSS_X_BREAKER,
    BOMB_X_BREAKER,
    NONE
}
