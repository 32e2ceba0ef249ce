// The toggle on gacha items; it is the composite toggle under a shorter name.
public class CompositeToggle : UICompositeToggle
{
}
