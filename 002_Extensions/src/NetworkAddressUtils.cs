/*
 * Splits an "ip" or "ip:port" string into its address and port, and builds a tcp4 Uri from an
 * address and port.
 */
using System;
using System.Net;
using UnityEngine;

public static class NetworkAddressUtils
{
    public static bool ParseIPAddress(string address, out string ip, out ushort port)
    {
        ip = string.Empty;
        port = 0;

        if (string.IsNullOrEmpty(address))
            return false;
        
        // Only parts[0] is checked as an address. When there are not exactly two parts, no port is
        // read.
        string[] parts = address.Split(':');
        if (IPAddress.TryParse(parts[0], out _) == true)
        {
            ip = parts[0];
            if (parts.Length == 2)
            {
                // A non-numeric port or one above 65535 fails here. Note that ip is already set
                // when this returns false.
                if (ushort.TryParse(parts[1], out var portAsUint))
                {
                    port = portAsUint;
                }
                else
                {
                    Debug.Log($"Failed to parse port from {address}");
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    public static Uri URIFromIPAddress(string address, ushort port)
    {
        return new UriBuilder("tcp4", address) { Port = port }.Uri;
    }
}
