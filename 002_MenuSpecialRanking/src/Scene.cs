/// <summary>
/// Scene names the game switches between.
/// </summary>
public class Scene
{
	public const string TITLE	= "MpTitle";
	public const string MENU	= "MpMenu";
	public const string EVENT	= "MpEvent";
	public const string STAGE	= "MpStage";
	public const string RESULT	= "MpResult";
}
