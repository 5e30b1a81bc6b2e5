/// <summary>
/// The sprite button of the monster show and the drop-down menu: a Button that also raises
/// OnClick with itself.
/// </summary>
public class KitsuneButton : Button
{
    public delegate void OnClickDelegate(KitsuneButton button);
    public event OnClickDelegate OnClick;

    protected override void Click()
    {
        base.Click();
        if (OnClick != null)
        {
            OnClick(this);
        }
    }
}
