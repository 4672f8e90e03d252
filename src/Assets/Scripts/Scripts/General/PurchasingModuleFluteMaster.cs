/// <summary>
/// Purchasing module that supplies localized texts for the base class's store messages: contacting
/// the store, billing failure, duplicate transaction, billing unavailable and failed restore.
/// </summary>
public class PurchasingModuleFluteMaster : PurchasingModule 
{
	protected override string ContactingStoreText
	{
		get
		{
			return Language.Get("billing-contacting");
		}
	}

	protected override string BillingFailedText
	{
		get
		{
			return Language.Get("billing-failed");
		}
	}

	protected override string DuplicateTransactionText
	{
		get
		{
			return Language.Get("duplicate-transaction");
		}
	}

	protected override string BillingUnavailableText
	{
		get
		{
			return Language.Get("billing-unavailable");
		}
	}

	protected override string RestorePurchasesFailedText
	{
		get
		{
			return Language.Get("billing-restore-failed");
		}
	}
}
