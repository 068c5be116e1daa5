/*
 * Tests run Aplicacion against two mongod processes started for each test: a local one on 27017
 * seeded with two personas and two verificaciones, and one on 10077 holding a single stale
 * persona. Each test builds its servers and data, calls Iniciar or OnTimer, and compares the
 * collections on both sides. Dispose kills every process recorded in servidores. The clock hour is
 * faked through TZ rather than by changing the code under test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;

namespace QuasaZo.Sync.Tests
{
    // Each test starts the stand-in servers of stubs/ (on PATH): the local one with two personas and two
    // verificaciones, and MongoHQ's with a stale persona.
    public class AplicacionTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this list holds only that test's processes,
        /// for Dispose to kill.
        /// </summary>
        private readonly List<Process> servidores = new List<Process>();
        private readonly IMongoDatabase local;

        public AplicacionTests()
        {
            // Each test has new servers: a pooled connection to the last ones is dropped at once, not reused.
            MongoDefaults.MaxConnectionIdleTime = TimeSpan.FromMilliseconds(1);
            // An empty usuario starts the local server with no user.
            local = Servidor(27017, "");
            local.GetCollection<BsonDocument>("personas").InsertMany(new[] { new BsonDocument("nombres", "Ana"), new BsonDocument("nombres", "Luis") });
            local.GetCollection<BsonDocument>("verificaciones").InsertMany(new[] { new BsonDocument("idSucursal", 1), new BsonDocument("idSucursal", 2) });
        }

        [Fact]
        public void IniciarCopiaLaBaseLocalSobreMongoHQ()
        {
            var mongoHQ = MongoHQ("<password>");
            new Aplicacion().Iniciar();
            AssertIgualALocal(mongoHQ);
        }

        [Fact]
        public void OnTimerSincronizaSoloALasHorasFijadas()
        {
            var mongoHQ = MongoHQ("<password>");
            var aplicacion = new Aplicacion();
            Hora(10);
            aplicacion.OnTimer(null, null);
            // At hour 10 nothing is copied, so only the stale persona is there.
            Assert.Equal("viejo", Documentos(mongoHQ, "personas").Single()["nombres"]);
            Hora(9);
            aplicacion.OnTimer(null, null);
            AssertIgualALocal(mongoHQ);
        }

        [Fact]
        public void UnErrorDeMongoHQQuedaEnElEventLog()
        {
            // Mono keeps a "local" event log as files under this new folder, so only this run's
            // entries are read back.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            // A different clave from the other tests; the assertions expect no copy and an Error
            // entry.
            var mongoHQ = MongoHQ("otra");
            new Aplicacion().Iniciar();
            Assert.Equal("viejo", Documentos(mongoHQ, "personas").Single()["nombres"]);
            Assert.Contains(new EventLog("Application").Entries.Cast<EventLogEntry>(), e => e.Source == "MeltetixSyncData" && e.EntryType == EventLogEntryType.Error);
        }

        public void Dispose()
        {
            foreach (var servidor in servidores)
            {
                servidor.Kill();
                // Waiting for exit frees the port before the next test starts its server.
                servidor.WaitForExit();
            }
        }

        private IMongoDatabase Servidor(int puerto, string usuario)
        {
            servidores.Add(Process.Start("mongod", puerto + " " + usuario));
            // This polls up to 100 times at 100 ms, about 10 s, and returns the database even if
            // the port never opened.
            for (var intento = 0; intento < 100; intento++)
            {
                try
                {
                    new TcpClient("localhost", puerto).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return new MongoClient("mongodb://localhost:" + puerto).GetDatabase("finger");
        }

        private IMongoDatabase MongoHQ(string clave)
        {
            var mongoHQ = Servidor(10077, "dev " + clave);
            // The stale document shows whether a copy replaced the collection.
            mongoHQ.GetCollection<BsonDocument>("personas").InsertOne(new BsonDocument("nombres", "viejo"));
            return mongoHQ;
        }

        private void AssertIgualALocal(IMongoDatabase mongoHQ)
        {
            foreach (var coleccion in new[] { "personas", "verificaciones" })
            {
                // Both lists are sorted by _id, so this also requires the copy to keep each _id.
                Assert.Equal(Documentos(local, coleccion), Documentos(mongoHQ, coleccion));
            }
        }

        private static List<BsonDocument> Documentos(IMongoDatabase database, string coleccion)
        {
            return database.GetCollection<BsonDocument>(coleccion).Find(new BsonDocument()).ToList().OrderBy(d => d["_id"]).ToList();
        }

        // Etc/GMT-N is N hours ahead of UTC: the zone where it is now that hour.
        private static void Hora(int hora)
        {
            // For example, UTC 20 and hora 9 give (9 - 20 + 24) % 24 = 13, so Etc/GMT-13 and 20 +
            // 13 = 33, which is 9.
            var adelanto = (hora - DateTime.UtcNow.Hour + 24) % 24;
            // Leads over 14 become lags because Etc zones only go from UTC-12 to UTC+14, e.g. 19
            // becomes -5, which gives Etc/GMT+5.
            adelanto = adelanto > 14 ? adelanto - 24 : adelanto;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (adelanto < 0 ? "+" : "-") + Math.Abs(adelanto));
            // This drops the cached local zone so the next reading of local time uses the new TZ.
            TimeZoneInfo.ClearCachedData();
        }
    }
}
