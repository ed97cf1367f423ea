/*
 * Pins down the value rules of the trading types. It checks which order states count as active,
 * the default and named sort orders of orders, trades and accounts, and which fields IsSimilar
 * compares. It also checks the number format a Security builds from its decimals.
 */
using System;
using System.Collections.Generic;
using PelteTra;
using Xunit;

namespace Tests
{
    public class PelteTraTests
    {
        /// <summary>
        /// A fixed base time keeps the ordering checks independent of the clock, because only the
        /// offsets added to it matter.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2026, 1, 5, 10, 0, 0);

        [Fact]
        public void OrderStatesSplitIntoActiveAndNotActive()
        {
            var active = new[] { MyOrder.OrderState.ST_ORDER_STATE_PENDING, MyOrder.OrderState.ST_ORDER_STATE_OPEN,
                                 MyOrder.OrderState.ST_ORDER_STATE_PARTIAL };
            var notActive = new[] { MyOrder.OrderState.ST_ORDER_STATE_EXPIRED, MyOrder.OrderState.ST_ORDER_STATE_CANCEL,
                                    MyOrder.OrderState.ST_ORDER_STATE_FILLED, MyOrder.OrderState.ST_ORDER_STATE_CONTRAGENT_CANCEL,
                                    MyOrder.OrderState.ST_ORDER_STATE_SYSTEM_REJECT, MyOrder.OrderState.ST_ORDER_STATE_SYSTEM_CANCEL };
            foreach (var s in active)
            {
                var order = new MyOrder { state = s };
                Assert.True(MyOrder.IsActive(order) && MyOrder.IsActive(s), s.ToString());
                Assert.False(MyOrder.IsNotActive(order) || MyOrder.IsNotActive(s), s.ToString());
            }
            foreach (var s in notActive)
            {
                var order = new MyOrder { state = s };
                Assert.False(MyOrder.IsActive(order) || MyOrder.IsActive(s), s.ToString());
                Assert.True(MyOrder.IsNotActive(order) && MyOrder.IsNotActive(s), s.ToString());
            }
            // A default order has state 0, which is in neither list, so IsActive and IsNotActive
            // are not complements: both are false for it.
            Assert.False(MyOrder.IsActive(new MyOrder()) || MyOrder.IsActive((MyOrder.OrderState)0));
            Assert.False(MyOrder.IsNotActive(new MyOrder()) || MyOrder.IsNotActive((MyOrder.OrderState)0));
        }

        [Fact]
        public void OrdersSortNewestFirstAndSimilarIgnoresIdStateAndPortfolio()
        {
            var orders = new List<MyOrder>
            {
                new MyOrder { id = 1, dateTime = T0 },
                new MyOrder { id = 2, dateTime = T0.AddMinutes(2) },
                new MyOrder { id = 3, dateTime = T0.AddMinutes(1) },
            };
            orders.Sort();
            // Newest first: id 2 at T0+2 min, then id 3 at T0+1 min, then id 1 at T0.
            Assert.Equal(new long[] { 2, 3, 1 }, orders.ConvertAll(o => o.id));

            var a = new MyOrder { id = 1, state = MyOrder.OrderState.ST_ORDER_STATE_OPEN, portfolio = "P1", security = "SBER",
                                  action = MyOrder.OrderAction.ST_ORDER_ACTION_BUY, type = MyOrder.OrderType.ST_ORDER_TYPE_LIMIT,
                                  amount = 10, price = 250.5 };
            // The later assertions hold only if this assignment copies the order. Otherwise
            // changing b.price would also change a, and IsSimilar would stay true.
            var b = a;
            b.id = 2;
            b.state = MyOrder.OrderState.ST_ORDER_STATE_FILLED;
            b.portfolio = "P2";
            // A different id, state and portfolio still count as similar, while the 0.1 price
            // change afterwards does not.
            Assert.True(MyOrder.IsSimilar(a, b));
            b.price = 250.6;
            Assert.False(MyOrder.IsSimilar(a, b));
        }

        [Fact]
        public void TradesSortByTimeDescendingOrByTheChosenComparer()
        {
            var trades = new List<MyTrade>
            {
                new MyTrade { tradeno = 30, datetime = T0.AddSeconds(1) },
                new MyTrade { tradeno = 10, datetime = T0.AddSeconds(3) },
                new MyTrade { tradeno = 20, datetime = T0 },
            };
            trades.Sort();
            // The default trade sort is descending by time: 10 at +3 s, 30 at +1 s, 20 at +0 s.
            Assert.Equal(new long[] { 10, 30, 20 }, trades.ConvertAll(t => t.tradeno));
            trades.Sort(MyTrade.time_comparer);
            // The time comparer reverses this to ascending time, and the number comparer then
            // sorts by tradeno alone.
            Assert.Equal(new long[] { 20, 30, 10 }, trades.ConvertAll(t => t.tradeno));
            trades.Sort(MyTrade.num_comparer);
            Assert.Equal(new long[] { 10, 20, 30 }, trades.ConvertAll(t => t.tradeno));
        }

        [Fact]
        public void SecurityFormatsWithItsOwnDecimals()
        {
            var sec = new Security { decimals = 2 };
            var other = new Security { decimals = 4 };
            // Decimals decide the digits after the point: 2 rounds .891 to .89, and 4 pads it to
            // .8910. Both results use a space as the group separator.
            Assert.Equal("1 234 567.89", 1234567.891.ToString("N", sec.Format));
            Assert.Equal("1 234 567.8910", 1234567.891.ToString("N", other.Format));
        }

        [Fact]
        public void UserAccountsOrderByPortfolio()
        {
            var accounts = new List<UserAccount>
            {
                new UserAccount { no = "1", portfolio = "C" },
                new UserAccount { no = "2", portfolio = "A" },
                new UserAccount { no = "3", portfolio = "B" },
                new UserAccount { no = "4" },
            };
            accounts.Sort(UserAccount.Comparer);
            // The account with no portfolio sorts first, then A, B and C, which gives the numbers
            // 4, 2, 3, 1.
            Assert.Equal(new[] { "4", "2", "3", "1" }, accounts.ConvertAll(a => a.no));
        }
    }
}
