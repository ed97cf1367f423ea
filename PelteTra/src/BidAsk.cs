/*
 * One order-book level: its Bid or Ask side, price and volume.
 */
namespace PelteTra
{
  public struct BidAsk
  {
    public OrderType type;
    public double price;
    public double volume;
  }
}
