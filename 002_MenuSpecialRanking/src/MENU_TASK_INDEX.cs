// Screen ids (SUB_MENU values) of the diver list screen.
public enum MENU_TASK_INDEX
{
	MTI_DIVER_LIST = (int)SUB_MENU.PARTY_SELECT,
	MTI_DIVER_VIEW = (int)SUB_MENU.DIVERSVIEW_VIEW,
}
