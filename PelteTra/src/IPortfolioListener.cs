/*
 * Receives portfolio data through one setter for each kind: closed positions, open positions,
 * orders, trades and the portfolio totals.
 */
using System.Collections.Generic;

namespace PelteTra
{
  public interface IPortfolioListener
  {
    void SetClosePos(IEnumerable<ClosePos> closepos);
    void SetMyOrders(IEnumerable<MyOrder> myorders);
    void SetMyPortfolio(Portfolio portf);
    void SetMyTrades(IEnumerable<MyTrade> mytrade);
    void SetOpenPos(IEnumerable<OpenPos> openpos);
  }
}
