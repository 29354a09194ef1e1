/*
 * Sends a message built by TicketEncoder as one line over a StreamWriter, and picks a local IPv4
 * address. SendH2HMessage reports failure as H2HRET.ERROR instead of throwing.
 * GetPreferredIpAddress looks only at interfaces whose name equals ifname.
 * GetPreferredIpAddressWithFailSafe calls it first and, if that finds nothing, takes a
 * non-loopback IPv4 address from any interface that is up. The class holds no state, so the
 * helpers can be called in any order.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net;

namespace LibH2HCore
{
    public class TcpBase //エラーを取得するため
    {
        protected H2HRET SendH2HMessage(StreamWriter writer, TicketEncoder.DataType type, string fileName, string data)
        {
            try
            {
                // A missing writer is reported as ERROR, not as an exception.
                if (writer == null)
                {
                    return H2HRET.ERROR;
                }
                //データタイプを指定し、メッセージを作成
                string msg = TicketEncoder.MakeMessage(type, fileName, data);
                if (msg == null)
                {
                    Console.WriteLine("SendH2HMessage Error");
                    return H2HRET.ERROR;
                }
                //送信
                writer.WriteLine(msg);
                // Flushing sends the line to the peer at once instead of leaving it in the
                // writer's buffer.
                writer.Flush();
            }
            catch (Exception)
            {
                // Any failure, such as writing to a closed stream, becomes ERROR, and the caller
                // gets no details.
                return H2HRET.ERROR;
            }

            return H2HRET.SUCCESS;

        }

        protected IPAddress GetPreferredIpAddress(string ifname)
        {

            IPAddress bestIp = null;

            try
            {
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.Name.Equals(ifname))
                    {
                        // IPv6 addresses are skipped, and only the first IPv4 unicast address of a
                        // matching interface is taken.
                        foreach (UnicastIPAddressInformation ipInformation in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (ipInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                bestIp = ipInformation.Address;
                                // This break leaves only the inner loop, so if several interfaces
                                // share the name, the last one with an IPv4 address wins.
                                break;
                            }
                        }
                    }
                }
                // The result is null when no interface name equals ifname, when ifname is null, or
                // when the match has no IPv4 address.
                return bestIp;
            }
            catch (SocketException)
            {
                return null;
            }
        }

        protected IPAddress GetPreferredIpAddressWithFailSafe(string ifname)
        {
            IPAddress bestIp = GetPreferredIpAddress(ifname);
            try
            {
                // The fallback runs only when the named interface gave no address.
                if (bestIp == null)
                {
                    bool isAssigned = false;
                    NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (NetworkInterface networkInterface in networkInterfaces)
                    {
                        // Once isAssigned is set, later interfaces are skipped, so the first
                        // interface that is up and has a usable address wins.
                        if (networkInterface.OperationalStatus == OperationalStatus.Up && !isAssigned)
                        {
                            IPInterfaceProperties iPInterfaceProperties = networkInterface.GetIPProperties();
                            UnicastIPAddressInformationCollection IpAddresses = iPInterfaceProperties.UnicastAddresses;
                            foreach (UnicastIPAddressInformation IpAddress in IpAddresses)
                            {
                                if (!IpAddress.Address.ToString().Equals(IPAddress.Loopback.ToString()) &&
                                    IpAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    bestIp = IpAddress.Address;
                                    isAssigned = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // The result can still be null if no interface that is up has a non-loopback IPv4
                // address.
                return bestIp;
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }
}
