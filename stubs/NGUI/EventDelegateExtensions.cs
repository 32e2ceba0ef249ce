// Stand-in for the absent helper library's extension on NGUI's callback lists: list.Set(callback) is EventDelegate.Set(list, callback).
using System.Collections.Generic;

public static class EventDelegateExtensions
{
	public static EventDelegate Set (this List<EventDelegate> list, EventDelegate.Callback callback) { return EventDelegate.Set(list, callback); }
}
