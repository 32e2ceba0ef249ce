/*
 * Builds typed products and groups from Json.Deserialize dictionaries;
 * GallerexBridge.getProductDetail then links each product to its group by GroupID.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gallerex.GALLANO
{
	public class Product
	{
		public long Serial;
		public string ProductID;
		public string Name;
		public long Price;
		public long Amount;
		public long Free;
		public long GroupID;
		public ProductGroup Group;

		internal Product(IDictionary data)
		{
			// Each field needs a JSON integer, which Json yields as long. A missing field or a
			// non-integer value makes the cast throw.
			Serial = (long)data["id"];
			ProductID = (string)data["product_id"];
			Name = (string)data["name"];
			Price = (long)data["price"];
			Amount = (long)data["amount"];
			Free = (long)data["free"];
			GroupID = (long)data["group_id"];
		}
	}

	public class ProductGroup
	{
		public long GroupID;
		public GROUP_TYPE TypeCode;
		public long PaymentCount;
		public DateTime StartTime;
		public DateTime EndTime;
		public List<Product> Products = new List<Product>();

		internal ProductGroup(IDictionary data)
		{
			GroupID = (long)data["group_id"];
			// A type_code with no named GROUP_TYPE is kept as its raw number.
			TypeCode = (GROUP_TYPE)(long)data["type_code"];
			PaymentCount = (long)data["payment_count"];
			// The times arrive as Unix milliseconds and are stored in the device's local time.
			StartTime = DateTimeOffset.FromUnixTimeMilliseconds((long)data["start_time"]).LocalDateTime;
			EndTime = DateTimeOffset.FromUnixTimeMilliseconds((long)data["end_time"]).LocalDateTime;
		}
	}
}
