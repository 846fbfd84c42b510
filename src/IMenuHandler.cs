/// <summary>
/// Interface for menus which should be aware of activation/deactivation.
/// Any object which wishes to be informed of such cases should implement
/// this interface and set MenuManager.Instance.currentMenu = itsInstance after its
/// been fully initialized.
/// </summary>
public interface IMenuHandler
{
	/// <summary>
	/// Called after this object has been added to the stack
	/// at the uppermost location.
	/// </summary>
	void Activate();

	/// <summary>
	/// Called after this object has become the inactive menu.
	/// </summary>
	void Deactivate();

	/// <summary>
	/// Read-only options that each implementation supplies alongside Activate and Deactivate.
	/// </summary>
	bool ShowBanners { get; }
	bool CanUseBackButton { get; }
	bool AddToMenuStack { get; }
}
