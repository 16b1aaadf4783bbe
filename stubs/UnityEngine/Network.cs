// Stand-in for the device's network connection (part of the UnityEngine stand-in's host).
namespace UnityEngine.StandIn
{
    public static class Network
    {
        /// <summary>Switched by the host; when false WWW fails to resolve and Parse calls fail.</summary>
        public static bool Online = true;
    }
}
