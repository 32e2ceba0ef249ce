/*
 * A contract with one method that takes two counts and a callback run per BlockObject.
 */
using System;

public interface ITurnQuick {
	void TurnQuick(int count, int turn, Action<BlockObject> showEffect);
}
