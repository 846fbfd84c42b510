// Stand-in for Prime31's AmazonItem (a sku and its price) and AmazonReceipt (a sku and its purchase token).
public class AmazonItem
{
	public string sku;
	public string price;

	public AmazonItem(string sku, string price)
	{
		this.sku = sku;
		this.price = price;
	}
}

public class AmazonReceipt
{
	public string sku;
	public string token;

	public AmazonReceipt(string sku, string token)
	{
		this.sku = sku;
		this.token = token;
	}
}
