/*
 * Typed view of a document in the verificaciones collection, used to open it for RemoveAll. Each
 * document refers to a person through _idPersona and nests its DetalleVerificacion entries.
 */
using System;
using System.Collections.Generic;

namespace QuasaZo.Sync
{
    class Verificaciones
    {
        public int __v { get; set; }
        public Object _id { get; set; }
        public Object _idPersona { get; set; }
        public DateTime timestampEntrada { get; set; }
        public int ultimoTipoVerificacion { get; set; }
        public string idEmpresa { get; set; }
        public int idSucursal { get; set; }
        public int idDispositivo { get; set; }
        public List<DetalleVerificacion> verificaciones { get; set; }
    }

}
