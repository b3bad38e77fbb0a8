/*
 * Loan proposal record holding terms, bank, status text and a nested
 * PropostaEmprestimoSolicitante; values such as vr_parcela are stored, not derived.
 */
namespace PriteMex.Models
{
    public class PropostaEmprestimo
    {
        public int id_proposta { get; set; }
        public int qtde_parcelas { get; set; }
        public double perc_taxa_parcela { get; set; }
        public double vr_credito { get; set; }
        public double vr_total_taxa { get; set; }
        public double vr_total_contrato { get; set; }
        public double vr_parcela { get; set; }
        /// <summary>
        /// status and motivo_rejeitado are free strings; no allowed set of values is enforced here.
        /// </summary>
        public string status { get; set; }
        public string motivo_rejeitado { get; set; }
        public string dbanco { get; set; }
        public string nome_foto { get; set; }
        public int garantia_recebiveis { get; set; }
        public PropostaEmprestimoSolicitante solicitante { get; set; }
    }
}
