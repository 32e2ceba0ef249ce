// Parts of the list face icon by MenuFaceIcon.SetActive index: the grey mask and the "x" banner.
public enum FACE_ICON_SPRITE
{
	MASK = 5,
	BANNER_PEKE = 7,
}
