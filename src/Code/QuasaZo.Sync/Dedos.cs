/*
 * Shape of one element in Personas.dedos, with property names taken as the stored field names.
 */
using System;
namespace QuasaZo.Sync
{
    class Dedos
    {
        public Object _id { get; set; }
        public string data { get; set; }
        public int numdedo { get; set; }
        public int estado { get; set; }
        public DateTime registro { get; set; }
    }

}
