using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Runs the story and tutorial events. An event is defined in the event XML files as
// <event name="dive" id="3" [p1=".."] [p2=".."] [scene="MpEvent"] [next="MpStage"]>
// holding the <message><text> lines it shows, one per touch (a message with
// tap="1" lets the tutorial buttons be used meanwhile). Event files: event_message (Load) and the
// files a special stage names (LoadXML). An event that no file defines does not start.
// An event with a scene plays there: starting it elsewhere requests it and changes scene. In the
// event scene the requests play in order, then the scene changes to the last event's next scene
// (the menu by default). Events started during a stage are game events, which End closes.
// The lines show on the label message/txt; a tap on message goes on.
public class EventManager : SingletonMonoBehaviour<EventManager>
{
	// Whether the buttons a tutorial points at may be tapped while the event runs.
	public bool canTapTutorialButtons;
	// Event started when the running one finishes (the clear scene after a replayed dive).
	public string reserveClearTrigger = string.Empty;
	// Event the home screen sent the event scene to play.
	public string reserveEventTrigger = string.Empty;

	private List<XmlElement> events = new List<XmlElement>();
	private HashSet<string> loadedFiles = new HashSet<string>();
	private List<KeyValuePair<XmlElement, int>> requests = new List<KeyValuePair<XmlElement, int>>();

	private XmlElement current;
	private XmlNodeList messages;
	private int step;
	private bool gameEvent;
	private string nextScene = Scene.MENU;

	void Awake()
	{
		// One instance lives across scenes; a copy from a reloaded scene removes itself.
		if (this != Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		// The message window; a tap on it goes on like a tap the screens report.
		transform.Find("message").GetComponent<ButtonObject>().callBack = (idx, param) => Touch();
		MenuUtil.Active(gameObject, "message", false);
	}

	void Update()
	{
		if (current != null || Application.loadedLevelName != Scene.EVENT) {
			return;
		}
		if (requests.Count > 0) {
			KeyValuePair<XmlElement, int> request = requests[0];
			requests.RemoveAt(0);
			begin(request.Key, request.Value);
		} else if (SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene(nextScene)) {
			nextScene = Scene.MENU;
		}
	}

	// Reads the events of event_message; a reload drops those of stage files.
	public void Load()
	{
		events.Clear();
		loadedFiles.Clear();
		addEvents(GameResourceManager.Instance.LoadXML("event_message", "xml"));
	}

	// path: the folder of the stage file (map_sp, map_substory); name: the event file it names.
	public void LoadXML(string path, string name)
	{
		if (loadedFiles.Add(path + "/" + name)) {
			addEvents(GameResourceManager.Instance.LoadXML(name, path));
		}
	}

	// Whether the event is defined; with exec it also starts.
	public bool Start(string name, int id, int p1, int p2, bool exec)
	{
		XmlElement ev = find(name, id.ToString(), p1, p2);
		if (ev != null && exec) {
			begin(ev, p1);
		}
		return ev != null;
	}

	public bool Start(string name, int id)
	{
		return Start(name, id, 0, 0, true);
	}

	// An interrupted event saved by its id (SaveData.resumeEvent) in a category such as "dive".
	public bool Start(string resumeEvent, string category, bool exec)
	{
		XmlElement ev = find(category, resumeEvent, 0, 0);
		if (ev != null && exec) {
			begin(ev, 0);
		}
		return ev != null;
	}

	public bool IsActive()
	{
		return current != null;
	}

	public bool IsGameEvent()
	{
		return current != null && gameEvent;
	}

	public object GetCurrentEventData()
	{
		return current;
	}

	// A tap the screens report: shows the next line, or finishes the event after its last.
	public void Touch(int idx = 0)
	{
		if (current == null) {
			return;
		}
		if (++step < messages.Count) {
			show();
		} else {
			finish();
		}
	}

	// The stage reports the end of a step of play (0) or a completed chain (1).
	public void End(int result)
	{
		if (IsGameEvent()) {
			finish();
		}
	}

	public void Request(string name, int id, int p = 0)
	{
		XmlElement ev = find(name, id.ToString(), p, 0);
		if (ev != null) {
			requests.Add(new KeyValuePair<XmlElement, int>(ev, p));
		}
	}

	public void RequestReject()
	{
		requests.Clear();
	}

	// Starts the pending request of this name here; false when there is none.
	public bool RequestUpdate(string name)
	{
		int index = requests.FindIndex(r => r.Key.GetAttribute("name") == name);
		if (index < 0) {
			return false;
		}
		KeyValuePair<XmlElement, int> request = requests[index];
		requests.RemoveAt(index);
		begin(request.Key, request.Value);
		return true;
	}

	public void Reset()
	{
		close();
	}

	public void ResetGameEvent()
	{
		if (IsGameEvent()) {
			close();
		}
	}

	private void addEvents(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		foreach (XmlElement ev in doc.GetElementsByTagName("event")) {
			events.Add(ev);
		}
	}

	private XmlElement find(string name, string id, int p1, int p2)
	{
		return events.Find(ev => ev.GetAttribute("name") == name && ev.GetAttribute("id") == id
			&& (!ev.HasAttribute("p1") || ev.GetAttribute("p1") == p1.ToString())
			&& (!ev.HasAttribute("p2") || ev.GetAttribute("p2") == p2.ToString()));
	}

	private void begin(XmlElement ev, int p)
	{
		string scene = ev.GetAttribute("scene");
		if (scene != string.Empty && scene != Application.loadedLevelName) {
			requests.Add(new KeyValuePair<XmlElement, int>(ev, p));
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene(scene);
			return;
		}
		current = ev;
		messages = ev.GetElementsByTagName("message");
		step = 0;
		gameEvent = Application.loadedLevelName == Scene.STAGE;
		if (ev.HasAttribute("next")) {
			nextScene = ev.GetAttribute("next");
		}
		MenuUtil.Active(gameObject, "message", true);
		if (messages.Count > 0) {
			show();
		} else {
			finish();
		}
	}

	private void show()
	{
		XmlElement message = (XmlElement)messages[step];
		canTapTutorialButtons = message.GetAttribute("tap") == "1";
		MenuUtil.LabelText(gameObject, "message/txt", message["text"] != null ? message["text"].InnerText : string.Empty);
	}

	private void finish()
	{
		XmlElement ev = current;
		close();
		if (reserveClearTrigger != string.Empty) {
			string trigger = reserveClearTrigger;
			reserveClearTrigger = string.Empty;
			int id;
			if (int.TryParse(ev.GetAttribute("id"), out id)) {
				Start(trigger, id);
			}
		}
	}

	private void close()
	{
		current = null;
		messages = null;
		canTapTutorialButtons = false;
		MenuUtil.Active(gameObject, "message", false);
	}
}
