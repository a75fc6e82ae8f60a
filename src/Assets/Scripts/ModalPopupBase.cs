/// <summary>
/// Base for popups whose IsModal property is overridden to return true.
/// </summary>
public class ModalPopupBase : WidgetBase
{
	public override bool IsModal
	{
		get
		{
			return true;
		}
	}
}
