/*
 * Builds three orders and two trades in memory, sorts them and prints them, then formats a large
 * number with a security's number format. Orders use their default ordering, and each line tells
 * whether the order's state counts as active. Trades use the time comparer instead.
 */
using System;
using System.Collections.Generic;
using PelteTra;

namespace PelteTraExample
{
  /// <summary>
  /// Makes a few orders and trades in code, prints them sorted, tells which orders are active and
  /// formats one price through a Security.
  /// </summary>
  class Program
  {
    static void Main()
    {
      DateTime t = new DateTime(2026, 12, 14, 10, 0, 0);
      List<MyOrder> orders = new List<MyOrder>
      {
        new MyOrder { id = 1, security = "SBER", price = 250.5, amount = 10, dateTime = t, state = MyOrder.OrderState.ST_ORDER_STATE_FILLED },
        new MyOrder { id = 2, security = "GAZP", price = 160.2, amount = 5, dateTime = t.AddMinutes(5), state = MyOrder.OrderState.ST_ORDER_STATE_OPEN },
        new MyOrder { id = 3, security = "LKOH", price = 7010, amount = 1, dateTime = t.AddMinutes(2), state = MyOrder.OrderState.ST_ORDER_STATE_PARTIAL },
      };
      // The default order sort puts the latest dateTime first, so the result is order 2 at 10:05,
      // then order 3 at 10:02, then order 1 at 10:00.
      orders.Sort();
      Console.WriteLine("Orders, newest first:");
      foreach (MyOrder o in orders)
        Console.WriteLine("  {0} #{1} {2} x {3} @ {4} {5} {6}", o.dateTime.ToString("HH:mm"), o.id, o.security, o.amount, o.price,
                          o.state, MyOrder.IsActive(o) ? "active" : "not active");

      List<MyTrade> trades = new List<MyTrade>
      {
        new MyTrade { tradeno = 12, security = "SBER", price = 250.5, amount = 10, datetime = t.AddSeconds(30) },
        new MyTrade { tradeno = 10, security = "LKOH", price = 7010, amount = 1, datetime = t.AddMinutes(3) },
      };
      // The time comparer sorts oldest first: trade 12 at 10:00:30 comes before trade 10 at
      // 10:03:00. The default trade sort would reverse them.
      trades.Sort(MyTrade.time_comparer);
      Console.WriteLine("Trades, oldest first:");
      foreach (MyTrade tr in trades)
        Console.WriteLine("  {0} trade {1} {2} x {3} @ {4}", tr.datetime.ToString("HH:mm:ss"), tr.tradeno, tr.security, tr.amount, tr.price);

      Security sec = new Security { code = "SBER", decimals = 2 };
      // Format takes its decimal count from decimals = 2, so "N" prints two places, with groups
      // split as the tests expect.
      Console.WriteLine("Price 1234567.891 as {0}: {1}", sec.code, 1234567.891.ToString("N", sec.Format));
    }
  }
}
