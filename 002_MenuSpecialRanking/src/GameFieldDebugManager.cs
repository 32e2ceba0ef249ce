/*
 * Declares a game field manager subclass with no members of its own.
 */
using UnityEngine;
using Gallerex.Sdk.Menu;

public class GameFieldDebugManager : GameFieldManager<GameFieldDebugManager> {
}
