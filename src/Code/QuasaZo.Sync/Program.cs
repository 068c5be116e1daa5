/*
 * Hosts the process as a Windows service; ServiceBase.Run blocks while the service control manager
 * drives the Service instance.
 */
using System.ServiceProcess;

namespace QuasaZo.Sync
{
    static class Program
    {
        /// <summary>
        /// Main entry point of the service
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new Service());
        }
    }
}
