/// <summary>
/// Abstract equipable store item that adds an object name string.
/// </summary>
public abstract class Store3DItem : EquipableItem
{
	public string objectName;
}
