/*
 * Copies the verificaciones and personas collections of the local finger database to a remote
 * MongoDB server, once on start and then at set hours of the day. Each sync runs three steps in
 * order: mongodump writes both collections under C:\meltetix\sync, the remote copies are emptied
 * through the C# driver, and mongorestore loads that folder into the remote database. Every step
 * writes to the Windows event log, and failures are logged rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Timers;
using MongoDB.Driver;
using Timer = System.Timers.Timer;

namespace QuasaZo.Sync
{
    public class Aplicacion
    {
        /// <summary>
        /// Runs one full sync at once, then starts an hourly timer whose handler decides whether
        /// that hour needs another sync.
        /// </summary>
        public void Iniciar()
        {
            EventLog.WriteEntry("MeltetixSyncData", "Dump default", EventLogEntryType.Information);
            ObtenerDump(DateTime.Now.ToShortDateString());
            RemoverVerificacionesMongoHQ();
            RestaurarDumpMongoHQ();
            
            // Elapsed fires on a thread-pool thread and repeats by default, so the hour is counted
            // from this start, not from the top of the clock.
            var timer = new Timer();
            //Setups the Timer to call the method stated below every 1 hour
            timer.Interval = 3600000;
            timer.Elapsed += OnTimer;
            timer.Start();
        }

        private void RestaurarDumpMongoHQ()
        {
            EventLog.WriteEntry("MeltetixSyncData", "RestaurarDumpMongoHQ", EventLogEntryType.Information);
            // Restores from the finger subfolder that mongodump creates, after the remote
            // collections were cleared so the restored documents replace them instead of clashing
            // on existing _id values.
            ExecuteCommandSync(@"cd \Program Files\MongoDB 2.6 Standard\bin" +
                               @" & mongorestore.exe --host kahana.mongohq.com --port 10077 --db finger -u dev -p <password> C:\meltetix\sync\finger");
        }

        public void OnTimer(object sender, ElapsedEventArgs args)
        {
            EventLog.WriteEntry("MeltetixSyncData", "OnTimer", EventLogEntryType.Information);
            // Only the hour is checked. Started at 08:30, the timer fires at 09:30 (hour 9, sync)
            // and 10:30 (hour 10, nothing), so each listed hour gets one sync.
            switch (DateTime.Now.Hour)
            {   
                case 09:
                case 14:
                case 15: 
                case 18:
                case 20:
                    {
                        EventLog.WriteEntry("MeltetixSyncData", "9-14-15-18", EventLogEntryType.Information);
                        ObtenerDump(DateTime.Now.ToShortDateString());
                        RemoverVerificacionesMongoHQ();
                        RestaurarDumpMongoHQ();
                    } break;
                
            }
        }

        private void RemoverVerificacionesMongoHQ()
        {
            EventLog.WriteEntry("MeltetixSyncData", "RemoverVerificacionesMongoHQ", EventLogEntryType.Information);
            var credentials = MongoCredential.CreateMongoCRCredential("finger", "dev", "<password>");
            var settings = new MongoClientSettings
                               {
                                   Credentials = new[] { credentials },
                                   Server = new MongoServerAddress("kahana.mongohq.com", 10077)
                               };
            var client = new MongoClient(settings);
            var server = client.GetServer();
            var database = server.GetDatabase("finger");
            // If removing verificaciones throws, personas is left as it was and the error is only
            // logged.
            try
            {
                var verificacionesCollection = database.GetCollection<Verificaciones>("verificaciones");
                verificacionesCollection.RemoveAll();

                var personasCollection = database.GetCollection<Personas>("personas");
                personasCollection.RemoveAll();
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("MeltetixSyncData", ex.Message, EventLogEntryType.Error);
            }
            
        }

        private void ObtenerDump(string fecha)
        {
            EventLog.WriteEntry("MeltetixSyncData", "ObtenerDump", EventLogEntryType.Information);
            // Both dumps share one output folder, which yields the finger subfolder that
            // RestaurarDumpMongoHQ reads.
            ExecuteCommandSync(@"cd \Program Files\MongoDB 2.6 Standard\bin & mongodump.exe -d finger -c verificaciones -o C:\meltetix\sync");
            ExecuteCommandSync(@"cd \Program Files\MongoDB 2.6 Standard\bin & mongodump.exe -d finger -c personas -o C:\meltetix\sync");
        }

        private void ExecuteCommandSync(object command)
        {
            try
            {
                var procStartInfo = new ProcessStartInfo("cmd", "/c " + command)
                                        {
                                            RedirectStandardOutput = true,
                                            UseShellExecute = false,
                                            CreateNoWindow = true
                                        };
                using (var proc = new Process {StartInfo = procStartInfo})
                {
                    proc.Start();
                    // ReadToEnd blocks until the tool closes its output, which makes the call
                    // synchronous. Standard error is not redirected.
                    var result = proc.StandardOutput.ReadToEnd();
                    Console.WriteLine(result);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("MeltetixSyncData", ex.Message, EventLogEntryType.Error);
            }
        }

    }
}
