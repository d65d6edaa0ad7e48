/*
 * An account's proxy: the host:port(user|pass) text and whether the account uses it.
 */
namespace Proxy
{
    public class ProxyDetails
    {
        public string IP;
        public bool UseProxy;
    }
}
