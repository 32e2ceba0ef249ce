/*
 * Fills a panel with a trap's name, description and icon from the gem status table, then after a
 * mouse click counts frames down and reports completion through IsEnd.
 */
using UnityEngine;

public class BlockPanelObject : MonoBehaviour {
  int seq = 0;
  bool b_End = false;
  int waitCount = 30;

  void Awake() {
    seq = 0;
    // Overrides the initial 30, so after a click case 1 runs 16 frames before advancing.
    waitCount = 16;
  }

  public void SetBlockInfo(TrapUtil.TRAP_TYPE type)
  {
    // Unknown types leave labels and icon unchanged.
    if (!RootController.Instance.gemStatusData.GemDataSet.ContainsKey((int)type))
    {
      return;
    }
    GemStatusData.GemData data = RootController.Instance.gemStatusData.GemDataSet[(int)type];	  
    MenuUtil.LabelText(gameObject, "window_flame/label_root/label_01", data.name, false);
    MenuUtil.LabelText(gameObject, "window_flame/label_root/label_02", data.info, false);

	string path = "icon_ingame/" + data.icon_name;	
	MenuUtil.Texture(gameObject, "window_flame/icon", path);
  }

  void Start () {}	
  void Update() {
    if(Input.GetMouseButtonDown(0)){
      seq = 1;
    }
    updateBlockPanel();
  }

  void updateBlockPanel() {
    switch (seq) {
    case 0:
      break;
    case 1:
      if ((--waitCount) <= 0) {
        seq++;
      }
      break;
    case 2:
      b_End = true;
      break;
    }
  }
  
  public bool IsEnd() {
    return b_End;
  }
}
