/*
 * Reports bytes sent and received, the server time and a ping in milliseconds.
 */
using System;

namespace PelteTra
{
  public struct ConnectionInfo
  {
    public ulong bytes_sent { get; set; }
    public ulong bytes_received { get; set; }
    public DateTime server_time { get; set; }
    public int ping_ms { get; set; }
  };
}
