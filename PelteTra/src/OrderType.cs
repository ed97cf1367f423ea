/*
 * Book side, Bid or Ask, used by BidAsk; distinct from MyOrder.OrderType.
 */
namespace PelteTra
{
  public enum OrderType {  Bid, Ask };
}
