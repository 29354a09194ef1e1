// Example: lists the adapters that CommChannelUtilities.GetChannelList gives for a selection type.
// CpcpUtilitiesExample.exe [Automatic|Wired|Wireless|OneOf|Serial|Wwan|...] [ip address]
using System;
using CpcpAPI;
using CpcpUtilities;

class Program
{
    static int Main(string[] args)
    {
        string ip = args.Length > 1 ? args[1] : null;
        System.Collections.Generic.List<System.Net.NetworkInformation.NetworkInterface> adapters;
        try
        {
            var selection = (CommChannelSelectionType)Enum.Parse(typeof(CommChannelSelectionType), args.Length > 0 ? args[0] : "Automatic", true);
            Console.WriteLine("Selection " + selection + (CommChannelUtilities.IsChannelSelectionTypeValid(selection) ? "" : " (not a valid selection)"));
            adapters = CommChannelUtilities.GetChannelList(selection, ip);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
        foreach (var adapter in adapters)
        {
            Console.WriteLine("{0} [{1}] IPv4 {2} prefix {3} netmask {4}",
                adapter.Name,
                CommChannelUtilities.GetChannelTypeFromInterface(adapter),
                CommChannelUtilities.GetIpV4AddressFromInterface(adapter),
                CommChannelUtilities.GetIpV4SubnetPrefixFromInterface(adapter),
                CommChannelUtilities.GetNetMaskFromInterface(adapter));
        }
        return 0;
    }
}
