using UnityEngine;

public class UserInfoItemScore : MonoBehaviour {
	
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UISprite icon;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="gradeLevel">グレード</param>
	public void Setup(string title,  int gradeLevel) {
		this.title.text = title;
		// Same "grade_NN" naming as the season popup, e.g. level 3 gives "grade_03".
		icon.spriteName = string.Format("grade_{0:D2}", gradeLevel);
	}
}
