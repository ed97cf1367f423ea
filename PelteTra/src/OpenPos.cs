/*
 * Describes an open position in one security: long or short type, amount and amountPlanned,
 * averagePrice and price, profit, couponValue, goBuy and goSell, and stepPrice.
 */
namespace PelteTra
{
  public struct OpenPos
  {
    public enum OpenType {
			ST_OPEN_TYPE_LONG  = 1,
			ST_OPEN_TYPE_SHORT = 2,
    }
    public string portfolio { get; set; }
    public double amount { get; set; }
    public double amountPlanned { get; set; }
    public double averagePrice { get; set; }
    public double price { get; set; }
    public string exchange { get; set; }
    public string security { get; set; }
    public OpenType type { get; set; }

    public double couponValue { get; set; }

    public double profit { get; set; }

    public double goBuy { get; set; }

    public double goSell { get; set; }

    public double stepPrice { get; set; }
	}
}
