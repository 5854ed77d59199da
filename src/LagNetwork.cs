using System;
using System.Collections.Generic;
using UnityEngine;

public class LagData
{
    public long recv_ts;
    public LagData payload;
}

/// <summary>
/// Queue of delayed messages; receive hands back the first one whose receive time has passed.
/// </summary>
public struct LagNetwork
{
    public List<LagData> Messages;
    public LagData receive()
    {
        // Ticks are compared with recv_ts, so both must use the same tick scale.
        var now = DateTime.Now.Ticks;

        for (int i = 0; i < Messages.Count; i++)
        {
            var data = Messages[i];
            if (data.recv_ts <= now)
            {
                // Only one due message is removed per call; callers loop to drain the rest.
                Messages.RemoveAt(i);
                return data.payload;
            }
        }

        return null;
    }

    public void Send(float lag_ms, LagData message)
    {
    }
}
