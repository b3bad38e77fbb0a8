/*
 * Record with an id, a title, a description and an int personalizado field.
 */
namespace PriteMex.Models
{
    public class EstrategiaCompra
    {
        public int id_estrategia { get; set; }
        public string titulo { get; set; }
        public string descricao { get; set; }
        public int personalizado { get; set; }
    }
}
