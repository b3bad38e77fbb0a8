/*
 * Public record of a description, a double value and a type string.
 */
namespace PriteMex.Models
{
    public class ContaParaFechar
    {
        public string descricao { get; set; }
        public double valor { get; set; }
        public string tipo { get; set; }
    }
}
