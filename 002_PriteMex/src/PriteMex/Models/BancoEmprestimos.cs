/*
 * Public summary of counts and money totals; margem_lucro and lucro_esperado are stored doubles,
 * not computed from the other fields.
 */
namespace PriteMex.Models
{
    public class BancoEmprestimos
    {
        public int qtde_linhas_credito { get; set; }
        public int qtde_propostas { get; set; }
        public int qtde_contratos { get; set; }
        public double vr_total_credito { get; set; }
        public double vr_total_contrato { get; set; }
        public double margem_lucro { get; set; }
        public double lucro_esperado { get; set; }
    }
}
