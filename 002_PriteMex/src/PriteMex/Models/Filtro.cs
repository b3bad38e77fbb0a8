/*
 * Internal pair of an int id and a string label.
 */
namespace PriteMex.Models
{
    class Filtro
    {
        public int id_filtro { get; set; }
        public string dfiltro { get; set; }
    }
}
