/*
 * Holds a cash balance together with the ordem_rede and sigla_rede values that identify its entry.
 */
namespace PriteMex.Models
{
    class SaldoUnidade
    {
        public int ordem_rede { get; set; }
        public string sigla_rede { get; set; }
        public double dinheiro { get; set; }
    }
}
