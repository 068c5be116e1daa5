/*
 * Shape of one element in the verificaciones list held by each Verificaciones document.
 */
using System;
namespace QuasaZo.Sync
{
    class DetalleVerificacion
    {
        public Object _id { get; set; }
        public DateTime timestamp { get; set; }
        public int numDedo { get; set; }
        public int tipoVerificacion { get; set; }
    }
}
