namespace Gallerex.GALLANO
{
	public class Bank
	{
		private Bank()
		{
		}

		// Finishes a purchase the store paid for but the server has not confirmed; anything else cannot be resumed.
		public static void ContinuePurchase()
		{
			if (DataStore.ReadStatus() == TransactionStatus.PURCHASING && !string.IsNullOrEmpty(DataStore.ReadPurchase())) {
				GallerexBridge.Instance.ConfirmPurchase();
				return;
			}
			DataStore.WriteStatus(TransactionStatus.NONE);
			GallerexEventManager.purchaseErrorEvent?.Invoke(ErrorCode.PURCHASE_NOT_RESTART_DATA);
		}

		public static long ReadMonthlyPurchase()
		{
			return DataStore.readMonthlyPurchase();
		}
	}
}
