using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

/// <summary>
/// Names of methods for StartCoroutine, StopCoroutine and iTween callbacks, so that a renamed method
/// cannot leave a stale string behind; and the device's address for analytics.
/// </summary>
public static class Utils
{
	public static string GetFunctionName(Delegate function)
	{
		return function.Method.Name;
	}

	public static string GetActionName(Action action)
	{
		return action.Method.Name;
	}

	/// <summary>
	/// The first IPv4 address of a working network interface other than loopback, or an empty
	/// string when there is none.
	/// </summary>
	public static string GetIP()
	{
		foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
		{
			if (network.OperationalStatus != OperationalStatus.Up || network.NetworkInterfaceType == NetworkInterfaceType.Loopback)
			{
				continue;
			}
			foreach (UnicastIPAddressInformation address in network.GetIPProperties().UnicastAddresses)
			{
				if (address.Address.AddressFamily == AddressFamily.InterNetwork)
				{
					return address.Address.ToString();
				}
			}
		}
		return string.Empty;
	}
}
