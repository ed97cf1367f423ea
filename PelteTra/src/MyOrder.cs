/*
 * Describes one order as a value type: its action, type, state, prices, amounts, optional
 * condition and validity, along with the enums those fields take. IsActive and IsNotActive
 * classify an order by the numeric value of its state. CompareTo sorts orders newest first by
 * dateTime. IsSimilar matches orders on their trading terms rather than on their identity.
 */
using System;

namespace PelteTra
{
  public struct MyOrder : IComparable<MyOrder>
  {
  	public enum OrderAction {
    	ST_ORDER_ACTION_BUY       = 1,
    	ST_ORDER_ACTION_SELL      = 2,
    	ST_ORDER_ACTION_SELL_SHORT = 3,
    	ST_ORDER_ACTION_CLOSE_SHORT = 4,
    	ST_ORDER_ACTION_CLOSE_ALL = 5
  	}

	  public enum OrderValidity {
		ST_ORDER_VALIDITY_DAY = 1,  // GFD
		ST_ORDER_VALIDITY_GTC = 2   // GTC
  	}
  	
    public enum OrderType {
    	ST_ORDER_TYPE_MARKET      = 1,
    	ST_ORDER_TYPE_LIMIT       = 2,
    	ST_ORDER_TYPE_STOP        = 3,
    	ST_ORDER_TYPE_STOP_LIMIT  = 4,
  		ST_ORDER_TYPE_INTEL_LIMIT = 5,
  		ST_ORDER_TYPE_INTEL_MARKET= 6,
    }
  	
  	/// <summary>
  	/// The IsActive helpers rely on these numbers: values from PENDING to below EXPIRED, plus PARTIAL, are live.
  	/// Renumbering breaks them.
  	/// </summary>
  	public enum OrderState {
  	    ST_ORDER_STATE_PENDING         = 1,
  		ST_ORDER_STATE_OPEN            = 2,
  		ST_ORDER_STATE_EXPIRED         = 3,
  		ST_ORDER_STATE_CANCEL          = 4,
  		ST_ORDER_STATE_FILLED          = 5,
  		ST_ORDER_STATE_PARTIAL         = 6,
  		ST_ORDER_STATE_CONTRAGENT_CANCEL = 7,
  		ST_ORDER_STATE_SYSTEM_REJECT   = 8,
  		ST_ORDER_STATE_SYSTEM_CANCEL   = 9,
  		
  	}
  	/// <summary>
  	/// OPEN (2) passes the range test because 2 &gt;= 1 and 2 &lt; 3. FILLED (5) fails both tests.
  	/// A default MyOrder has state 0, so it is not active.
  	/// </summary>
  	public static bool IsActive(MyOrder order)
  	{
      OrderState state = order.state;
      return state >= OrderState.ST_ORDER_STATE_PENDING && state < OrderState.ST_ORDER_STATE_EXPIRED ||
             state == OrderState.ST_ORDER_STATE_PARTIAL;
  	}
    
  	/// <summary>
  	/// Same test as the MyOrder overload, for callers that hold only a state.
  	/// </summary>
  	public static bool IsActive(OrderState state)
  	{
      return state >= OrderState.ST_ORDER_STATE_PENDING && state < OrderState.ST_ORDER_STATE_EXPIRED ||
             state == OrderState.ST_ORDER_STATE_PARTIAL;
  	}
    
	/// <summary>
	/// This is not the exact negation of IsActive. State 0, which a default MyOrder carries, fails
	/// both tests, so such an order counts as neither active nor inactive.
	/// </summary>
	public static bool IsNotActive(MyOrder order)
  	{
      OrderState state = order.state;
      return state >= OrderState.ST_ORDER_STATE_EXPIRED &&
	     state != OrderState.ST_ORDER_STATE_PARTIAL;
  	}
  	
  	public static bool IsNotActive(OrderState state)
  	{
      return state >= OrderState.ST_ORDER_STATE_EXPIRED &&
        	  state != OrderState.ST_ORDER_STATE_PARTIAL;
  	}
  	
  	public enum OrderCond {
  		ST_ORDER_COND_NONE      = 0,
    	ST_ORDER_COND_FALL      = 1,
    	ST_ORDER_COND_RAISE     = 2
  	}
  	public enum OrderCondMetric {
  		ST_ORDER_COND_METRIC_PERCENT  = 1,
    	ST_ORDER_COND_METRIC_ABSOLUTE = 2
  	}
    public string portfolio { get; set; }
    public string exchange { get; set; }
    public string security { get; set; }
    public long id	{ get; set; }
    public OrderAction	action	{ get; set; }
    public OrderType type	{ get; set; }
    public OrderState	state	{ get; set; }
    public double price	{ get; set; }
    public double priceStop	{ get; set; }
    public double amount	{ get; set; }
    public double executed	{ get; set; }
    public double goBuy	{ get; set; }
    public double goSell	{ get; set; }
    public OrderCond cond	{ get; set; }
    public string condSecurity	{ get; set; }
    public OrderCondMetric condMetric	{ get; set; }
    public double condVal	{ get; set; }		
    public DateTime dateTime { get; set; }		
    public long orderno { get; set; }		
    public OrderValidity validity { get; set; }		
    public int statusMask { get; set; }		
    public long mark_order_id { get; set; }	
    public double lastPrice { get; set; }
    public double step_price { get; set; }

    /// <summary>
    /// The sign is flipped so that Sort puts the latest dateTime first; equal times compare as 0.
    /// </summary>
    public int CompareTo(MyOrder other) { return -dateTime.CompareTo(other.dateTime); }

	/// <summary>
	/// Checks only type, action, amount, price, priceStop and security, so orders with a different
	/// id, portfolio, exchange or state can still match. Doubles must be exactly equal, so 10.0 and
	/// 10.0000001 differ.
	/// </summary>
	public static bool IsSimilar(MyOrder x, MyOrder y)
	{
      return x.type == y.type && x.action == y.action && x.amount == y.amount &&
             x.price == y.price && x.priceStop == y.priceStop &&
             x.security == y.security;
	}
  };
}
