/*
 * Typed view of a document in the personas collection, used only to open that collection for
 * RemoveAll, so no document is read into it. Property names, including _id and __v, are kept as
 * the stored field names.
 */
using System;
using System.Collections.Generic;
using MongoDB.Driver;
namespace QuasaZo.Sync
{
    class Personas
    {
        public Object _id { get; set; }
        public List<Dedos> dedos { get; set; }
        public int efm { get; set; }
        public int enrolador { get; set; }
        public int _idEmpresa { get; set; }
        public List<int> idSucursal { get; set; }
        public int __v { get; set; }
        public int codigoPersona { get; set; }
        public string rut { get; set; }
        public string nombres { get; set; }
        public string apPaterno { get; set; }
        public string apMaterno { get; set; }
        public DateTime registro { get; set; }
        public int estado { get; set; }
    }

}
