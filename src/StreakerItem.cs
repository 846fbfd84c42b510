/// <summary>
/// Store 3D item that reports the Streaker equip type.
/// </summary>
public class StreakerItem : Store3DItem
{
	public string streakerName;

	public override StoreManager.EquipType equipType()
	{
		return StoreManager.EquipType.Streaker;
	}
}
