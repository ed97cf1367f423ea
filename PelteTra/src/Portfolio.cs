/*
 * Carries a portfolio's name, cash, margin figures, positions and gains as a value type. Each
 * public property reads and writes one private field with no checks or computation, so the figures
 * agree only as far as whoever fills them in makes them agree. A new Portfolio starts with zeros
 * and a null name.
 */
namespace PelteTra
{
  public struct Portfolio
  {
    /// <summary>
    /// Because Portfolio is a struct, a value handed to a method such as
    /// IPortfolioListener.SetMyPortfolio is a copy. Setting a property on that copy leaves the
    /// caller's value unchanged.
    /// </summary>
    public string name { get { return _name; } set { _name = value; } }
    public double leverage { get { return _leverage; } set { _leverage = value; } }
    public double cash { get { return _cash; } set { _cash = value; } }
    public double comissTotal { get { return comiss_total; } set { comiss_total = value; } }
    public double saldoCash { get { return saldo_cash; } set { saldo_cash = value; } }
    public double initial { get { return _initial; } set { _initial = value; } }
    public double positions { get { return _positions; } set { _positions = value; } }
    public double orders { get { return _orders; } set { _orders = value; } }
    public double realizedGainDay { get { return realized_gain_day; } set { realized_gain_day = value; } }
    public double cashPlanned { get { return cash_planned; } set { cash_planned = value; } }
    public double shortPos { get { return short_pos; } set { short_pos = value; } }
    public double longPos { get { return long_pos; } set { long_pos = value; } }
    public double portfolioVal { get { return portfolio_val; } set { portfolio_val = value; } }
    public double availableFunds { get { return available_funds; } set { available_funds = value; } }
    public double availableFundsPlanned { get { return available_funds_planned; } set { available_funds_planned = value; } }
    public double limitMargin { get { return limit_margin; } set { limit_margin = value; } }
    public double limitMarginPlanned { get { return limit_margin_planned; } set { limit_margin_planned = value; } }
    public double zaim { get { return _zaim; } set { _zaim = value; } }
    public double unrealizedGain { get { return unrealized_gain; } set { unrealized_gain = value; } }
    public double profit { get { return _profit; } set { _profit = value; } }
    public double ration { get { return _ration; } set { _ration = value; } }
    public double adding { get { return _adding; } set { _adding = value; } }
    /// <summary>
    /// The backing field names do not always match their properties: comissTotal uses comiss_total
    /// and zaim uses _zaim. A rename on one side must be matched on the other.
    /// </summary>
    private double _leverage;
    private double _cash;
    private double comiss_total;
    private double saldo_cash;
    private double _initial;
    private double _positions;
    private double _orders;
    private double realized_gain_day;
    private string _name;
    /// <summary>
    /// Exposed through variationMargin, which is declared after the fields rather than with the
    /// other properties.
    /// </summary>
    private double variation_margin;
    private double cash_planned;
    private double short_pos;
    private double long_pos;
    private double portfolio_val;
    private double available_funds;
    private double available_funds_planned;
    private double limit_margin;
    private double limit_margin_planned;
    private double _zaim;
    private double unrealized_gain;
    private double _profit;
    private double _ration;
    private double _adding;
    public double variationMargin { get { return variation_margin; } set { variation_margin = value; } }
  };
}
