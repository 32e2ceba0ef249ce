using UnityEngine;

public class LoginSeasonChangePopup : MonoBehaviour {
	/// <summary>
	/// 前のシーズン名
	/// </summary>
	[SerializeField]
	private UILabel prevSeasonLabel;
	/// <summary>
	/// 前のシーズンエンブレム
	/// </summary>
	[SerializeField]
	private UISprite prevSeasonEmblem;
	/// <summary>
	/// 現在のシーズン名
	/// </summary>
	[SerializeField]
	private UILabel currentSeasonLabel;
	/// <summary>
	/// 現在のシーズン開始日
	/// </summary>
	[SerializeField]
	private UILabel currentSeasonStartDateLabal;
	/// <summary>
	/// 現在のシーズン終了日
	/// </summary>
	[SerializeField]
	private UILabel currentSeasonEndDateLabal;
	/// <summary>
	/// 現在のシーズン開始ランク
	/// </summary>
	[SerializeField]
	private UILabel currentSeasonGradeLabel;
	/// <summary>
	/// 現在のシーズンエンブレム
	/// </summary>
	[SerializeField]
	private UISprite currentSeasonEmblem;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init (string prevSeasonName, int prevSeasonGrade, string currentSeasonName, int currentSeasonGrade
		, System.DateTime currentSeasonStartDate, System.DateTime currentSeasonEndDate
		) {
		prevSeasonLabel.text = prevSeasonName;
		// The same grade-to-sprite rule as the current season, so both emblems come from one
		// sprite set.
		prevSeasonEmblem.spriteName = GetEmblemSpriteName(prevSeasonGrade);
		currentSeasonLabel.text = currentSeasonName;
		currentSeasonStartDateLabal.text = currentSeasonStartDate.ToString("yyyy/MM/dd");
		currentSeasonEndDateLabal.text = currentSeasonEndDate.ToString("yyyy/MM/dd");
		// The message text is expected to hold a {0} slot that receives the grade number.
		var message = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "season_change_popup_current_season_start_grade");
		currentSeasonGradeLabel.text = string.Format(message, currentSeasonGrade);
		currentSeasonEmblem.spriteName = GetEmblemSpriteName(currentSeasonGrade);
	}

	/// <summary>
	/// ランクからエンブレムのスプライト名を返す
	/// </summary>
	string GetEmblemSpriteName(int grade) {
		// Grades are zero-padded to two digits, e.g. grade 7 gives "grade_07"; 123 gives
		// "grade_123".
		var gradeString = string.Format("{0:D2}", grade);
		var spriteName = "grade_" + gradeString;
		return spriteName;
	}
}
