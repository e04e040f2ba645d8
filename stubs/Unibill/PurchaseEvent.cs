// Stand-in for Unibill.PurchaseEvent (Unibill billing): a completed purchase, which this stand-in never raises.
namespace Unibill
{
	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }

		public string Receipt { get; private set; }
	}
}
