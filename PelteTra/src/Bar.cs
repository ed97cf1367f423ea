/*
 * Holds one price bar for a security on an exchange: open, high, low and close prices, volume and
 * open_int at a datetime. BarsInterval numbers the bar lengths 0 to 13, from tick up to year.
 */
using System;

namespace PelteTra
{
  public struct Bar
  {


    public enum BarsInterval : long
    {

      ST_DM_INTERVAL_TICK = 0,
      ST_DM_INTERVAL_1MIN = 1,
      ST_DM_INTERVAL_5MIN = 2,
      ST_DM_INTERVAL_10MIN = 3,
      ST_DM_INTERVAL_15MIN = 4,
      ST_DM_INTERVAL_30MIN = 5,
      ST_DM_INTERVAL_60MIN = 6,
      ST_DM_INTERVAL_2HOUR = 7,
      ST_DM_INTERVAL_4HOUR = 8,
      ST_DM_INTERVAL_DAY = 9,
      ST_DM_INTERVAL_WEEK = 10,
      ST_DM_INTERVAL_MONTH = 11,
      ST_DM_INTERVAL_QUARTER = 12,
      ST_DM_INTERVAL_YEAR = 13
    }

    public string exchange_name;
    public string security_name;
    public DateTime datetime;
    public double open;
    public double high;
    public double low;
    public double close;
    public double volume;
    public double open_int;
  }
}
