/*
 * Holds an Alerta as five get/set properties with no behavior; lido is an int, not a bool.
 */
using System;

namespace PriteMex.Models
{
    public class Alerta
    {
        public string titulo { get; set; }
        public string texto { get; set; }
        public string tipo { get; set; }
        public int lido { get; set; }
        public DateTime datareg { get; set; }
    }
}
