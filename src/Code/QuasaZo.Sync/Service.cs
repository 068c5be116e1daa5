/*
 * Runs Aplicacion.Iniciar once when the MeltetixSyncData Windows service starts.
 */
using System.ServiceProcess;

namespace QuasaZo.Sync
{
    public class Service : ServiceBase
    {
        public Service()
        {
            ServiceName = "MeltetixSyncData";
        }

        protected override void OnStart(string[] args)
        {
            new Aplicacion().Iniciar();
        }
    }
}
