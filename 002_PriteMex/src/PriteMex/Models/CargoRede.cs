/*
 * Internal holder pairing an id and two texts with one nested Funcionario, possibly null.
 */
namespace PriteMex.Models
{
    class CargoRede
    {
        public int id_cargo { get; set; }
        public string dcargo { get; set; }
        public string descricao { get; set; }
        public Funcionario funcionario { get; set; }
    }
}
